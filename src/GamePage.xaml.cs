/*
 * Runs one round of ring toss on a page drawn with XNA: a timer calls OnUpdate and then OnDraw
 * about 30 times a second, and both work from the game state held in the fields. Before play
 * starts, OnUpdate waits for a tap. During play it hands the next ring from Rings to the player,
 * and checkTouches turns a drag into a throw. updateRings then moves the flying ring, while
 * updateTargets and updateThrownRings scroll targets and landed rings to the left. A ring that
 * hits a free target moves to thrownRings and adds to the score. After the tenth throw, GameOver
 * stores the scores and offers Replay, Back or an online Submit.
 */
using System;
using System.IO.IsolatedStorage;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Linq;

namespace Ring_Toss
{
    public partial class GamePage : PhoneApplicationPage
    {
        ContentManager contentManager;

        // Timer for update and draw calls
        GameTimer timer;
        // Spritebatch used for drawing
        SpriteBatch spriteBatch;

        // Sprites
        Texture2D Target, BackgroundImage, Ring, RingFront;
        // Fonts
        SpriteFont arial20, BigFont;

        /// <summary>
        /// Holds offlineHighscore.txt, which LoadHighScore reads and GameOver rewrites.
        /// </summary>
        IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication();

        //misc
        int ringsLeft = 10;
        /// <summary>
        /// Sum of the values of the targets hit this round; at 100 or more, and when online, Submit
        /// is offered at game over.
        /// </summary>
        int score = 0;
        int highScore = 0;
        /// <summary>
        /// Y position given to every target, both the starting four and those spawned later.
        /// </summary>
        protected int TARGETHEIGHT = 285;
        /// <summary>
        /// Updates to wait on the start screen before a tap can begin play; Begin resets it to 20.
        /// </summary>
        int delay = 20;
        /// <summary>
        /// Number of drag samples recorded for the current throw, capped at 15 by checkTouches; it
        /// divides the drag distance to give the per-update step.
        /// </summary>
        int touchThrowLength = 0;
        /// <summary>
        /// Id of the touch that started on the ring in hand; only that touch's later samples extend
        /// the throw.
        /// </summary>
        int touchID;
        bool ringToHand = false;
        bool playing = false;
        /// <summary>
        /// Set when the ring in hand has landed or left the screen; it starts true so the first
        /// playing update hands out a ring.
        /// </summary>
        bool tossed = true;
        bool gameOver = false;
        /// <summary>
        /// While true, updateRings moves inHand by gradient on each update.
        /// </summary>
        bool ringFlying = false;
        /// <summary>
        /// Limits GameOver's saving to once per round; Begin clears it.
        /// </summary>
        bool scoreSaved = false;
        /// <summary>
        /// Stops Back or Submit from navigating again while a touch is held across several updates.
        /// </summary>
        bool exiting = false;
        bool online;
        bool savedOffline = false;
        /// <summary>
        /// Holds a spawned target until the loop over Targets ends, because adding to a list inside
        /// its foreach would throw.
        /// </summary>
        Target newTarget = null;
        List<Target> Targets = new List<Target>();
        List<Ring> Rings = new List<Ring>();
        /// <summary>
        /// Rings that landed on a target; they follow their target off to the left.
        /// </summary>
        List<Ring> thrownRings = new List<Ring>();
        /// <summary>
        /// The ring the player can drag or has thrown; it stays in Rings until it lands or is lost.
        /// </summary>
        Ring inHand = null;
        System.Random ran = new System.Random();

        Rectangle sendButtonRect = new Rectangle(165, 50, 150, 75);

        GameOverBox GOBox;

        /// <summary>
        /// from is where the touch first hit the ring and to is the latest sample of that drag;
        /// gradient is the per-update step the flying ring moves back along, equal to (from - to) /
        /// touchThrowLength.
        /// </summary>
        Vector2 from;
        Vector2 to;
        Vector2 gradient;

