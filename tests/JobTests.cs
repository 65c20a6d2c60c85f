/*
 * Plays the game end to end through a Play driver. Each test passes it commands as strings: a
 * click on a named manager method (some with an argument), a tap or drag at grid cells, or a wait
 * of some seconds. It then checks what is shown at an object path (null when nothing is), the
 * printed lines, and fields read from the game's managers. Commands run in the order given, so the
 * waits decide which panel is up when an assertion reads it, and several tests bound a delay by
 * checking before and after a wait. Most tests end by asserting that nothing printed contains
 * "error:".
 */
using System.Linq;
using Gamelogic.Grids;
using UnityEngine;
using Xunit;
using State = TownSceneManager.TownSceneState;

/// <summary>
/// One test a job of the game, played through the example with the inputs a player gives.
/// </summary>
public class JobTests {

    /// <summary>
    /// Object path of the message panel's text, read directly and used as the target to wait for
    /// between message stages.
    /// </summary>
    const string Message = "Canvas/MessagePanel/Text";

    [Fact]
    public void IntroShowsTheSetupThenEntersTheTown() {
        // A fresh Play shows no setup yet and shows it after 3.1 seconds, so these two checks
        // bound its delay.
        var play = new Play();
        Assert.Null(play.Shown("Canvas/Setup/SetupBackground"));
        play.Do("wait 3.1");
        Assert.Equal("[Setup]", play.Shown("Canvas/Setup/SetupBackground"));
        play.Do("click IntroManager.LearnMore", "click IntroManager.EnterTown");
        var printed = play.Printed();
        Assert.Contains("url: http://game.example/learn-more/", printed);
        Assert.Contains("scene: Town", printed);
        Assert.DoesNotContain("error:", printed);
    }

    [Fact]
    public void TownStartsAndThePickedCharacterGetsTheTutorialAndAProblem() {
        var play = new Play("click IntroManager.EnterTown", "wait 1");
        Assert.Contains("sound: TownMusic", play.Printed());
        Assert.EndsWith(" 1.1.1", play.Shown("Canvas/VersionLabel"));
        Assert.Equal(6, NPCPlots.I.NPCs.Count);
        // Family and School are checked against ranges rather than one value, so any start inside
        // them passes.
        Assert.InRange(GameSession.I.Family, 3, 7);
        Assert.InRange(GameSession.I.School, 2, 6);
        // Before a pick, the player shows as the generic Person at cell 4 3; after the pick below,
        // the same cell shows Sarah.
        Assert.Equal("[Person] at 4 3", play.Shown("Player/Person"));
        Assert.StartsWith("[StateOfMind", play.Shown("Canvas/StateOfMindButton"));
        Assert.Equal("[Sarah]", play.Shown("Canvas/PlayStart/PickPlayerCanvas/Player2"));

        // OpenBio 2 opens the bio of Player2, shown above as Sarah, and the later PickPlayer with
        // no argument picks her.
        play.Do("click PlayStartManager.OpenBio 2", "wait 1");
        Assert.StartsWith("Sarah is fifteen.", play.Shown("Canvas/PlayStart/PlayerBio/PlayerBioText"));
        // The bio text is checked gone only after 1.1 seconds, a little past the one second the
        // other steps wait.
        play.Do("click PlayStartManager.CloseBio", "wait 1.1");
        Assert.Null(play.Shown("Canvas/PlayStart/PlayerBio/PlayerBioText"));
        play.Do("click PlayStartManager.PickPlayer", "wait 1");
        Assert.Equal("[Sarah] at 4 3", play.Shown("Player/Person"));
        Assert.Equal("Welcome Sarah", play.Shown("Canvas/Tutorial/YouAreHere/YouAreHereTitle"));
        Assert.Equal(Problem.ProblemType.SEXUALLY_MOLESTED_AT_HOME, ProblemGenerator.I.SpecialProblemForCharacter);
        Assert.DoesNotContain("error:", play.Printed());
    }

