/*
 * Builds the Intro and Town scenes in code and registers a builder for each with Engine under
 * those two names. Small factories do the wiring: Obj makes a GameObject that may have a parent,
 * and UI gives it a RectTransform. Rect, Panel, Img, Text and Sprite then add a size, a
 * CanvasGroup with a background, or placeholder art named after a field. BuildTown fills
 * TownSceneManager's fields and those of the panel managers under one 1920 by 1080 canvas. It
 * places building sprites through a RectMap over the 26 by 21 grid and hands the cell, NPC and UI
 * image templates to Engine.Prefab. Objects built inactive or at alpha 0 are skipped by Game's
 * screen listing until code shows them.
 */
using System;
using System.Linq;
using DG.DeAudio;
using Gamelogic.Grids;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The Intro and Town scenes, built as the editor's scene files would hold them: the objects each
/// component needs, named where the code looks them up, and every public field that the code reads
/// wired, with blank placeholder art named after its field. What the code only ever opens starts
/// hidden; the rest starts active, since the code hides at setup what it hides.
/// </summary>
public static class Scenes {

    /// <summary>
    /// Town grid size in cells, used by both the RectMap and the grid builder in BuildTown; every
    /// road, door and building cell in TownMap, up to x 24 and y 16, falls inside it.
    /// </summary>
    public const int TownWidth = 26, TownHeight = 21;

    /// <summary>
    /// Game.Start calls this just before Engine.Start("Intro"), so the scene names given here must
    /// match the ones started.
    /// </summary>
    public static void Register() {
        Engine.RegisterScene("Intro", BuildIntro);
        Engine.RegisterScene("Town", BuildTown);
    }

