/*
 * Checks the game's rules by driving it through Play and then reading or setting state on its
 * shared singletons, such as GameSession.I, ProblemGenerator.I and TownSceneManager.I. The cases
 * cover how problems are built and described, how outcomes move the four scores, how visits match
 * solution steps, how messages queue, the town map's doors and paths, and how the game is won or
 * lost. Each test starts its own Play, which seeds the random generator and starts the game, so
 * the state the asserts read comes from that run.
 */
using System;
using System.Linq;
using Gamelogic.Grids;
using UnityEngine;
using Xunit;
using State = TownSceneManager.TownSceneState;

/// <summary>
/// The rules that the jobs rest on, in the game's own objects, related cases together.
/// </summary>
public class ProblemRules {

    [Fact]
    public void EveryTypeIsBuiltWithThePeopleAndPlacesOfItsSteps() {
        // Walks every value of the enum. NONE must throw exactly Exception, because xUnit's
        // Assert.Throws does not accept a derived exception type.
        foreach (Problem.ProblemType type in Enum.GetValues(typeof(Problem.ProblemType))) {
            if (type == Problem.ProblemType.NONE) {
                Assert.Throws<Exception>(() => Problem.GenerateProblem(type));
                continue;
            }
            var problem = Problem.GenerateProblem(type);
            // NegativeSolutionAtoms may be null, so it is replaced by an empty array. The sequence
            // asserts below compare order too, so InvolvedNPCs and InvolvedLocations must list
            // first appearances, positive atoms before negative ones.
            var atoms = problem.PositiveSolutionAtoms.Concat(problem.NegativeSolutionAtoms ?? new ProblemAtom[0]).ToList();
            Assert.Equal(type, problem.Type);
            Assert.Equal(Problem.ProblemState.BEING_INTRODUCED, problem.State);
            Assert.Equal(atoms.Select(a => a.CharacterToVisit).Distinct(), problem.InvolvedNPCs);
            Assert.Equal(atoms.Select(a => a.PlaceToVisit).Distinct(), problem.InvolvedLocations);
        }
    }

    [Fact]
    public void AStoryWithAMissingTextIsStillBuilt() {
        var output = new System.IO.StringWriter();
        // Engine.Out is pointed at a fresh writer so the log line written while the problem is
        // generated can be searched.
        Engine.Out = output;
        var problem = Problem.GenerateProblem(Problem.ProblemType.HUNGRY);
        Assert.Contains("log: story incomplete: Hungry", output.ToString());
        Assert.Null(problem.DescriptionGravity3);
        // A step that names no place still takes its slot in the list, as NONE between the other
        // two places.
        Assert.Equal(new[] { TownMap.Location.GRANNY, TownMap.Location.NONE, TownMap.Location.DANNYS }, problem.InvolvedLocations);
    }

    [Fact]
    public void TheDescriptionIsTheHighestGravityWithAText() {
        Play.InTown();
        // The town is started and the problem made current before its description is read.
        var problem = ProblemGenerator.I.CurrentProblem = Problem.GenerateProblem(Problem.ProblemType.HUNGRY);
        Assert.Equal(problem.DescriptionGravity0, problem.GetDescription());
        problem.Gravity = TT.FinNum.Two;
        Assert.Equal(problem.DescriptionGravity2, problem.GetDescription());
        problem.Gravity = TT.FinNum.Three;
        // HUNGRY has no gravity-3 text, so at gravity Three the description falls back to the
        // gravity-2 text rather than null.
        Assert.Equal(problem.DescriptionGravity2, problem.GetDescription());
        var other = Problem.GenerateProblem(Problem.ProblemType.BEATEN_AT_HOME);
        Assert.Equal(other.DescriptionGravity0, other.GetDescription());
    }

