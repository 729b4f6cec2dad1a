/*
 * Runs the phone against a GameServer process, which the phone reaches through the http_proxy
 * variable that Phone sets, and seeds that server with direct Get calls. The tests cover sending a
 * score from a device that already has a user, and creating a user name, including the names the
 * app refuses. They also cover a score not better than the stored best, which is kept back, and a
 * server that stops before sending. The last checks that the online table is listed above the
 * offline one.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace RingToss.Tests
{
    public class OnlineTests
    {
        // The phone's DeviceUniqueId as the app sends it.
        private static readonly string ThisDevice = Convert.ToBase64String(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName)));
        /// <summary>
        /// The year-month-day form here is unpadded, as the app writes it.
        /// </summary>
        private static readonly string Today = DateTime.Today.Year + "-" + DateTime.Today.Month + "-" + DateTime.Today.Day;
        /// <summary>
        /// Lands on the Submit? text drawn at 150,76.
        /// </summary>
        private const string Submit = "touch 160,90";

        [Fact]
        public void StartsOnlineAndSendsAScoreFromAKnownDevice()
        {
            using var server = new GameServer();
            server.Get("setUser.php?DeviceID=" + ThisDevice + "&Username=bob&game=holdthat2012");
            using var phone = new Phone(server);
            phone.Do("wait 30", "tap playButton");
            // Round(100) keeps landing rings on targets worth 50 or more until the score reaches
            // 100.
            int score = phone.Round(100);
            Assert.Contains("text 150,76 Submit?\n", phone.Do());
            phone.Do(Submit);
            // A known device gets its name filled in, with no text box to type into.
            Assert.Contains("Name:\nbob\n[Send!] sendButton\n", phone.Until("bob"));
            phone.Do("tap sendButton");
            string screen = phone.Until("1 bob");
            // The online table lists ranked rows before the offline header.
            Assert.Contains("== online\n1 bob " + score + " " + Today + "\n== offline\n", screen);
            Assert.EndsWith("Score Submitted\n", screen);
            // After sending, highscore.txt holds the sent score as its single line.
            Assert.Equal(score + "\n", File.ReadAllText(phone.Stored("highscore.txt")));
            // Transcript gathers all output since start, so this proves no connection error was
            // ever printed.
            Assert.DoesNotContain("Connection Error", phone.Transcript.ToString());
        }

        [Fact]
        public void CreatesAUserFromANewDeviceThenSends()
        {
            using var server = new GameServer();
            // The name is taken by a different device ID, so the phone is offered the Create!
            // form.
            server.Get("setUser.php?DeviceID=another&Username=alice&game=holdthat2012");
            using var phone = new Phone(server);
            phone.Do("wait 30", "tap playButton");
            int score = phone.Round(100);
            phone.Do(Submit);
            Assert.EndsWith("Name:\n<> nameText\n[Create!] sendButton\nThis name cannot be changed later\n", phone.Until("Create!"));
            // An empty name is refused at once, before any request.
            Assert.Contains("You must enter a name", phone.Do("tap sendButton"));
            // Pressing Enter submits just as the button does, and the taken name comes back as in
            // use.
            phone.Do("type nameText alice", "key nameText Enter");
            Assert.Contains("This name is already in use", phone.Until("already in use"));
            phone.Do("type nameText carol", "tap sendButton");
            // Once the name is created, the page switches to the Send! form with the name fixed.
            Assert.Contains("Name:\ncarol\n[Send!] sendButton\n", phone.Until("[Send!]"));
            phone.Do("tap sendButton");
            Assert.Contains("1 carol " + score + " ", phone.Until("1 carol"));
        }

        [Fact]
        public void AScoreNotBetterThanTheBestKeptIsNotSent()
        {
            using var server = new GameServer();
            server.Get("setUser.php?DeviceID=" + ThisDevice + "&Username=bob&game=holdthat2012");
            using var phone = new Phone(server);
            phone.Do("wait 30");
            // Stored needs exactly one file of that name, so the best is written only after
            // startup has run.
            File.WriteAllText(phone.Stored("highscore.txt"), "1000");
            phone.Do("tap playButton");
            phone.Round(100);
            phone.Do(Submit);
            phone.Until("bob");
            Assert.EndsWith("New score not better than current\n", phone.Do("tap sendButton"));
            // The server's table is still empty, which proves nothing was sent.
            Assert.Equal("<scores />", server.Get("gethighscores.php"));
        }

        [Fact]
        public void TheSendScorePageSaysWhenTheServerHasGoneAway()
        {
            using var server = new GameServer();
            using var phone = new Phone(server);
            phone.Do("wait 30", "tap playButton");
            phone.Round(100);
            // The server is stopped after the round but before Submit is touched.
            server.Dispose();
            phone.Do(Submit);
            Assert.Contains("Cannot connect to server", phone.Until("Cannot connect"));
            // Back on the game page a new round begins, and its Back? still answers.
            phone.Do("back");
            phone.Round(0);
            Assert.Contains("[Play] playButton", phone.Do("touch 310,30", "wait 1"));
        }

        [Fact]
        public void HighScoresShowTheServersTableFirst()
        {
            using var server = new GameServer();
            // Scores are posted out of point order, and the phone must list them by points,
            // highest first, ranked one to three.
            server.Get("sendscore.php?name=ann&points=120&date=2026-1-2&game=ringtoss2012");
            server.Get("sendscore.php?name=ben&points=300&date=2026-1-3&game=ringtoss2012");
            server.Get("sendscore.php?name=cat&points=200&date=2026-1-4&game=ringtoss2012");
            using var phone = new Phone(server);
            phone.Do("wait 30", "tap highscoresButton");
            Assert.EndsWith("RING TOSS\n== online\n1 ben 300 2026-1-3\n2 cat 200 2026-1-4\n3 ann 120 2026-1-2\n== offline\n", phone.Until("3 ann"));
        }
    }
}