    /// <summary>
    /// All components are given to the constructor at once; with a null parent the object becomes a
    /// scene root, which is where Game.Screen starts its walk.
    /// </summary>
    static GameObject Obj(string name, Transform parent, params Type[] types) {
        var go = new GameObject(name, types);
        // Passing false keeps the local position, rotation and scale, so the child sits at its
        // parent's origin instead of keeping a world placement.
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// RectTransform goes first in the type list so the object is built with a RectTransform in
    /// place of a plain Transform; the casts in Rect, Canvas and rectTransform depend on it.
    /// </summary>
    static GameObject UI(string name, Transform parent, params Type[] types) => Obj(name, parent, types.Prepend(typeof(RectTransform)).ToArray());

    /// <summary>
    /// Width and height default to 0, and Game.Show only runs its off-screen test on a rect whose
    /// width is above 0, so zero-sized rects are never dropped that way.
    /// </summary>
    static RectTransform Rect(string name, Transform parent, float width = 0, float height = 0) {
        var rt = (RectTransform)UI(name, parent).transform;
        rt.sizeDelta = new Vector2(width, height);
        return rt;
    }

    /// <summary>A panel with a placeholder background named after it.</summary>
    static CanvasGroup Panel(string name, Transform parent, bool active = true) {
        // The CanvasGroup is what Game.Show checks for an alpha of 0 before listing anything
        // inside.
        var go = UI(name, parent, typeof(CanvasGroup));
        // The background is a child named after the panel plus Background, with art named after
        // the panel: Panel("Intro") gives IntroBackground showing art Intro.
        Img(name + "Background", go.transform, name);
        // Deactivated only after the background exists; an inactive panel hides its whole subtree,
        // since Game.Show returns before visiting the children.
        go.SetActive(active);
        return go.GetComponent<CanvasGroup>();
    }

    static Image Img(string name, Transform parent, string art = null) {
        var image = UI(name, parent, typeof(Image)).GetComponent<Image>();
        // With no art the Image has no sprite, so Game.Show prints nothing for it until code
        // assigns one.
        image.sprite = art == null ? null : new Sprite(art);
        return image;
    }

    static TextMeshProUGUI Text(string name, Transform parent) => UI(name, parent, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();

    static SpriteRenderer Sprite(string name, Transform parent, string art) {
        var renderer = Obj(name, parent, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        renderer.sprite = new Sprite(art);
        return renderer;
    }

    static DeAudioClipData Clip(string name) => new DeAudioClipData(new AudioClip(name));

    static Transform Canvas(out RectTransform canvas) {
        // A root object whose CanvasScaler reference resolution equals its own size, 1920 by 1080.
        canvas = (RectTransform)UI("Canvas", null, typeof(Canvas), typeof(CanvasScaler)).transform;
        canvas.sizeDelta = new Vector2(1920, 1080);
        canvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1920, 1080);
        return canvas;
    }

    /// <summary>
    /// Orthographic size is half the visible height in world units, so 6 shows 12 units top to
    /// bottom; the camera sits at x 0, y 0, z -10.
    /// </summary>
    static void Camera(float size) {
        var camera = Obj("Main Camera", null, typeof(Camera));
        camera.GetComponent<Camera>().orthographicSize = size;
        camera.transform.position = new Vector3(0, 0, -10);
    }

    static void BuildIntro() {
        Camera(6);
        var canvas = Canvas(out _);
        // IntroManager sits on the canvas itself; its Intro and Setup panels are canvas children,
        // with the smaller panels inside them.
        var intro = canvas.gameObject.AddComponent<IntroManager>();
        intro.Intro = Panel("Intro", canvas);
        intro.Splash = Panel("Splash", intro.Intro.transform);
        intro.Gradient = Panel("Gradient", intro.Intro.transform);
        intro.Setup = Panel("Setup", canvas);
        intro.Settings = Panel("Settings", intro.Setup.transform);
        intro.NewPlayer = Panel("NewPlayer", intro.Setup.transform);
        intro.WorldElementList = Rect("WorldElementList", intro.Setup.transform);
        intro.BackgroundsAudio = new[] { Clip("IntroMusic") };
        // A StoryChoice under Setup carrying ChoiceId NEW_PLAYER; Setup starts active like every
        // other intro panel.
        var choice = UI("StoryChoice", intro.Setup.transform, typeof(StoryChoice)).GetComponent<StoryChoice>();
        choice.ChoiceId = "NEW_PLAYER";
    }

    static void BuildTown() {
        Camera(6);
        var town = Obj("TownSceneManager", null).AddComponent<TownSceneManager>();
        Obj("GameSession", null, typeof(GameSession));
        Obj("ProblemGenerator", null, typeof(ProblemGenerator));
        Obj("NPCPlots", null, typeof(NPCPlots));
        Obj("EventSystem", null, typeof(EventSystem));
        // Turns a RectPoint into a world position for the building sprites and the extra below,
        // while Game maps cells through the WorldGridManager's own Map.
        var map = new RectMap(1f, TownWidth, TownHeight);

        // Art
        town.characters = Enum.GetNames(typeof(NPC.NPCName)).Skip(1).Select(n => new Sprite(n)).ToArray();
        // The pick-player panel below makes one image per entry, Player0 to Player3, using these
        // sprite names as art.
        town.Players = new[] { "Sushma", "Nathan", "Sarah", "Jay" }.Select(n => new Sprite(n)).ToArray();
        // UpdateStateOfMind picks face index PercHappiness * 5 / 100, clamped to 0..4: a happiness
        // of 50 shows StateOfMind2, and 100 gives 5, clamped to StateOfMind4.
        town.StateOfMinds = Enumerable.Range(0, 5).Select(i => new Sprite("StateOfMind" + i)).ToArray();
        town.PauseSprite = new Sprite("PauseSprite");
        town.PlaySprite = new Sprite("PlaySprite");
        town.Settings = ScriptableObject.CreateInstance<GameSettings>();
        town.CharacterWalkBasicSpeed = 0.3f;
        town.DefaultMessageBacgroundColor = new Color(1f, 1f, 1f);
        town.ProblemGravity0 = new Color(0.4f, 0.8f, 0.4f);
        town.ProblemGravity1 = new Color(0.9f, 0.9f, 0.3f);
        town.ProblemGravity2 = new Color(0.95f, 0.6f, 0.2f);
        town.ProblemGravity3 = new Color(0.9f, 0.2f, 0.2f);

        // Sound
        town.BackgroundsAudio = new[] { Clip("TownMusic0"), Clip("TownMusic1") };
        // Every public DeAudioClipData field of TownSceneManager gets a clip named after the
        // field; BackgroundsAudio is an array of them, so it fails this type test and is set just
        // above.
        foreach (var field in typeof(TownSceneManager).GetFields().Where(f => f.FieldType == typeof(DeAudioClipData))) {
            field.SetValue(town, Clip(field.Name));
        }

        // The town: buildings on their cells, the grid of cells, the people
        var buildings = Obj("Town", null).transform;
        // Every Location is walked, but only a place with a public TownSceneManager field of the
        // same name gets a sprite; the rest are skipped.
        foreach (TownMap.Location place in Enum.GetValues(typeof(TownMap.Location))) {
            var field = typeof(TownSceneManager).GetField(place.ToString());
            if (field == null) continue;
            var renderer = Sprite(place.ToString(), buildings, place.ToString());
            field.SetValue(town, renderer);
            // The four activities from SOCIAL_NETWORK_ACTIVITY on are not on the map, so their
            // sprites stay hidden; the personal space below has a panel for each.
            if ((int)place >= (int)TownMap.Location.SOCIAL_NETWORK_ACTIVITY) renderer.gameObject.SetActive(false);
            else {
                var door = TownMap.GetLocation(place);
                // GetLocation gives the door, one row below the building, so Y + 1 returns to the
                // building cell: HOME's door at (4, 3) puts its sprite on cell (4, 4).
                renderer.transform.position = map[new RectPoint(door.X, door.Y + 1)];
            }
        }

        // One template serves both TownSceneManager and the grid builder, and Engine.Prefab takes
        // it as a prefab.
        var cellPrefab = Obj("TownCell", null, typeof(WorldCell));
        Engine.Prefab(cellPrefab);
        town.TownCellPrefab = cellPrefab.transform;
        // WorldGridManager and RectTileGridBuilder share one object; the builder gets the same
        // cell template and the town's width and height.
        var grid = Obj("Grid", null, typeof(WorldGridManager), typeof(RectTileGridBuilder)).GetComponent<RectTileGridBuilder>();
        grid.CellPrefab = cellPrefab.transform;
        grid.Width = TownWidth;
        grid.Height = TownHeight;

        town.Characters = Obj("Characters", null).transform;
        // The NPC template is an Animator root with Person and Baloon sprites and a
        // DialogueBalloon whose BalloonChat child holds the TextMeshPro text.
        var npc = Obj("NPC", null, typeof(Animator));
        Sprite("Person", npc.transform, "Person");
        Sprite("Baloon", npc.transform, "Baloon");
        var balloon = Sprite("DialogueBalloon", npc.transform, "DialogueBalloon");
        Obj("BalloonChat", balloon.transform, typeof(TextMeshPro));
        // Added only after its children exist, so they are in place when the component first runs.
        npc.AddComponent<NPC>();
        Engine.Prefab(npc);
        town.NPCPrefab = npc.transform;

        // The player is a scene object, not a prefab; Game.Tap finds it by its PlayerController
        // and compares its cell with the tapped one.
        var player = Obj("Player", null, typeof(Animator));
        Sprite("Person", player.transform, "Person");
        Obj("Trail", player.transform, typeof(TrailRenderer));
        player.AddComponent<PlayerController>();

        var extra = Obj("Extra", null, typeof(Animator));
        Sprite("Sprite", extra.transform, "Extra");
        extra.AddComponent<NPCController>();
        extra.AddComponent<ReSkinAnimation>().newSprite = "";
        // Cell (12, 5) lies on the middle road column, x 12, which SetupPaths makes walkable from
        // row 2 to row 14.
        extra.transform.position = map[new RectPoint(12, 5)];

        // The UI
        var canvas = Canvas(out var canvasRect);
        // UICanvas holds the canvas's RectTransform, while the returned Transform is the parent of
        // the town's UI.
        town.UICanvas = canvasRect;
        // A root-level template, not under the canvas, handed to Engine.Prefab.
        var image = UI("UIImage", null, typeof(Image), typeof(LayoutElement));
        image.GetComponent<Image>().sprite = new Sprite("UIImage");
        Engine.Prefab(image);
        town.UIImage = (RectTransform)image.transform;

        town.VersionLabel = Text("VersionLabel", canvas).rectTransform();
        town.Timer = Rect("Timer", canvas, 120, 120);
        town.TimerFiller = Img("TimerFiller", town.Timer, "TimerFiller");
        town.TimerInternalImage = Img("TimerInternalImage", town.Timer, "TimerInternalImage");
        town.TimerText = Text("TimerText", town.Timer);
        // Starts on PlaySprite, one of the two sprites set on TownSceneManager above.
        town.PauseOrResumeGameImage = Img("PauseOrResumeGame", canvas, "PlaySprite");
        // No art yet: UpdateStateOfMind sets this image to one of the StateOfMinds faces.
        town.StateOfMindButtonImage = Img("StateOfMindButton", canvas);

        // A 1600 by 1200 rect, so Game.Show's off-screen test applies to it and to everything it
        // holds.
        var problems = UI("ProblemPanel", canvas).AddComponent<ProblemPanelManager>();
        ((RectTransform)problems.transform).sizeDelta = new Vector2(1600, 1200);
        town.ProblemPanelManager = problems;
        problems.BackgroundImage = Img("BackgroundImage", problems.transform, "BackgroundImage");
        problems.CoveringImage = Img("CoveringImage", problems.transform, "CoveringImage");
        problems.ProblemIntroPanel = Panel("ProblemIntroPanel", problems.transform);
        problems.ProblemIntroTitle = Text("ProblemIntroTitle", problems.ProblemIntroPanel.transform);
        problems.ProblemIntroDescription = Text("ProblemIntroDescription", problems.ProblemIntroPanel.transform);
        problems.ProblemExplanationPanel = Panel("ProblemExplanationPanel", problems.transform);
        problems.ProblemExplanationTitle = Text("ProblemExplanationTitle", problems.ProblemExplanationPanel.transform);
        problems.ProblemExplanationDescription = Text("ProblemExplanationDescription", problems.ProblemExplanationPanel.transform);
        problems.ProblemHintsPanel = Panel("ProblemHintsPanel", problems.transform);
        problems.ProblemHintsTitle = Text("ProblemHintsTitle", problems.ProblemHintsPanel.transform);
        problems.ProblemHintsDescription = Text("ProblemHintsDescription", problems.ProblemHintsPanel.transform);
        problems.ProblemHintsSpecificHint = Text("ProblemHintsSpecificHint", problems.ProblemHintsPanel.transform);
        problems.ProblemHintsHints = Rect("ProblemHintsHints", problems.ProblemHintsPanel.transform);
        problems.ShortFormOpenProblemCanvas = Panel("ShortFormOpenProblemCanvas", problems.transform);
        problems.ShortFormProblemTitle = Text("ShortFormProblemTitle", problems.ShortFormOpenProblemCanvas.transform);
        problems.ShortFormProblemDescription = Text("ShortFormProblemDescription", problems.ShortFormOpenProblemCanvas.transform);
        problems.ShortFormProblemHint = Text("ShortFormProblemHint", problems.ShortFormOpenProblemCanvas.transform);
        problems.ShortFormHints = Rect("ShortFormHints", problems.ShortFormOpenProblemCanvas.transform);
        problems.NoProblem = Img("NoProblem", problems.transform, "NoProblem").rectTransform();
        problems.HintBuildingColor = new Color(0.8f, 0.8f, 1f);
        // The panels of a problem fade in when one comes.
        problems.ProblemIntroPanel.alpha = problems.ProblemExplanationPanel.alpha = problems.ProblemHintsPanel.alpha = problems.ShortFormOpenProblemCanvas.alpha = 0f;

        var messages = UI("MessagePanel", canvas).AddComponent<MessageManager>();
        ((RectTransform)messages.transform).sizeDelta = new Vector2(1400, 900);
        town.MessageManager = messages;
        messages.BackgroundTopColor = Img("BackgroundTopColor", messages.transform, "BackgroundTopColor");
        messages.MessageObject = Img("MessageObject", messages.transform);
        messages.MessageObjectLabel = Text("MessageObjectLabel", messages.transform);
        messages.Text = Text("Text", messages.transform);
        messages.LearnMore = Img("LearnMore", messages.transform, "LearnMore").rectTransform();
        messages.OkButton = Img("OkButton", messages.transform, "OkButton").rectTransform();
        messages.ButtonText = Text("ButtonText", messages.OkButton);

        // StartButton is both inactive and at alpha 0, and PlayerBio starts inactive, while
        // PickPlayerCanvas and PlayStart start active.
        var start = UI("PlayStart", canvas).AddComponent<PlayStartManager>();
        town.PlayStartManager = start;
        start.PickPlayerCanvas = Panel("PickPlayerCanvas", start.transform);
        for (int i = 0; i < town.Players.Length; i++) Img("Player" + i, start.PickPlayerCanvas.transform, town.Players[i].name);
        start.PlayStart = Panel("PlayStart", start.transform);
        start.StartButton = Panel("StartButton", start.transform, false);
        start.StartButton.alpha = 0f;
        start.PlayerBio = Panel("PlayerBio", start.transform, false);
        start.PlayerBioText = Text("PlayerBioText", start.PlayerBio.transform);

        // Placed on its own root so it stays active; its Start hides town.StateOfMind, which is
        // built active under the canvas here.
        var som = Obj("StateOfMindPanelManager", null).AddComponent<StateOfMindPanelManager>();
        town.StateOfMind = Rect("StateOfMind", canvas, 1400, 900);
        town.StateOfMindBackgroundImage = Img("StateOfMindBackground", town.StateOfMind, "StateOfMindBackground");
        town.StateOfMindScore = Text("StateOfMindScore", town.StateOfMind);
        som.PlayerImage = Img("PlayerImage", town.StateOfMind);
        // Four rows of nine stars, one for each GameSession score that UpdateStateOfMind reads.
        town.SoMSelf = Stars("SoMSelf", town.StateOfMind);
        town.SoMFamily = Stars("SoMFamily", town.StateOfMind);
        town.SoMFriends = Stars("SoMFriends", town.StateOfMind);
        town.SoMSchool = Stars("SoMSchool", town.StateOfMind);

        var settings = UI("Settings", canvas).AddComponent<SettingsManager>();
        // Starts inactive; town.SettingsPanel points at the same transform.
        settings.SettingsPanel = Panel("SettingsPanel", settings.transform, false);
        settings.Build = Text("Build", settings.SettingsPanel.transform);
        town.SettingsPanel = (RectTransform)settings.SettingsPanel.transform;

        town.WorldInfoWrapper = Panel("WorldInfo", canvas);
        // At this point the only Image under WorldInfo is the background Panel just made, so this
        // finds WorldInfoBackground, whatever images the info panels add later.
        town.WorldInfoWrapperImage = town.WorldInfoWrapper.GetComponentInChildren<Image>();
        var info = town.WorldInfoWrapper.gameObject.AddComponent<WorldInfoManager>();
        town.WorldInfoManager = info;
        // Both info panels start inactive; their buttons share the LeftButton and RightButton art.
        info.CharacterInfoPanel = Panel("CharacterInfoPanel", info.transform, false);
        info.CharacterInfoList = Img("CharacterInfoList", info.CharacterInfoPanel.transform, "CharacterInfoList").rectTransform();
        info.CharacterLeftButton = Img("CharacterLeftButton", info.CharacterInfoPanel.transform, "LeftButton").rectTransform();
        info.CharacterRightButton = Img("CharacterRightButton", info.CharacterInfoPanel.transform, "RightButton").rectTransform();
        info.TownInfoPanel = Panel("TownInfoPanel", info.transform, false);
        info.TownInfoList = Img("TownInfoList", info.TownInfoPanel.transform, "TownInfoList").rectTransform();
        info.TownInfoLeftButton = Img("TownInfoLeftButton", info.TownInfoPanel.transform, "LeftButton").rectTransform();
        info.TownInfoRightButton = Img("TownInfoRightButton", info.TownInfoPanel.transform, "RightButton").rectTransform();

        var tutorial = UI("Tutorial", canvas).AddComponent<Tutorial>();
        town.Tutorial = (RectTransform)tutorial.transform;
        // Every tutorial panel starts inactive.
        tutorial.YouAreHere = Panel("YouAreHere", tutorial.transform, false);
        tutorial.YouAreHerePlayerImage = Img("YouAreHerePlayerImage", tutorial.YouAreHere.transform);
        tutorial.YouAreHereTitle = Text("YouAreHereTitle", tutorial.YouAreHere.transform);
        tutorial.YouAreHereDescription = Text("YouAreHereDescription", tutorial.YouAreHere.transform);
        tutorial.IntroTap = Panel("IntroTap", tutorial.transform, false);
        tutorial.Building = Img("Building", tutorial.IntroTap.transform, "Building");
        tutorial.Problems = Panel("Problems", tutorial.transform, false);
        tutorial.ProblemsDescription = Text("ProblemsDescription", tutorial.Problems.transform);
        tutorial.Solutions = Panel("Solutions", tutorial.transform, false);
        tutorial.PersonalSolutions = Panel("PersonalSolutions", tutorial.transform, false);
        tutorial.StateOfMind = Panel("StateOfMind", tutorial.transform, false);
        tutorial.TutorialEnd = Panel("TutorialEnd", tutorial.transform, false);
        tutorial.CheckHints = Panel("CheckHints", tutorial.transform, false);

        // Built with UI and a CanvasGroup instead of Panel, so it stays active and gets its
        // background from the Img below.
        var personal = UI("PersonalSpace", canvas, typeof(CanvasGroup)).AddComponent<PersonalSpaceManager>();
        town.PersonalSpaceManager = personal;
        ((RectTransform)personal.transform).anchoredPosition = new Vector2(901f, 0f);
        Img("PersonalSpaceBackground", personal.transform, "PersonalSpaceBackground");
        // One inactive panel per personal-space activity, matching the four Location values whose
        // building sprites are hidden above.
        personal.SocialNetworkActivity = Panel("SocialNetworkActivity", personal.transform, false);
        personal.CurateMyLooks = Panel("CurateMyLooks", personal.transform, false);
        personal.UseSmartphone = Panel("UseSmartphone", personal.transform, false);
        personal.MoviesMusicReading = Panel("MoviesMusicReading", personal.transform, false);

        var endings = UI("Endings", canvas).AddComponent<EndingsManager>();
        // Won, Lost and HadEnough start inactive; inside Won and Lost, Before starts active and
        // After inactive, ready for OpenWon and OpenLost.
        endings.Won = Panel("Won", endings.transform, false);
        endings.Wheel = Img("Wheel", endings.Won.transform, "Wheel");
        endings.Player = Img("Player", endings.Won.transform);
        endings.Before = Panel("Before", endings.Won.transform);
        endings.After = Panel("After", endings.Won.transform, false);
        endings.Lost = Panel("Lost", endings.transform, false);
        endings.WheelLost = Img("WheelLost", endings.Lost.transform, "WheelLost");
        endings.PlayerLost = Img("PlayerLost", endings.Lost.transform);
        endings.BeforeLost = Panel("BeforeLost", endings.Lost.transform);
        endings.AfterLost = Panel("AfterLost", endings.Lost.transform, false);
        endings.HadEnough = Panel("HadEnough", endings.transform, false);
    }

    /// <summary>A state-of-mind row of nine stars.</summary>
    static RectTransform Stars(string name, Transform parent) {
        // The row holds only its nine stars, so ShowScore shows the first score children: a score
        // of 3 leaves Star0 to Star2 active and Star3 to Star8 hidden, and 9 or more shows all
        // nine.
        var row = Rect(name, parent);
        for (int i = 0; i < 9; i++) Img("Star" + i, row, "Star");
        return row;
    }

    /// <summary>
    /// The cast throws InvalidCastException on a plain Transform; every object made through UI has
    /// a RectTransform.
    /// </summary>
    static RectTransform rectTransform(this Component c) => (RectTransform)c.transform;
}
