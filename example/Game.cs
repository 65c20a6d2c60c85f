using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Gamelogic.Grids;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The engine's part of playing the game: starts it on the Intro scene, as the built game does,
/// and turns each command into a player's input, followed by one frame.
/// </summary>
public static class Game {

    public static void Start(TextWriter output) {
        Engine.Out = output;
        Scenes.Register();
        Engine.Start("Intro");
        Engine.Frame();
    }

    /// <summary>Runs one command line; a wrong one prints an error line.</summary>
    public static void Command(string line) {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        try {
            switch (words[0]) {
                case "wait": Engine.Run(Number(words[1])); return;
                case "click": Click(words[1], line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries).Skip(2).FirstOrDefault()); break;
                case "tap": Tap(Cell(words[1], words[2])); break;
                case "drag": Drag(Cell(words[1], words[2]), Cell(words[3], words[4])); return;
                case "screen": Screen(); return;
                default: throw new ArgumentException("unknown command " + words[0]);
            }
            Engine.Frame();
        }
        catch (IndexOutOfRangeException) { Engine.Print("error", "missing argument in: " + line); }
        catch (TargetInvocationException e) { Engine.Error(e.InnerException); }
        catch (Exception e) { Engine.Error(e); }
    }

    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    static RectPoint Cell(string x, string y) => new RectPoint(int.Parse(x), int.Parse(y));

    /// <summary>What a button wired to TYPE.METHOD does, on the scene's component of that type, active or not.</summary>
    static void Click(string target, string argument) {
        int dot = target.LastIndexOf('.');
        if (dot < 0) throw new ArgumentException("click takes TYPE.METHOD");
        var type = typeof(TownSceneManager).Assembly.GetType(target.Substring(0, dot)) ?? throw new ArgumentException("no type " + target.Substring(0, dot));
        var component = UnityEngine.Object.FindObjectsOfType(type, true).FirstOrDefault() ?? throw new ArgumentException("no " + type.Name + " in this scene");
        var method = type.GetMethods().FirstOrDefault(m => m.Name == target.Substring(dot + 1) && m.GetParameters().Length == (argument == null ? 0 : 1))
            ?? throw new ArgumentException("no button " + target + (argument == null ? "" : " with an argument"));
        var args = argument == null ? null : new[] { Argument(method.GetParameters()[0].ParameterType, argument) };
        method.Invoke(component, args);
    }

    static object Argument(Type type, string text) =>
        type == typeof(string) ? text : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);

    /// <summary>The scene's town grid, or null where there is no town.</summary>
    static WorldGridManager FindGrid() => UnityEngine.Object.FindObjectsOfType<WorldGridManager>().FirstOrDefault();

    static WorldGridManager Grid => FindGrid() ?? throw new InvalidOperationException("no town grid in this scene");

    /// <summary>The screen position of a town cell's centre, through the camera.</summary>
    static Vector3 ScreenPoint(WorldGridManager grid, RectPoint cell) =>
        UnityEngine.Camera.main.WorldToScreenPoint(grid.transform.position + grid.Map[cell]);

    /// <summary>A touch on the player's cell reaches the player; elsewhere it reaches the grid.</summary>
    static void Tap(RectPoint cell) {
        var grid = Grid;
        Input.mousePosition = ScreenPoint(grid, cell);
        var player = UnityEngine.Object.FindObjectsOfType<PlayerController>().FirstOrDefault();
        if (player != null && grid.Map[player.transform.position - grid.transform.position] == cell) player.OnMouseDown();
        else grid.OnMouseUp();
    }

    static void Drag(RectPoint from, RectPoint to) {
        var grid = Grid;
        Vector2 start = ScreenPoint(grid, from), end = ScreenPoint(grid, to);
        IT_Gesture.DraggingStart(new DragInfo(start));
        Engine.Frame();
        for (int i = 1; i <= 6; i++) {
            IT_Gesture.Dragging(new DragInfo(start + (end - start) * (i / 6f)));
            Engine.Frame();
        }
        IT_Gesture.DraggingEnd(new DragInfo(end));
        Engine.Frame();
    }

    /// <summary>The camera, and each visible text and sprite, by its path; an inactive object, a CanvasGroup at alpha 0 or a panel off the screen hides what it holds.</summary>
    static void Screen() {
        var grid = FindGrid();
        foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects()) Show(root.transform, root.name, grid);
    }

    static void Show(Transform t, string path, WorldGridManager grid) {
        var go = t.gameObject;
        if (!go.activeSelf || go.GetComponent<CanvasGroup>() is CanvasGroup g && g.alpha <= 0f) return;
        if (t is RectTransform r && r.sizeDelta.x > 0 && OffScreen(r)) return;
        foreach (var camera in go.GetComponents<UnityEngine.Camera>()) Engine.Out.WriteLine(path + ": camera at " + Place(grid, t.position) + ", size " + camera.orthographicSize);
        foreach (var text in go.GetComponents<TMP_Text>()) if (!string.IsNullOrEmpty(text.text)) Engine.Out.WriteLine(path + ": " + text.text.Replace("\n", " / "));
        foreach (var image in go.GetComponents<Image>()) if (image.sprite != null) Engine.Out.WriteLine(path + ": [" + image.sprite.name + "]");
        foreach (var sprite in go.GetComponents<SpriteRenderer>()) if (sprite.sprite != null) Engine.Out.WriteLine(path + ": [" + sprite.sprite.name + "] at " + Place(grid, t.position));
        for (int i = 0; i < t.childCount; i++) Show(t.GetChild(i), path + "/" + t.GetChild(i).name, grid);
    }

    static bool OffScreen(RectTransform r) {
        var p = r.position;
        return Math.Abs(p.x) - r.sizeDelta.x / 2f >= UnityEngine.Screen.width / 2f || Math.Abs(p.y) - r.sizeDelta.y / 2f >= UnityEngine.Screen.height / 2f;
    }

    /// <summary>A world position as the town cell under it, where there is a town.</summary>
    static string Place(WorldGridManager grid, Vector3 position) {
        if (grid == null || grid.Map == null) return position.ToString();
        var cell = grid.Map[position - grid.transform.position];
        return cell.X + " " + cell.Y;
    }
}
