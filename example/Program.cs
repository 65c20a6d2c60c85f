using System;
using UnityEngine;

/// <summary>
/// Starts the game and reads commands, one a line, until quit or the end of input.
/// </summary>
public static class Program {

    public static void Main() {
        Game.Start(Console.Out);
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit") {
            Game.Command(line);
        }
    }
}