    [Fact]
    public void TutorialStepsThenTheProblemAndTheNudgeTowardsTheHints() {
        var play = new Play("click IntroManager.EnterTown", "wait 3", "click PlayStartManager.PickPlayer", "wait 1");
        // The empty first entry lets a step number index its name directly. For example, step 2
        // checks that the IntroTap background is shown and nothing under YouAreHere remains, up to
        // step 7, which checks TutorialEnd against StateOfMind.
        string[] steps = { "", "YouAreHere", "IntroTap", "Problems", "Solutions", "PersonalSolutions", "StateOfMind", "TutorialEnd" };
        for (int step = 2; step <= 7; step++) {
            play.Do("click Tutorial.OpenStep " + step, "wait 1.5");
            var screen = play.Screen();
            Assert.Contains($"Canvas/Tutorial/{steps[step]}/{steps[step]}Background: [{steps[step]}]", screen);
            Assert.DoesNotContain(screen, l => l.StartsWith($"Canvas/Tutorial/{steps[step - 1]}/"));
        }
        // The town is running 4.5 seconds after the tutorial closes, but the problem intro shows
        // only one second later, so the first problem comes between 4.5 and 5.5 seconds.
        play.Do("click Tutorial.CloseTutorial", "wait 4.5");
        Assert.Equal(State.RUNNING, TownSceneManager.I.TownState);
        Assert.Null(play.Shown("Canvas/ProblemPanel/ProblemIntroPanel/ProblemIntroDescription"));
        play.Do("wait 1");
        Assert.Equal("Home violence", play.Shown("Canvas/ProblemPanel/ProblemIntroPanel/ProblemIntroDescription"));

        // Reading the problem and waiting 16 seconds does not bring the CheckHints nudge. It shows
        // only after three messages are each closed, a second apart.
        play.ReadProblem().Do("wait 16");
        Assert.Null(play.Shown("Canvas/Tutorial/CheckHints/CheckHintsBackground"));
        play.Do("click MessageManager.CloseIt", "wait 1", "click MessageManager.CloseIt", "wait 1", "click MessageManager.CloseIt", "wait 1");
        Assert.Equal("[CheckHints]", play.Shown("Canvas/Tutorial/CheckHints/CheckHintsBackground"));
        Assert.DoesNotContain("error:", play.Printed());
    }

    [Fact]
    public void TapsAndDragsWalkThePlayerAlongTheRoads() {
        var play = Play.InTown();
        play.Do("tap 12 5");
        // Twenty samples 0.1 seconds apart cover the first two seconds of the walk. Map turns the
        // local position into a grid point and TownGrid gives its cell, which must be walkable at
        // every sample.
        for (int i = 0; i < 20; i++) {
            play.Do("wait 0.1");
            Assert.True(WorldGridManager.I.TownGrid[WorldGridManager.I.Map[PlayerController.I.transform.localPosition]].Walkable);
        }
        Assert.Equal("[Sushma] at 12 5", play.Shown("Player/Person"));
        // Tapping 8 10 stops the player at 8 9 and records the police as the last place visited;
        // the drag below likewise ends one cell off its target, at 15 3.
        play.Do("tap 8 10", "wait 1.5");
        Assert.Equal("[Sushma] at 8 9", play.Shown("Player/Person"));
        Assert.Equal(TownMap.Location.POLICE, PlayerController.I.LastBeenAt);
        play.Do("drag 8 9 15 4", "wait 2");
        Assert.Equal("[Sushma] at 15 3", play.Shown("Player/Person"));
        Assert.DoesNotContain("error:", play.Printed());
    }