    [Fact]
    public void OutcomesMoveEachScoreWithinZeroAndNine() {
        Play.InTown();
        var problem = Problem.GenerateProblem(Problem.ProblemType.BULLIED_GENERIC);
        GameSession.I.Family = 9;
        GameSession.I.MySelf = 8;
        GameSession.I.Friends = 0;
        GameSession.I.School = 1;
        problem.State = Problem.ProblemState.OPEN;
        // While the problem is OPEN, no score moves, even at the edges.
        problem.InfluenceStateOfMind();
        Assert.Equal(new[] { 9, 8, 0, 1 }, new[] { GameSession.I.Family, GameSession.I.MySelf, GameSession.I.Friends, GameSession.I.School });
        problem.State = Problem.ProblemState.SOLVED_POSITIVELY;
        problem.InfluenceStateOfMind();
        // A positive outcome adds one to each score, capped at nine: 9 stays 9, 8→9, 0→1, 1→2.
        Assert.Equal(new[] { 9, 9, 1, 2 }, new[] { GameSession.I.Family, GameSession.I.MySelf, GameSession.I.Friends, GameSession.I.School });
        problem.State = Problem.ProblemState.SOLVED_NEGATIVELY;
        // Three negative outcomes each take one away, floored at zero: 9→6, 9→6, 1→0→0→0, 2→1→0→0.
        for (int i = 0; i < 3; i++) problem.InfluenceStateOfMind();
        Assert.Equal(new[] { 6, 6, 0, 0 }, new[] { GameSession.I.Family, GameSession.I.MySelf, GameSession.I.Friends, GameSession.I.School });
    }

    [Fact]
    public void HappinessIsTheScoresShareOfThirtySixLessOnePercent() {
        Play.InTown();
        foreach (var (score, happiness) in new[] { (9, 99), (0, -1) }) {
            GameSession.I.Family = GameSession.I.MySelf = GameSession.I.Friends = GameSession.I.School = score;
            // Happiness is the sum of the four scores as a percentage of 36, minus one: all nines
            // give 36/36 → 100 − 1 = 99, and all zeros give −1.
            Assert.Equal(happiness, GameSession.I.PercHappiness);
        }
        GameSession.I.Family = 9;
        GameSession.I.MySelf = 9;
        // The loop leaves Friends and School at 0, so 18/36 → 50 − 1 = 49.
        Assert.Equal(49, GameSession.I.PercHappiness);
    }
}

public class MatchingRules {

    /// <summary>The town with this type as the picked character's first problem, read and open.</summary>
    static Play WithProblem(Problem.ProblemType type) {
        // PickPlayer is clicked without opening a bio. The type is set after picking but before
        // the six-second wait, so the first problem handed to the character is of that type.
        var play = new Play("click IntroManager.EnterTown", "wait 3", "click PlayStartManager.PickPlayer", "wait 1");
        ProblemGenerator.I.SpecialProblemForCharacter = type;
        return play.Do("click Tutorial.CloseTutorial", "wait 6").ReadProblem();
    }

    [Fact]
    public void AnyOrderSolvesAnAnyoneProblem() {
        // Each tap walks the player to a cell, and the three-second wait lets the visit register.
        // A partial step shows a three-stage message, whose first stage is read here.
        var play = WithProblem(Problem.ProblemType.PROHIBITED_FRIENDS).Do("tap 15 16", "wait 3");
        Assert.Equal("Solved one step of the problem!!!", play.Read(3)[0]);
        play.Do("tap 8 16", "wait 3");
        Assert.Equal("You found the right people to help you!!!", play.Read(4)[0]);
        // AllProblems[0] still holds the first problem after it stops being current.
        Assert.Equal(Problem.ProblemState.SOLVED_POSITIVELY, ProblemGenerator.I.AllProblems[0].State);
    }

    [Fact]
    public void AStepAtAnEarlierStepsPlaceIsSolvedInItsTurn() {
        var play = WithProblem(Problem.ProblemType.SEXUALLY_MOLESTED_AT_HOME);
        var problem = ProblemGenerator.I.CurrentProblem;
        // The appended step reuses a place visited earlier, and negatives are cleared so that no
        // visit can end the problem badly. The third tap returns to the first tapped cell, which
        // must then finish the problem.
        problem.PositiveSolutionAtoms = problem.PositiveSolutionAtoms.Append(new ProblemAtom(TownMap.Location.SOCIAL_CENTER, "Back to the centre.")).ToArray();
        problem.NegativeSolutionAtoms = null;
        Assert.Equal("Solved one step of the problem!!!", play.Do("tap 4 10", "wait 3").Read(3)[0]);
        Assert.Equal("Solved one step of the problem!!!", play.Do("tap 8 10", "wait 3").Read(3)[0]);
        play.Do("tap 4 10", "wait 3");
        Assert.Equal("You found the right people to help you!!!", play.Read(4)[0]);
    }

