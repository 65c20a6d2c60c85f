using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game through the example, as a user types commands, and keeps what it printed.
/// </summary>
public class Play {

    readonly StringWriter output = new StringWriter();

    public Play(params string[] commands) {
        Random.InitState(7);
        Game.Start(output);
        Do(commands);
    }

    /// <summary>Starts in the town with the given character picked and the tutorial closed.</summary>
    public static Play InTown(int character = 0) => new Play("click IntroManager.EnterTown", "wait 3",
        "click PlayStartManager.OpenBio " + character, "click PlayStartManager.PickPlayer", "wait 1", "click Tutorial.CloseTutorial", "wait 1");

    /// <summary>InTown, then reads the character's first problem through to its short form.</summary>
    public static Play WithProblem(int character = 0) => InTown(character).Do("wait 5").ReadProblem();

    /// <summary>Reads the problem on the panel, intro, explanation and hints, until the panel closes.</summary>
    public Play ReadProblem() => Do("click ProblemPanelManager.ClickProblemIntro", "wait 1",
        "click ProblemPanelManager.ClickExplanation", "wait 3", "click ProblemPanelManager.ClickHints", "wait 3");

    public Play Do(params string[] commands) {
        foreach (var c in commands) Game.Command(c);
        return this;
    }

    /// <summary>What was printed since the last call.</summary>
    public string Printed() {
        var text = output.ToString();
        output.GetStringBuilder().Clear();
        return text;
    }

    /// <summary>The lines of the screen command, which Printed leaves out.</summary>
    public string[] Screen() {
        var buffer = output.GetStringBuilder();
        int start = buffer.Length;
        Do("screen");
        var screen = buffer.ToString(start, buffer.Length - start);
        buffer.Length = start;
        return screen.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToArray();
    }

    /// <summary>Lets game time pass, a second at a time, until the path shows.</summary>
    public Play WaitFor(string path, int seconds = 30) {
        for (int i = 0; i < seconds && Shown(path) == null; i++) Do("wait 1");
        return this;
    }

    /// <summary>The texts of a message's stages, clicking on after each as a player reads it.</summary>
    public string[] Read(int stages) {
        var texts = new string[stages];
        for (int i = 0; i < stages; i++) {
            texts[i] = Shown("Canvas/MessagePanel/Text");
            Do("click MessageManager.CloseIt", "wait 1");
        }
        return texts;
    }

    /// <summary>The screen's line at this path, or null where it shows nothing.</summary>
    public string Shown(string path) => Screen().FirstOrDefault(l => l.StartsWith(path + ": "))?.Substring(path.Length + 2);
}