    [Fact]
    public void ANewProblemIsIntroducedExplainedAndHinted() {
        // With InTown(1) the problem shown after five seconds is Hungry, where InTown() gives Home
        // violence.
        var play = Play.InTown(1).Do("wait 5");
        Assert.Equal("There is a new problem in your life", play.Shown("Canvas/ProblemPanel/ProblemIntroPanel/ProblemIntroTitle"));
        Assert.Equal("Hungry", play.Shown("Canvas/ProblemPanel/ProblemIntroPanel/ProblemIntroDescription"));
        play.Do("click ProblemPanelManager.ClickProblemIntro", "wait 1");
        Assert.Equal("You are hungry and there is no food at home.", play.Shown("Canvas/ProblemPanel/ProblemExplanationPanel/ProblemExplanationDescription"));
        play.Do("click ProblemPanelManager.ClickExplanation", "wait 3");
        // Screen lines read "path: value", so the split keeps each hint's value, and the three
        // hints must come in this order.
        var hints = play.Screen().Where(l => l.StartsWith("Canvas/ProblemPanel/ProblemHintsPanel/ProblemHintsHints/")).Select(l => l.Split(": ")[1]);
        Assert.Equal(new[] { "[DRUG_DEALER]", "[GRANNY]", "[DANNYS]" }, hints);
        play.Do("click ProblemPanelManager.ClickHints", "wait 3");
        Assert.Equal("Hint: Look around some people are always there to help.", play.Shown("Canvas/ProblemPanel/ShortFormOpenProblemCanvas/ShortFormProblemHint"));
        Assert.Equal(State.RUNNING, TownSceneManager.I.TownState);

        // Two OpenOrClose clicks with no wait between leave the town frozen. After the learn-more
        // click, one more OpenOrClose and a second's wait bring it back to running.
        play.Do("click ProblemPanelManager.OpenOrClose", "click ProblemPanelManager.OpenOrClose", "wait 1");
        Assert.Equal(State.FROZEN, TownSceneManager.I.TownState);
        play.Do("click ProblemPanelManager.ClickLearnMore", "click ProblemPanelManager.OpenOrClose", "wait 1");
        Assert.Equal(State.RUNNING, TownSceneManager.I.TownState);
        Assert.Contains("url: http://learn.example/learn-more/#DOMESTIC_ABUSE", play.Printed());
        Assert.DoesNotContain("error:", play.Printed());
    }

    [Fact]
    public void TheRightPlacesInTheirOrderSolveTheProblem() {
        var play = Play.WithProblem(2);
        // Family and MySelf are read before solving; each must then rise by one, capped at 9, so a
        // score already at 9 stays 9.
        int family = GameSession.I.Family, self = GameSession.I.MySelf;
        play.Do("tap 8 10", "wait 3");
        // The police at 8 10 is the second step, so going there first gives the not-yet message
        // along with the step's description.
        Assert.Equal(new[] { "Almost there ...", "Your uncle makes 'strange' remarks about your body.", "Must do something else before ..." }, play.Read(3));
        play.Do("tap 4 10", "wait 3");
        Assert.Equal(new[] { "Solved one step of the problem!!!", "Your uncle makes 'strange' remarks about your body.:",
            "You did the right thing. This is serious, you need to contact the police" }, play.Read(3));
        // Going to 4 4 and back to the solved first step at 4 10 only reports, in the third text,
        // that it was already solved. With that step done, the police at 8 10 then completes the
        // problem.
        play.Do("tap 4 4", "wait 2", "tap 4 10", "wait 3");
        Assert.Equal("It was already solved - find the next step!", play.Read(3)[2]);
        play.Do("tap 8 10", "wait 3");
        Assert.Equal("You found the right people to help you!!!", play.Read(4)[0]);
        Assert.Equal(Mathf.Min(family + 1, 9), GameSession.I.Family);
        Assert.Equal(Mathf.Min(self + 1, 9), GameSession.I.MySelf);
        Assert.Equal(1, GameSession.I.PositivelySolvedProblems);
        Assert.DoesNotContain("error:", play.Printed());
    }

    [Fact]
    public void AnUnsolvedProblemWorsensUntilItFails() {
        var play = Play.WithProblem(0).Do("wait 8");
        // Eight seconds in, the timer shows a whole number from 40 to 60.
        Assert.InRange(int.Parse(play.Shown("Canvas/Timer/TimerText")), 40, 60);
        play.Do("wait 9");
        // Nine seconds more bring the first worsening. The message gives the old and new
        // descriptions, and the short form shows the new one.
        Assert.Equal(new[] { "Your problem got worse :-(", "Was: /  You were once beaten at home.", "Now is: / You have repeatedly been beaten at home." }, play.Read(3));
        Assert.Equal("You have repeatedly been beaten at home.", play.Shown("Canvas/ProblemPanel/ShortFormOpenProblemCanvas/ShortFormProblemDescription"));
        // WaitFor(Message) waits for the next message without fixing its time. Through these waits
        // the problem goes from once to repeatedly, always and then severely beaten.
        Assert.Equal("Now is: / You are always beaten at home.", play.WaitFor(Message).Read(3)[2]);
        Assert.Equal("Now is: / You are severely beaten at home.", play.WaitFor(Message).Read(3)[2]);
        // Family is read before the failure, so the loss of exactly one point can be checked.
        int family = GameSession.I.Family;
        play.WaitFor(Message);
        Assert.Equal(new[] { "Problem left to rot :-(", "You are severely beaten at home.", "If you leave a problem worsen, it will end up in disaster." }, play.Read(3));
        Assert.Null(ProblemGenerator.I.CurrentProblem);
        Assert.Equal(family - 1, GameSession.I.Family);
        Assert.DoesNotContain("error:", play.Printed());
    }

