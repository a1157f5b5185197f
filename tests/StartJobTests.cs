/*
 * Checks that a guest log-in is kept between two runs of the program on one data directory. The
 * first run logs in as a guest and the second must open straight on the menu.
 */
using Xunit;

// Start, guest log-in and resume, from the start command.
public class StartJobTests
{
    [Fact]
    public void NewUserLandsOnLoginAndGuestLoginResumesOnTheBookshelf()
    {
        string dir = AppRun.NewDir();
        using (AppRun app = new AppRun(dir))
        {
            Assert.True(app.WaitFor("Canvas/MainLayerUI/Panel/GuestLoginButton: shown"), string.Join("\n", app.Lines));
            app.Send("click Canvas/MainLayerUI/Panel/GuestLoginButton");
            Assert.True(app.WaitFor("Canvas/MenuUI/title/username"), string.Join("\n", app.Lines));
            Assert.True(app.Quit());
        }
        // Reusing dir lets this second run find the guest user that the first run saved.
        using (AppRun again = new AppRun(dir))
        {
            Assert.True(again.WaitFor("Canvas/MenuUI/title/username"), string.Join("\n", again.Lines));
            Assert.DoesNotContain(again.Lines, l => l.Contains("GuestLoginButton: shown"));
        }
    }
}
