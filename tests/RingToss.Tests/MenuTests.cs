/*
 * Checks the main menu as the phone prints it: the four buttons, the connection error shown when
 * no game server answers, and that back returns from each page. The one exception is the browser
 * page, where back closes the app.
 */
using Xunit;

namespace RingToss.Tests
{
    public class MenuTests
    {
        private const string Menu = "RING TOSS\n[Play] playButton\n[Options] optionsButton\n[High Scores] highscoresButton\n[Website] websiteButton\n";

        [Fact]
        public void StartsOfflineWithoutTheServer()
        {
            using var phone = new Phone();
            // Do with no commands only prints the current screen.
            Assert.Equal(Menu, phone.Do());
            // Until lets up to 300 frames pass in steps of five until the error appears.
            string screen = phone.Until("Connection Error");
            Assert.Contains("Connection Error: No connection to database, Online Highscores will be unavaliable for this session\n", screen);
            Assert.EndsWith(Menu, phone.Do("wait 5"));
        }

        [Fact]
        public void MainMenuOpensEachPageAndBackOnItCloses()
        {
            using var phone = new Phone();
            Assert.Contains("Tap to Begin!", phone.Do("tap playButton", "wait 1"));
            Assert.Equal(Menu, phone.Do("back"));
            Assert.DoesNotContain("[Play]", phone.Do("tap optionsButton"));
            Assert.Equal(Menu, phone.Do("back"));
            Assert.Contains("== offline", phone.Do("tap highscoresButton"));
            Assert.Equal(Menu, phone.Do("back"));
            Assert.StartsWith("WebBrowser: http://game-scores.example/\n", phone.Do("tap websiteButton"));
            Assert.Equal("App closed\n", phone.Do("back"));
        }
    }
}