    [Fact]
    public void ACompletionMessageGoesThroughItsStagesThenToTheStateOfMind() {
        // WithProblem(1) gives the Hungry problem, and tapping 21 4 reaches Granny, one of its
        // hints, which solves it in one visit.
        var play = Play.WithProblem(1).Do("tap 21 4", "wait 3");
        Assert.Equal("You got in: GRANNY", play.Shown("Canvas/MessagePanel/MessageObjectLabel"));
        Assert.Equal(new[] { "You found the right people to help you!!!", "You are hungry and there is no food at home.", "Great, you ate like a lion." }, play.Read(3));
        Assert.Equal("Conclusion: \"Help is closer than you think sometimes.\"", play.Shown(Message));
        play.Do("click MessageManager.LearnMoreButton");
        Assert.Contains("url: http://learn.example/learn-more/#DOMESTIC_ABUSE", play.Printed());
        // Closing the message opens the state of mind, whose score is the current happiness
        // percentage.
        play.Do("click MessageManager.CloseIt", "wait 1");
        Assert.Null(play.Shown(Message));
        Assert.Equal(GameSession.I.PercHappiness.ToString(), play.Shown("Canvas/StateOfMind/StateOfMindScore"));

        // Within six seconds of closing the state of mind a new problem starts, and it is neither
        // the Hungry one just solved nor NONE.
        play.Do("click StateOfMindPanelManager.CloseStateOfMind", "wait 6");
        Assert.NotEqual(Problem.ProblemType.HUNGRY, ProblemGenerator.I.CurrentProblem.Type);
        Assert.NotEqual(Problem.ProblemType.NONE, ProblemGenerator.I.CurrentProblem.Type);
        Assert.DoesNotContain("error:", play.Printed());
    }

    [Fact]
    public void TheStateOfMindShowsTheScoresAndClosesToTheTown() {
        // Five seconds in, opening the state of mind while the new problem waits to be read shows
        // no score. After ReadProblem the same click opens it, with one star line per point of
        // Friends.
        var play = Play.InTown().Do("wait 5", "click StateOfMindPanelManager.OpenStateOfMind", "wait 1");
        Assert.Null(play.Shown("Canvas/StateOfMind/StateOfMindScore"));
        play.ReadProblem().Do("click StateOfMindPanelManager.OpenStateOfMind", "wait 1");
        var screen = play.Screen();
        Assert.Contains("Canvas/StateOfMind/StateOfMindScore: " + GameSession.I.PercHappiness, screen);
        Assert.Equal(GameSession.I.Friends, screen.Count(l => l.StartsWith("Canvas/StateOfMind/SoMFriends/Star")));
        Assert.Equal(State.FROZEN, TownSceneManager.I.TownState);
        play.Do("click StateOfMindPanelManager.CloseStateOfMind", "wait 1");
        Assert.Null(play.Shown("Canvas/StateOfMind/StateOfMindScore"));
        Assert.Equal(State.RUNNING, TownSceneManager.I.TownState);
        Assert.DoesNotContain("error:", play.Printed());
    }

    [Fact]
    public void APersonalActivityCountsForTheProblem() {
        // Cell 4 3 is where the player stands at the start, and tapping it opens the personal
        // space.
        var play = Play.WithProblem(0).Do("tap 4 3", "wait 1");
        Assert.Equal("[UseSmartphone]", play.Shown("Canvas/PersonalSpace/UseSmartphone/UseSmartphoneBackground"));
        // The activity's message is absent after 4 seconds and present after 6, so the activity
        // takes between 4 and 6 seconds and then counts as a solved step.
        play.Do("click PersonalSpaceManager.Clicked UseSmartphone", "wait 4");
        Assert.Null(play.Shown(Message));
        play.Do("wait 2");
        Assert.Equal("You did: USE SMARTPHONE", play.Shown("Canvas/MessagePanel/MessageObjectLabel"));
        Assert.Equal("Solved one step of the problem!!!", play.Read(3)[0]);
        play.Do("tap 4 3", "wait 1", "click PersonalSpaceManager.Clicked None", "wait 1");
        Assert.Null(play.Shown("Canvas/PersonalSpace/PersonalSpaceBackground"));
        Assert.Equal(State.RUNNING, TownSceneManager.I.TownState);
        Assert.DoesNotContain("error:", play.Printed());
    }