        // Constructor
        public GamePage()
        {
            InitializeComponent();

            // Get the content manager from the application
            contentManager = (Application.Current as App).Content;

            // Create a timer for this page
            timer = new GameTimer();
            // 333333 ticks of 100 ns is about 33.3 ms, which gives about 30 updates per second.
            timer.UpdateInterval = TimeSpan.FromTicks(333333);
            timer.Update += OnUpdate;
            timer.Draw += OnDraw;
        }

        /// <summary>
        /// Runs on every arrival at the page, including a return from the score submission page,
        /// and each time starts a fresh round through Begin; sharing mode lets XNA draw into this
        /// Silverlight page.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            //allow resources to be shared between pages
            SharedGraphicsDeviceManager.Current.GraphicsDevice.SetSharingMode(true);
            online = (Application.Current as App).online;

            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(SharedGraphicsDeviceManager.Current.GraphicsDevice);

            // Load the textures using the shared manager, they will be preloaded
            // from the app class
            Target = contentManager.Load<Texture2D>(@".\Sprites\Target");
            BackgroundImage = contentManager.Load<Texture2D>(@".\Sprites\Background");
            Ring = contentManager.Load<Texture2D>(@".\Sprites\Ring");
            RingFront = contentManager.Load<Texture2D>(@".\Sprites\RingFront");
            arial20 = contentManager.Load<SpriteFont>(@".\Sprites\arial20");
            BigFont = contentManager.Load<SpriteFont>(@".\Sprites\BigFont");

            Begin();

            // Start the timer
            timer.Start();

            base.OnNavigatedTo(e);
        }