    [Fact]
    public void AWrongStepWinsOverARightOneAndEndsTheProblemBadly() {
        var play = WithProblem(Problem.ProblemType.HUNGRY);
        var problem = ProblemGenerator.I.CurrentProblem;
        // GRANNY is already a place of a positive step, so this visit matches a right step and a
        // wrong one at once.
        problem.NegativeSolutionAtoms = problem.NegativeSolutionAtoms.Append(new ProblemAtom(TownMap.Location.GRANNY, "Stolen from granny.")).ToArray();
        // School is read before the tap, so the expected value is one lower, floored at zero as in
        // the score rules.
        int school = GameSession.I.School;
        play.Do("tap 21 4", "wait 3");
        Assert.Equal(new[] { "You solved it but you feel even worse", "You are hungry and there is no food at home.", "Stolen from granny." }, play.Read(3));
        Assert.Equal(Problem.ProblemState.SOLVED_NEGATIVELY, problem.State);
        Assert.Equal(Math.Max(school - 1, 0), GameSession.I.School);
        // After a negative ending, no problem is current.
        Assert.Null(ProblemGenerator.I.CurrentProblem);
    }

    [Fact]
    public void NothingCountsWhileTheProblemIsBeingIntroduced() {
        var play = new Play("click IntroManager.EnterTown", "wait 3", "click PlayStartManager.PickPlayer", "wait 1", "click Tutorial.CloseTutorial", "wait 6");
        // The building entry is sent straight to PlayerController while the problem, never read,
        // is still being introduced.
        PlayerController.I.PlayerEnteredBuilding(TownMap.Location.USE_SMARTPHONE);
        play.Do("wait 1");
        Assert.DoesNotContain(ProblemGenerator.I.CurrentProblem.PositiveSolutionAtoms, a => a.Solved);
        Assert.Equal(Problem.ProblemState.BEING_INTRODUCED, ProblemGenerator.I.CurrentProblem.State);
    }

    [Fact]
    public void TheProblemWorsensOnlyWhileTheTownRuns() {
        var play = Play.WithProblem(0).Do("click TownSceneManager.PauseOrResumeGame");
        // Pausing right after the problem is read should stop the worsening clock, so its last
        // tick time must not change over 30 seconds.
        float counted = ProblemGenerator.I.LastTimeProblemsGotWorse;
        play.Do("wait 30");
        Assert.Equal(counted, ProblemGenerator.I.LastTimeProblemsGotWorse);
        Assert.Equal(TT.FinNum.Zero, ProblemGenerator.I.CurrentProblem.Gravity);
        // Once resumed, twenty seconds are enough to raise gravity from Zero to One.
        play.Do("click TownSceneManager.PauseOrResumeGame", "wait 20");
        Assert.Equal(TT.FinNum.One, ProblemGenerator.I.CurrentProblem.Gravity);
    }
}

public class MessageRules {

    /// <summary>
    /// The message is built by the delegate only after the town has started, then shown after a
    /// one-second wait.
    /// </summary>
    static Play WithMessage(Func<KMSMessage> message) {
        var play = Play.InTown();
        MessageManager.Message(message());
        return play.Do("wait 1");
    }

    [Fact]
    public void AMessageClosesAfterItsLastStageWithText() {
        var play = WithMessage(() => new KMSMessage { Description = "Only this" });
        // An open message freezes the town until its last stage is closed.
        Assert.Equal(State.FROZEN, TownSceneManager.I.TownState);
        // With no second stage, the panel closes after one click, so the second read finds no
        // text.
        Assert.Equal(new[] { "Only this", null }, play.Read(2));
        Assert.Equal(State.RUNNING, TownSceneManager.I.TownState);

        play = WithMessage(() => new KMSMessage { Description = "First", SecondMessage = "Second" });
        Assert.Equal(new[] { "First", "Second", null }, play.Read(3));
    }

    [Fact]
    public void MessagesShowOneAtATime() {
        var play = WithMessage(() => new KMSMessage { Description = "One" });
        // The second message is queued while the first is open and is shown only after the first
        // closes.
        MessageManager.Message(new KMSMessage { Description = "Two" });
        play.Do("wait 1");
        Assert.Equal(new[] { "One", "Two", null }, play.Read(3));
    }
}