    [Fact]
    public void TownspeopleWalkTheirRoutinesSpeakAndCanBeMet() {
        // Meeting the drug dealer at 15 10 solves the Hungry problem, but with the worse-feeling
        // message.
        var play = Play.WithProblem(1).Do("tap 15 10", "wait 3");
        Assert.Equal("You met: DRUG DEALER", play.Shown("Canvas/MessagePanel/MessageObjectLabel"));
        Assert.Equal("You solved it but you feel even worse", play.Read(4)[0]);
        // NewProblemCheckTime is set to 1000, far past the 60 seconds watched below.
        TownSceneManager.I.NewProblemCheckTime = 1000f;
        play.Do("click StateOfMindPanelManager.CloseStateOfMind");

        // starts holds each NPC's start cell in the order of NPCs, so index i pairs them. Single
        // requires exactly one NPCController, whose first position is kept to check that it moves.
        var starts = new[] { TownMap.PoliceStation(), TownMap.Plaza(), TownMap.School(), TownMap.Pub(), TownMap.Home(), TownMap.TomsHouse() };
        var extra = Object.FindObjectsOfType<NPCController>().Single().transform.position;
        bool[] spoke = new bool[6], left = new bool[6];
        // Once a flag turns true it stays true, so each NPC must show its balloon and leave its
        // start cell at some point in the minute, not necessarily at its end.
        for (int second = 0; second < 60; second++) {
            play.Do("wait 1");
            for (int i = 0; i < 6; i++) {
                var npc = NPCPlots.I.NPCs[i];
                spoke[i] |= npc.DialogueBalloon.gameObject.activeSelf;
                left[i] |= WorldGridManager.I.Map[npc.transform.localPosition] != starts[i];
            }
        }
        Assert.All(spoke, Assert.True);
        Assert.All(left, Assert.True);
        Assert.NotEqual(extra, Object.FindObjectsOfType<NPCController>().Single().transform.position);

        // After the pause, positions two seconds later must equal those at the pause, where the
        // stub's Vector3 equality allows differences under 1e-5.
        play.Do("click TownSceneManager.PauseOrResumeGame");
        var frozen = NPCPlots.I.NPCs.Select(n => n.transform.position).ToArray();
        play.Do("wait 2");
        Assert.Equal(frozen, NPCPlots.I.NPCs.Select(n => n.transform.position));
        Assert.DoesNotContain("error:", play.Printed());
    }

    [Fact]
    public void SettingsOpenCloseLinkQuitAndRestart() {
        var play = Play.InTown().Do("click SettingsManager.OpenCloseSettings", "wait 2");
        Assert.Equal("Build: 1", play.Shown("Canvas/Settings/SettingsPanel/Build"));
        Assert.Equal(State.FROZEN, TownSceneManager.I.TownState);
        // After closing, the town is still frozen a second later and running after 2.1 more, so
        // the close takes between 1 and 2.1 seconds.
        play.Do("click SettingsManager.LearnMoreClick", "click SettingsManager.AboutClick", "click SettingsManager.OpenCloseSettings", "wait 1");
        Assert.Equal(State.FROZEN, TownSceneManager.I.TownState);
        play.Do("wait 1.1");
        Assert.Null(play.Shown("Canvas/Settings/SettingsPanel/Build"));
        Assert.Equal(State.RUNNING, TownSceneManager.I.TownState);
        // Carriage returns are dropped so that the two consecutive url lines match whatever line
        // ending is printed.
        Assert.Contains("url: http://maker.example/\nurl: http://game.example/about", play.Printed().Replace("\r", ""));

        // The restart returns to the intro, and picking after OpenBio 3 gives Family break up.
        // FindObjectsOfType then finds six NPCs, not the old town's as well.
        play.Do("click SettingsManager.Restart", "wait 3", "click IntroManager.EnterTown", "wait 3", "click PlayStartManager.OpenBio 3",
            "click PlayStartManager.PickPlayer", "wait 1", "click Tutorial.CloseTutorial", "wait 6");
        Assert.Contains("scene: Intro", play.Printed());
        Assert.Equal("Family break up", play.Shown("Canvas/ProblemPanel/ProblemIntroPanel/ProblemIntroDescription"));
        Assert.Equal(6, Object.FindObjectsOfType<NPC>().Length);
        play.Do("click SettingsManager.Quit");
        Assert.True(Engine.QuitRequested);
        Assert.DoesNotContain("error:", play.Printed());
    }