        /// <summary>
        /// Resets every per-round field, including playing = false and delay = 20, so a replay goes
        /// back to the tap-to-begin screen. The four targets start 120 px apart, at X 60 to 420,
        /// each with a third argument of ran.Next(10) * 10, a multiple of ten from 0 to 90. The ten
        /// rings stack upward from Y 780 in 15 px steps, so the last one, which is handed out
        /// first, sits at Y 645.
        /// </summary>
        private void Begin()
        {
            ringsLeft = 10;
            gameOver = false;
            tossed = true;
            ringFlying = false;
            scoreSaved = false;
            savedOffline = false;
            exiting = false;
            score = 0;
            ringToHand = false;
            playing = false;
            delay = 20;
            Targets = new List<Target>();
            Rings = new List<Ring>();
            thrownRings = new List<Ring>();
            Targets.Add(new Target(60, TARGETHEIGHT, ran.Next(10) * 10, Color.White, Target));
            Targets.Add(new Target(180, TARGETHEIGHT, ran.Next(10) * 10, Color.White, Target));
            Targets.Add(new Target(300, TARGETHEIGHT, ran.Next(10) * 10, Color.White, Target));
            Targets.Add(new Target(420, TARGETHEIGHT, ran.Next(10) * 10, Color.White, Target));
            GOBox = new GameOverBox(contentManager);
            // Reloads the stored best so the header shows it from the first frame.
            LoadHighScore();
            for (int i = 0; i < ringsLeft; i++)
            {
                Rings.Add(new Ring(90, 780 - i * 15, 0, 50, Color.Green, Ring));
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            //no longer need this active for other pages
            timer.Stop();
            // The timer is stopped first so no XNA update or draw runs after rendering goes back
            // to Silverlight for the next page.
            SharedGraphicsDeviceManager.Current.GraphicsDevice.SetSharingMode(false);

            base.OnNavigatedFrom(e);
        }

        /// <summary>
        /// Allows the page to run logic such as updating the rings
        /// This is not called when the page does not have focus
        /// </summary>
        void OnUpdate(object sender, GameTimerEventArgs e)
        {
            if (playing)
            {
                if (!gameOver)
                {
                    // ringsLeft falls from 10 to 9 on the first hand-out and reaches 0 on the
                    // tenth; once that last ring lands or is lost, tossed is set and the round
                    // ends.
                    if (ringsLeft == 0 && tossed)
                    {
                        gameOver = true;
                        return;
                    }
                    if (tossed)
                    {
                        // A ring is counted off when it is handed out, not when it is thrown.
                        ringToHand = true;
                        ringsLeft--;
                        tossed = false;
                    }
                    if (ringToHand)
                    {
                        // Landed and lost rings have already been removed from Rings, so Last() is
                        // the next unused ring in the stack; it is moved to the throwing spot at
                        // (290, 770).
                        inHand = Rings.Last();
                        inHand.X = 290;
                        inHand.Y = 770;
                        ringToHand = false;
                    }
                    // The order matters: touches may start a flight, updateRings moves the ring,
                    // and updateTargets then tests it against targets that have just moved.
                    checkTouches();
                    updateRings();
                    updateTargets(false);
                    updateThrownRings();
                }
                else
                {
                    GameOver();
                }
            }
            else
            {
                // delay is checked before it is decremented, so starting from 20 a tap counts only
                // from the 22nd update on, about 0.7 s at 30 updates per second.
                if (TouchPanel.GetState().Count > 0 && delay < 0)
                {
                    playing = true;
                }
                delay--;
            }
        }

        /// <summary>
        /// Allows the page to draw itself.
        /// </summary>
        void OnDraw(object sender, GameTimerEventArgs e)
        {
            spriteBatch.Begin();
            SharedGraphicsDeviceManager.Current.GraphicsDevice.Clear(Color.Black);
            // The 480×800 background fills the portrait screen.
            spriteBatch.Draw(BackgroundImage, new Rectangle(0, 0, 480, 800), Color.White);

            if (playing)
            {
                // The layer order makes a landed ring look as if it circles its target: the ring
                // is drawn before the targets, and RingFront is drawn after them in green on the
                // same rectangle.
                foreach (Ring r in thrownRings)
                {
                    r.Draw(spriteBatch);
                }
                foreach (Target t in Targets)
                {
                    t.Draw(spriteBatch, arial20);
                }
                foreach (Ring r in thrownRings)
                {
                    spriteBatch.Draw(RingFront, r.Rect(), Color.Green);
                }
                // Unthrown rings, including the one in hand, are drawn last so they sit above
                // everything else.
                foreach (Ring r in Rings)
                {
                    r.Draw(spriteBatch);
                }
                if (!gameOver)
                {
                    string scoreString = score.ToString();
                    // Pads the number to four digits with leading zeros; for example, 70 becomes
                    // "0070".
                    while (scoreString.Length != 4)
                    {
                        scoreString = "0" + scoreString;
                    }
                    scoreString = "Score: " + scoreString;
                    string highscoreString = highScore.ToString();
                    while (highscoreString.Length != 4)
                    {
                        highscoreString = "0" + highscoreString;
                    }
                    highscoreString = "HighScore: " + highscoreString;

                    Vector2 scoreSize = BigFont.MeasureString(scoreString);
                    // 240 is half the screen width, so subtracting half the text width centres the
                    // text.
                    int width = 240 - (int)scoreSize.X / 2;
                    spriteBatch.DrawString(BigFont, scoreString, new Vector2(width, 20), Color.White);
                    scoreSize = BigFont.MeasureString(highscoreString);
                    width = 240 - (int)scoreSize.X / 2;
                    // The high score line sits one text height plus 20 px below the score line.
                    spriteBatch.DrawString(BigFont, highscoreString, new Vector2(width, 20 + scoreSize.Y + 20), Color.White);
                }
                else
                {
                    // These label positions match the touch rectangles GameOver builds, so a tap
                    // on a label lands inside its rectangle.
                    GOBox.draw(spriteBatch, score, highScore);
                    Vector2 size = BigFont.MeasureString("Replay?");

                    spriteBatch.DrawString(BigFont, "Replay?", new Vector2(50, 20), Color.White);
                    spriteBatch.DrawString(BigFont, "Back?", new Vector2(300, 20), Color.White);
                    // Uses the same condition GameOver checks before it honours a tap on Submit.
                    if (online && score >= 100)
                    {
                        spriteBatch.DrawString(BigFont, "Submit?", new Vector2(150, 20 + size.Y + 20), Color.White);
                    }
                }
            }
            else 
            {
                string tapToBegin = "Tap to Begin!";
                Vector2 size = BigFont.MeasureString(tapToBegin);
                int width = 240 - (int)size.X / 2;
                spriteBatch.DrawString(BigFont, tapToBegin, new Vector2(width, 50), Color.White);
            }

            // Flush the sprite batch
            spriteBatch.End();
        }

        /// <summary>
        /// Called on every update once the round is over. The first call saves: the high-score file
        /// is rewritten only when this round beat the stored best, and addNewOfflineScore appends
        /// the round to the offline list. Every call then drops the ring in hand and keeps targets
        /// scrolling without spawning new ones. It also reads taps on the three labels and moves
        /// landed rings along.
        /// </summary>
        private void GameOver()
        {
            // save score
            if (!scoreSaved)
            {
                int oldHighScore = highScore;
                if (score > highScore)
                {
                    highScore = score;
                }

                if (highScore > oldHighScore)
                {
                    // FileMode.Create truncates the file, so it holds only the new best on its
                    // first line, which is the format LoadHighScore reads.
                    IsolatedStorageFileStream highscoreFile = storage.OpenFile("offlineHighscore.txt", FileMode.Create);
                    StreamWriter sw = new StreamWriter(highscoreFile);
                    sw.WriteLine(highScore);
                    sw.Close();
                }

                // add new offline score to xml file
                if (!savedOffline)
                {
                    addNewOfflineScore();
                    savedOffline = true;
                }
                
                scoreSaved = true;
            }
            // With inHand null, updateTargets skips hit testing; checkTouches is not called after
            // game over.
            inHand = null;
            updateTargets(true);
            TouchCollection tc = TouchPanel.GetState();
            if (tc.Count > 0)
            {
                foreach (TouchLocation touch in tc)
                {
                    Vector2 size = BigFont.MeasureString("Replay?");
                    // The rectangles are rebuilt from the same measured text and positions OnDraw
                    // uses; XNA's Contains includes the top and left edges but not the bottom and
                    // right.
                    Rectangle replayRect = new Rectangle(50, 20, (int)size.X, (int)size.Y);
                    size = BigFont.MeasureString("Back?");
                    Rectangle exitRect = new Rectangle(300, 20, (int)size.X, (int)size.Y);
                    size = BigFont.MeasureString("Submit?");
                    Rectangle sendRect = new Rectangle(150, 20 + (int)size.Y + 20, (int)size.X, (int)size.Y);
                    if (replayRect.Contains((int)touch.Position.X, (int)touch.Position.Y))
                    {
                        // Begin sets playing to false, so a replay goes back through the
                        // tap-to-begin wait.
                        Begin();
                    }
                    else if (exitRect.Contains((int)touch.Position.X, (int)touch.Position.Y) && !exiting)
                    {
                        // Set before navigating so a touch still held on the next update cannot
                        // call GoBack again.
                        exiting = true;
                        NavigationService.GoBack();
                    }
                    else if (sendRect.Contains((int)touch.Position.X, (int)touch.Position.Y) && !exiting && score >= 100 && online)
                    {
                        // Taps on Submit count only under the same conditions OnDraw uses to show
                        // the label.
                        sendScore();
                    }
                }
            }
            updateThrownRings();
        }

        /// <summary>
        /// A missing file is created holding the current highScore, which is 0 on a first run.
        /// Otherwise the first line is parsed with int.Parse, so it must hold an integer.
        /// </summary>
        private void LoadHighScore()
        {
            if (!storage.FileExists("offlineHighscore.txt"))
            {
                IsolatedStorageFileStream highscoreFile = storage.OpenFile("offlineHighscore.txt", FileMode.Create);
                StreamWriter sw = new StreamWriter(highscoreFile);
                sw.WriteLine(highScore);
                sw.Close();
            }
            else
            {
                IsolatedStorageFileStream highscoreFile = storage.OpenFile("offlineHighscore.txt", FileMode.Open);
                StreamReader sr = new StreamReader(highscoreFile);
                highScore = int.Parse(sr.ReadLine());
                sr.Close();
            }
        }

        /// <summary>
        /// Passes the score in the query string; a score of 150 gives
        /// /SendScorePage.xaml?points=150. Setting exiting keeps GameOver from navigating again
        /// while the page changes.
        /// </summary>
        private void sendScore()
        {
            exiting = true;
            SharedGraphicsDeviceManager.Current.GraphicsDevice.Clear(Color.Black);
            NavigationService.Navigate(new Uri(string.Format("/SendScorePage.xaml?points={0}", 
                    score), UriKind.Relative));
        }

        //moves targets left and creates new targets and removes targets that are offscreen
        private void updateTargets(bool noMore)
        {
            // Once the newest target is past X -100, scrolling stops. During play spawning keeps
            // the newest target on screen, so this happens only after game over.
            if (Targets.Last().X < -100)
            {
                return;
            }
            //check for hit
            List<Target> removal = new List<Target>();

            foreach (Target t in Targets)
            {
                // Targets past X -200 are collected and removed after the loop, because changing
                // Targets inside the foreach would throw.
                if (t.X < -200)
                {
                    removal.Add(t);
                }
                
                // Targets move 2 px per update, and their starting X values are even, so each one
                // lands exactly on 40.
                t.X -= 1;
                t.X -= 1;
                // The target that starts at 60 reaches 40 after 10 updates, when the one from 420
                // is at 400, so a new target at 520 keeps the 120 px spacing.
                if (t.X == 40 && !noMore)
                {
                    newTarget = new Target(520, TARGETHEIGHT, ran.Next(10) * 10, Color.Black, Target);
                }
                if (inHand != null)
                {
                    // Each target holds at most one ring. A hit links ring and target both ways,
                    // adds the target's Points and ends the throw through tossed.
                    if (t.hit(inHand.X, inHand.Y) && t.Ring == null)
                    {
                        score += t.Points;
                        inHand.On = t;
                        t.Ring = inHand;
                        ringFlying = false;
                        thrownRings.Add(inHand);
                        // Removing the ring from Rings is what lets OnUpdate's Rings.Last() pick
                        // the next ring.
                        Rings.Remove(inHand);
                        tossed = true;
                    }
                }
            }
            if (newTarget != null)
            {
                Targets.Add(newTarget);
                newTarget = null;
            }
            foreach (Target t in removal)
            {
                Targets.Remove(t);
            }
            removal.Clear();
        }

        /// <summary>
        /// Slides each landed ring 1 px per axis per update toward its target's X and Y 260, marks
        /// it Centered when it arrives, and then drops it 1 px per update to Y 275. Every ring also
        /// moves 2 px left, as targets do. updateTargets has already moved the target 2 px, so the
        /// X gap closes by 1 px per update. Rings past X -200 are removed after the loop.
        /// </summary>
        private void updateThrownRings()
        {
            // Stops in step with updateTargets, so landed rings stay on their targets.
            if (Targets.Last().X < -100)
            {
                return;
            }
            List<Ring> ringRemoval = new List<Ring>();
            foreach (Ring r in thrownRings)
            {
                if (r.X < -200)
                {
                    ringRemoval.Add(r);
                }
                if (!r.Centered)
                {
                    if (r.X > r.On.X)
                    {
                        r.X -= 1;
                    }
                    else if (r.X < r.On.X)
                    {
                        r.X += 1;
                    }
                    if (r.Y > 260)
                    {
                        r.Y -= 1;
                    }
                    else if (r.Y < 260)
                    {
                        r.Y += 1;
                    }
                    if (r.X == r.On.X && r.Y == 260)
                    {
                        r.Centered = true;
                    }
                }
                else
                {
                    if (r.Y != 275)
                    {
                        r.Y += 1;
                    }
                }
                r.X -= 1;
                r.X -= 1;
            }
            foreach (Ring r in ringRemoval)
            {
                thrownRings.Remove(r);
            }
            ringRemoval.Clear();
        }

        /// <summary>
        /// Moves the flying ring back along the drag by gradient, truncated to whole pixels, and
        /// scales it by height using Radius = (Y + 800) / 1000 * 50, which gives 78 at Y 770 and 54
        /// at Y 285. A ring that leaves either side or passes above Y 20 is discarded and counts as
        /// thrown.
        /// </summary>
        private void updateRings()
        {
            if (ringFlying)
            {
                // A gradient of (2.86, 10), for example, moves the ring 2 px left and 10 px up
                // each update.
                inHand.X -= (int)gradient.X;
                inHand.Y -= (int)gradient.Y;
                inHand.Radius = (int)(((double)(inHand.Y) + 800) / 1000 * 50);
                if (inHand.X < -50 || inHand.X > 530 || inHand.Y < 20)
                {
                    ringFlying = false;
                    Rings.Remove(inHand);
                    tossed = true;
                }
            }
        }

        /// <summary>
        /// A touch that starts on the ring in hand records its id and starting point. Later samples
        /// of that touch extend the throw, up to 15 samples, while they stay less than 100 px above
        /// the start. Once more than 5 samples are recorded and the drag has risen more than 50 px,
        /// the average motion per sample becomes gradient and the ring flies. For example, from
        /// (290, 770) to (270, 700) over 7 samples gives about (2.86, 10). Lifting all fingers
        /// resets the sample count.
        /// </summary>
        private void checkTouches()
        {
            TouchCollection tc = TouchPanel.GetState();
            if (tc.Count > 0)
            {
                foreach (TouchLocation touch in tc)
                {
                    // The throw follows less than 100 px of the drag, so over more than 5 samples
                    // the ring moves under 17 px a frame, less than a target's hit area is high.
                    if (touch.Id == touchID && touchThrowLength < 15 && from.Y - touch.Position.Y < 100)
                    {
                        touchThrowLength++;
                        to = touch.Position;
                    }
                    //check if touch is on ring
                    else if (inHand.touchOn((int)touch.Position.X, (int)touch.Position.Y))
                    {
                        touchID = touch.Id;
                        touchThrowLength = 0;
                        from = touch.Position;
                    }
                }
                if (touchThrowLength > 5 && from.Y - to.Y > 50)
                {
                    gradient = new Vector2((from.X - to.X)/touchThrowLength, (from.Y - to.Y)/touchThrowLength);
                    ringFlying = true;
                }
            }
            else
            {
                touchThrowLength = 0;
            }
        }

        /// <summary>
        /// Appends a score element, holding the points and the day, under the Scores root of
        /// OfflineScores.xml, which MainPage copies into storage when it is missing. A zero score
        /// is not recorded. The new element goes after the last existing score, or straight into
        /// the root when there is none, and the whole document is then rewritten.
        /// </summary>
        private void addNewOfflineScore()
        {
            if (score == 0)
            {
                return;
            }
            DateTime dt = DateTime.Today;
            // Month and day are not zero-padded.
            string date = dt.Year + "-" + dt.Month + "-" + dt.Day;
            XDocument xdoc;
            using (IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (IsolatedStorageFileStream rawStream = new IsolatedStorageFileStream("OfflineScores.xml", FileMode.Open,
                                                                                            isolatedStorage))
                {
                    xdoc = XDocument.Load(rawStream);
                }
                XElement root = xdoc.Element("Scores");
                // Inside this query, score is the range variable, an XElement; outside it, score
                // is the field holding the points.
                var scores = from score in root.Descendants("score")
                             select score;
                if (scores.Count() == 0)
                {
                    root.Add(
                        new XElement("score",
                            new XElement("points", score),
                            new XElement("date", date)));
                }
                else
                {
                        scores.Last().AddAfterSelf(
                        new XElement("score",
                            new XElement("points", score),
                            new XElement("date", date)));
                }
                // FileMode.Create truncates the old file before the full document is saved.
                using (IsolatedStorageFileStream rawStreamWrite = new IsolatedStorageFileStream("OfflineScores.xml", FileMode.Create,
                                                            isolatedStorage))
                {
                    // Save the xml into the isolated storage file.
                    xdoc.Save(rawStreamWrite);
                    rawStreamWrite.Close();
                }
            }
        }
    }
}
