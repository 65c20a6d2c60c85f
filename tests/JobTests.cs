using System.Linq;
using Xunit;

/// <summary>
/// One test a job of the game, played through the example with the inputs a player gives.
/// </summary>
public class JobTests {

    [Fact]
    public void IntroShowsTheSetupThenEntersTheTown() {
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
}