    [Fact]
    public void TownControlsZoomPauseQuitAndRestart() {
        var play = Play.InTown().Do("click TownSceneManager.PauseOrResumeGame");
        Assert.Equal(State.FROZEN, TownSceneManager.I.TownState);
        Assert.Equal("[PauseSprite]", play.Shown("Canvas/PauseOrResumeGame"));
        play.Do("click TownSceneManager.PauseOrResumeGame");
        Assert.Equal(State.RUNNING, TownSceneManager.I.TownState);

        // One ZoomPlus brings the camera size to 4 and a second leaves it there; two ZoomMinus
        // from there give 7, with the camera at 13 10 throughout.
        play.Do("click TownSceneManager.ZoomPlus", "wait 2.1");
        Assert.Equal("camera at 13 10, size 4", play.Shown("Main Camera"));
        play.Do("click TownSceneManager.ZoomPlus", "wait 2.1");
        Assert.Equal("camera at 13 10, size 4", play.Shown("Main Camera"));
        play.Do("click TownSceneManager.ZoomMinus", "wait 2.1", "click TownSceneManager.ZoomMinus", "wait 2.1");
        Assert.Equal("camera at 13 10, size 7", play.Shown("Main Camera"));
        play.Do("click TownSceneManager.Quit");
        Assert.True(Engine.QuitRequested);
        play.Do("click TownSceneManager.Restart");
        Assert.Contains("scene: Intro", play.Printed());
    }

    [Fact]
    public void WorldInfoOpensItsListsSlidesThemAndLinks() {
        var play = Play.InTown().Do("click WorldInfoManager.OpenClose", "wait 2", "click WorldInfoManager.OpenCloseCharacter", "wait 2");
        Assert.Equal("[CharacterInfoList]", play.Shown("Canvas/WorldInfo/CharacterInfoPanel/CharacterInfoList"));
        Assert.Equal(State.FROZEN, TownSceneManager.I.TownState);
        var list = WorldInfoManager.I.CharacterInfoList;
        var origin = list.position;
        // LeftCharacterClick slides the list 400 to the right and hides the left button, so one
        // step left is all the start allows; the right click returns the list to its origin.
        play.Do("click WorldInfoManager.LeftCharacterClick", "wait 1");
        Assert.Equal(origin.x + 400, list.position.x);
        Assert.Null(play.Shown("Canvas/WorldInfo/CharacterInfoPanel/CharacterLeftButton"));
        play.Do("click WorldInfoManager.RightCharacterClick", "wait 1");
        Assert.Equal(origin, list.position);
        var towns = WorldInfoManager.I.TownInfoList.position;
        // RightTownClick slides the town list 600 to the left and hides the right button.
        play.Do("click WorldInfoManager.OpenCloseTown", "wait 2", "click WorldInfoManager.RightTownClick", "wait 1");
        Assert.Equal("[TownInfoList]", play.Shown("Canvas/WorldInfo/TownInfoPanel/TownInfoList"));
        Assert.Equal(towns.x - 600, WorldInfoManager.I.TownInfoList.position.x);
        Assert.Null(play.Shown("Canvas/WorldInfo/TownInfoPanel/TownInfoRightButton"));
        // Closing world info hides it within 2.1 seconds, and the Home violence problem shows one
        // second later.
        play.Do("click WorldInfoManager.LearnMoreClick", "click WorldInfoManager.SendFeedbackClick", "click WorldInfoManager.OpenClose", "wait 2.1");
        Assert.Null(play.Shown("Canvas/WorldInfo/WorldInfoBackground"));
        play.Do("wait 1");
        Assert.Equal("Home violence", play.Shown("Canvas/ProblemPanel/ProblemIntroPanel/ProblemIntroDescription"));
        var printed = play.Printed();
        Assert.Contains("url: http://info.example/learn-more/", printed);
        // The feedback link is matched by a pattern that accepts any lowercase, hyphenated name
        // before -feedback.
        Assert.Matches("url: http://info.example/[a-z-]+-feedback/", printed);

        // With the problem intro up, OpenClose does not bring world info back.
        play.Do("click WorldInfoManager.OpenClose", "wait 2");
        Assert.Null(play.Shown("Canvas/WorldInfo/WorldInfoBackground"));
        Assert.DoesNotContain("error:", play.Printed());
    }

