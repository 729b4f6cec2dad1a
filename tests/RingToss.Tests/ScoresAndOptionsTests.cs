/*
 * Checks the offline high score page against a scores file written into the phone's storage. It
 * also checks that the options page lists the ring colours and marks the chosen one, and that
 * leaving and returning to the high score page prints the same online table again.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace RingToss.Tests
{
    public class ScoresAndOptionsTests
    {
        [Fact]
        public void OfflineHighScoresListTheBestTwentyByPoints()
        {
            using var phone = new Phone();
            // Waiting for the error lets the app start and create OfflineScores.xml, which Stored
            // must find.
            phone.Until("Connection Error");
            // Twenty-two scores are kept: 10 to 210 in steps of 10, plus 450.
            var kept = Enumerable.Range(1, 21).Select(i => i * 10).Append(450);
            File.WriteAllText(phone.Stored("OfflineScores.xml"), new XElement("Scores", kept.Select(points =>
                new XElement("score", new XElement("points", points), new XElement("date", "2026-1-2")))).ToString());
            // The best twenty are 450 followed by 210 down to 30, so 10 and 20 are dropped.
            var best = new[] { 450 }.Concat(Enumerable.Range(3, 19).Reverse().Select(i => i * 10));
            Assert.Equal("RING TOSS\n== offline\n" + string.Concat(best.Select(points => points + " 2026-1-2\n")), phone.Do("tap highscoresButton"));
            Assert.Contains("[Play] playButton", phone.Do("back"));
        }

        [Fact]
        public void OptionsListTheRingColours()
        {
            using var phone = new Phone();
            Assert.Equal("Green True\nRed False\nBlue False\nGold False\n", phone.Do("tap optionsButton"));
        }

        [Fact]
        public void ComingBackToTheHighScoresPageShowsItAsItWas()
        {
            using var server = new GameServer();
            server.Get("sendscore.php?name=ann&points=120&date=2026-1-2&game=ringtoss2012");
            using var phone = new Phone(server);
            phone.Do("wait 30", "tap highscoresButton");
            phone.Until("1 ann");
            // Returning prints the page unchanged, with no duplicate online rows.
            Assert.Equal("RING TOSS\n== online\n1 ann 120 2026-1-2\n== offline\n", phone.Do("leave", "return", "wait 30"));
        }
    }
}
