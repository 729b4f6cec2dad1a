/*
 * Drives the ring game through the Phone helper, which returns each screen the app prints as text
 * lines. The tests tap play, begin a round, throw rings with Land, Away and Round, and check three
 * things: the score, how far the targets move, and the game-over note with its Replay? and Back?
 * texts. A finished round must also appear in the offline high score list and as the HighScore on
 * the next game page.
 */
using System.Linq;
using Xunit;

namespace RingToss.Tests
{
    public class GameTests
    {
        /// <summary>
        /// The ring waiting in hand is drawn here, so seeing this sprite again means a thrown ring
        /// has been replaced by the next one.
        /// </summary>
        private const string InHand = "sprite Ring 240,720,100,50\n";

        [Fact]
        public void PlaysARoundOfTenRings()
        {
            using var phone = new Phone();
            Assert.Contains("Tap to Begin!", phone.Do("tap playButton", "touch 240,400", "wait 1"));
            string screen = phone.Begin();
            Assert.Contains(InHand, screen);
            Assert.Contains("text 141,20 Score: 0000\n", screen);
            // Land(10) waits for a target worth 10 or more, throws straight up and itself asserts
            // that the score rose by that target's points.
            screen = phone.Land(10);
            int score = Phone.Score(screen);
            int firstTarget = Phone.Targets(screen).First().X;
            // An Away throw leaves the screen and scores nothing, so the score must stay as it
            // was.
            screen = phone.Do(Phone.Away, "wait 8");
            Assert.Equal(score, Phone.Score(screen));
            // Targets drift left 2 px a frame, as Land also relies on, so the 30 px shift counts
            // fifteen frames across the push and the eight-frame wait.
            Assert.Equal(firstTarget - 30, Phone.Targets(screen).First().X);
            Assert.Contains(InHand, screen);
            // Rings one and two are thrown, so this loop throws rings three to ten away, and the
            // check before each throw shows the game ends only after the tenth.
            for (int ring = 3; ring <= 10; ring++)
            {
                Assert.DoesNotContain("Replay?", screen);
                screen = phone.Do(Phone.Away, "wait 8");
            }
            Assert.Contains("sprite Note 0,376,222,322\ntext 40,520 Your Score:\n", screen);
            // Only the first ring scored, so the game-over note still shows that score.
            Assert.Contains(" " + score + "\ntext 60,600 High Score:\n", screen);
            Assert.Contains("text 50,20 Replay?\ntext 300,20 Back?\n", screen);
            // Without a game server the note offers no Submit? option.
            Assert.DoesNotContain("Submit?", screen);
        }

        [Fact]
        public void ABriskPushDoesNotThrowTheRingPastTheTargets()
        {
            using var phone = new Phone();
            phone.Do("tap playButton");
            phone.Begin();
            // 19 px a sample: followed for less than 100 px, that is five samples, too few to throw.
            Assert.Contains(InHand, phone.Do("touch 290,740 290,721 290,702 290,683 290,664 290,645 290,626", "wait 1"));
        }

        [Fact]
        public void SavesTheScoreAtGameOver()
        {
            using var phone = new Phone();
            phone.Do("tap playButton");
            // Round(1) lands one ring worth at least 10 points and then throws the rest away.
            int score = phone.Round(1);
            // The touch falls on the Back? text at 300,20 and leads back to the main menu.
            Assert.Contains("[Play] playButton", phone.Do("touch 310,30", "wait 1"));
            System.DateTime today = System.DateTime.Today;
            // The offline list writes the date as year-month-day without zero padding.
            Assert.Contains("== offline\n" + score + " " + today.Year + "-" + today.Month + "-" + today.Day + "\n", phone.Do("tap highscoresButton"));
            phone.Do("back", "tap playButton");
            // The game page pads the HighScore to four digits, so 30 shows as 0030.
            Assert.Contains("HighScore: " + score.ToString("0000"), phone.Begin());
        }

        [Fact]
        public void GameOverOffersReplayAndBack()
        {
            using var phone = new Phone();
            phone.Do("tap playButton");
            // Round(0) lands nothing: the score loop is skipped and every ring is thrown away.
            phone.Round(0);
            // The touch falls on the Replay? text at 50,20 and restarts on the game page.
            Assert.Contains("Tap to Begin!", phone.Do("touch 60,30", "wait 1"));
            int score = phone.Round(1);
            Assert.Contains("[Play] playButton", phone.Do("touch 310,30", "wait 1"));
            Assert.Contains("== offline\n" + score + " ", phone.Do("tap highscoresButton"));
        }
    }
}