    [Fact]
    public void TheEndingsPlayTheirSequences() {
        var play = Play.InTown().Do("click EndingsManager.OpenHadEnough", "wait 1");
        Assert.Equal("[HadEnough]", play.Shown("Canvas/Endings/HadEnough/HadEnoughBackground"));
        play.Do("click EndingsManager.CloseHadEnough", "wait 1.1");
        Assert.Null(play.Shown("Canvas/Endings/HadEnough/HadEnoughBackground"));

        // PlayState is set to WON directly, and opening then closing the state of mind starts the
        // won ending.
        TownSceneManager.I.PlayState = TownSceneManager.GamePlayState.WON;
        play.Do("click StateOfMindPanelManager.OpenStateOfMind", "click StateOfMindPanelManager.CloseStateOfMind", "wait 1");
        Assert.Equal("[Sushma]", play.Shown("Canvas/Endings/Won/Player"));
        Assert.Equal("[Before]", play.Shown("Canvas/Endings/Won/Before/BeforeBackground"));
        // The Before part ends and After shows within 4.1 seconds.
        play.Do("wait 4.1");
        Assert.Null(play.Shown("Canvas/Endings/Won/Before/BeforeBackground"));
        Assert.Equal("[After]", play.Shown("Canvas/Endings/Won/After/AfterBackground"));

        play.Do("click EndingsManager.OpenLost", "wait 5.1");
        Assert.Equal("[AfterLost]", play.Shown("Canvas/Endings/Lost/AfterLost/AfterLostBackground"));
        Assert.DoesNotContain("error:", play.Printed());
    }

    [Fact]
    public void StoryChoiceLogsAndTheExtraTakesAnotherSkin() {
        // StoryChoice is clicked in the intro, before the town, and logs NEW_PLAYER.
        var play = new Play("click StoryChoice.OnClick");
        Assert.Contains("log: Chosen NEW_PLAYER", play.Printed());
        play.Do("click IntroManager.EnterTown", "wait 1", "click ReSkinAnimation.changeSprite TOM");
        Assert.StartsWith("[TOM]", play.Shown("Extra/Sprite"));
        Assert.DoesNotContain("error:", play.Printed());
    }

    [Fact]
    public void GridQueriesMeasureTheTown() {
        new Play("click IntroManager.EnterTown", "wait 1");
        var grid = WorldGridManager.I;
        var centre = new RectPoint(10, 10);
        // If distance is |dx| + |dy|, the points 0, 1 and 2 away from 10 10 number 1 + 4 + 8 = 13,
        // and each must lie within 2 of the centre.
        var range = grid.GetRange(centre, 2).ToList();
        Assert.Equal(13, range.Count);
        Assert.All(range, p => Assert.InRange(p.DistanceFrom(centre), 0, 2));
        // The cone between 0 0, 4 0 and 0 4 must hold its three corners and stay within 4 on both
        // axes, with its size bounded loosely from 9 to 17 rather than fixed.
        var cone = grid.GetConeRange(new RectPoint(0, 0), new RectPoint(4, 0), new RectPoint(0, 4)).ToList();
        Assert.Contains(new RectPoint(0, 0), cone);
        Assert.Contains(new RectPoint(4, 0), cone);
        Assert.Contains(new RectPoint(0, 4), cone);
        Assert.InRange(cone.Count, 9, 17);
        Assert.All(cone, p => Assert.True(p.X <= 4 && p.Y <= 4));
        // The 3, 4, 5 right triangle gives a distance of 5, compared to three decimal places.
        Assert.Equal(5f, grid.EuclideanDistance(new RectPoint(0, 0), new RectPoint(3, 4)), 3);
        Assert.Equal(new RectPoint(6, 2), grid.GetClosestWalkablePointRec(new RectPoint(6, 5), 1));
    }
}