public class TownRules {

    [Fact]
    public void EachPlaceIsABuildingWithAWalkableDoorBelowIt() {
        new Play("click IntroManager.EnterTown", "wait 1");
        // The fifteen enum values after the first two are the places that have doors. Each door
        // cell must be walkable and the cell above it (Y + 1) must not be, and FindLocation must
        // map the door back to its place.
        var places = Enum.GetValues(typeof(TownMap.Location)).Cast<TownMap.Location>().Skip(2).Take(15).ToList();
        foreach (var place in places) {
            var door = TownMap.GetLocation(place);
            Assert.True(WorldGridManager.I.TownGrid[door].Walkable);
            Assert.False(WorldGridManager.I.TownGrid[new RectPoint(door.X, door.Y + 1)].Walkable);
            Assert.Equal(place, TownMap.FindLocation(door));
        }
        Assert.Equal(TownMap.Location.MIDDLE_OF_NOWHERE, TownMap.FindLocation(new RectPoint(12, 5)));
    }

    [Fact]
    public void AWalkBetweenTwoPlacesCrossesNoThirdDoor() {
        new Play("click IntroManager.EnterTown", "wait 1");
        var doors = Enum.GetValues(typeof(TownMap.Location)).Cast<TownMap.Location>().Skip(2).Take(15).Select(TownMap.GetLocation).ToList();
        foreach (var from in doors) {
            foreach (var to in doors.Where(d => d != from)) {
                // The A* search uses DistanceFrom as its heuristic, a unit step cost and only
                // walkable cells. The path includes both ends, so these are dropped before
                // checking that no other door is crossed; for an empty path, Take with a negative
                // count yields nothing.
                var path = Algorithms.AStar(WorldGridManager.I.TownGrid, from, to, (p, q) => p.DistanceFrom(q), c => c.Walkable, (p, q) => 1).ToList();
                Assert.DoesNotContain(path.Skip(1).Take(path.Count - 2), doors.Contains);
            }
        }
    }

    [Fact]
    public void ATapOffTheRoadsGoesToTheClosestWalkableCellLowestFirst() {
        var play = Play.InTown().Do("tap 6 5", "wait 1");
        // The tap at 6 5 is off the roads, and the player ends up at 6 2.
        Assert.Equal("[Sushma] at 6 2", play.Shown("Player/Person"));
        // A tap made while the town is paused does not move the player.
        play.Do("click TownSceneManager.PauseOrResumeGame", "tap 12 5", "wait 1");
        Assert.Equal("[Sushma] at 6 2", play.Shown("Player/Person"));
    }
}

public class StateOfMindRules {

    [Fact]
    public void NoScoreLeftLosesTheGame() {
        var play = Play.InTown();
        GameSession.I.Family = GameSession.I.MySelf = GameSession.I.Friends = 0;
        GameSession.I.School = 0;
        // With every score at zero, opening the state-of-mind panel plays the lost sound and sets
        // the play state to LOST.
        play.Do("click StateOfMindPanelManager.OpenStateOfMind");
        Assert.Contains("sound: StarLostClip", play.Printed());
        Assert.Equal(TownSceneManager.GamePlayState.LOST, TownSceneManager.I.PlayState);
        play.Do("click StateOfMindPanelManager.CloseStateOfMind", "wait 1");
        // Character 0 is shown in the lost ending, and the won ending shows nothing.
        Assert.Equal("[Sushma]", play.Shown("Canvas/Endings/Lost/PlayerLost"));
        Assert.Null(play.Shown("Canvas/Endings/Won/Player"));
    }

    [Fact]
    public void TheThirdSolvedProblemWinsTheGame() {
        var play = Play.WithProblem(1);
        // Two problems already solved, so the single tap that solves character 1's first problem
        // makes three and wins.
        GameSession.I.PositivelySolvedProblems = 2;
        play.Do("tap 21 4", "wait 3");
        Assert.Equal(TownSceneManager.GamePlayState.WON, TownSceneManager.I.PlayState);
        // The four-stage success message is read away before the ending is checked.
        play.Read(4);
        play.Do("click StateOfMindPanelManager.CloseStateOfMind", "wait 1");
        Assert.Equal("[Nathan]", play.Shown("Canvas/Endings/Won/Player"));
    }
}
