/*
 * Handles submitting a finished game's score. On arrival the page reads the points from the query
 * string, builds the date, derives a device key, asks the user server whether this device already
 * has a username, and loads the locally saved best score. The send button and the Enter key both
 * run sendScore. There canSend either starts registering a typed username, returning false until
 * the server confirms it, or lets the send go ahead once a user exists. higher then saves a new
 * local best before the upload. The shared flags sent and userExists link the asynchronous
 * callbacks to this send path.
 */
using System;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Info;
using System.IO;

namespace Ring_Toss
{
    public partial class SendScorePage : PhoneApplicationPage
    {
        /// <summary>
        /// Holds the username from the server or the text box; an empty value tells canSend that no
        /// name has been taken yet.
        /// </summary>
        string name = "";
        /// <summary>
        /// Used only to add a changing value to server requests.
        /// </summary>
        Random ran = new Random();
        private int points;
        private string date;
        private IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication();
        private WebClient client;
        private WebClient userGet;
        private WebClient userSet;
        private string DeviceID;
        private bool userExists;
        private bool sent;
        private int bestScore;

        
        public SendScorePage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            
            base.OnNavigatedTo(e);
            // Get the points from the querystring
            string p = NavigationContext.QueryString["points"];
            // The page needs a points query parameter holding an integer; the indexer or Parse
            // throws otherwise.
            points = Int32.Parse(p);
            DateTime today = DateTime.Today;
            // The parts are not zero-padded; month 3 and day 5 give a date ending in "-3-5".
            date = today.Year + "-" + today.Month + "-" + today.Day;

            DeviceID = GetDeviceUniqueID();

            userGet = new WebClient();
            userGet.DownloadStringCompleted += new DownloadStringCompletedEventHandler(userGet_DownloadStringCompleted);
            // The reply arrives in userGet_DownloadStringCompleted; until then userExists stays
            // false, so canSend blocks sending.
            userGet.DownloadStringAsync(new Uri("http://game-users.example/getUser.php?DeviceID=" + DeviceID + "&game=holdthat2012&ran=" + ran.NextDouble())); //also sends ran, a random number sent to ensure the phone doesn't aggressively cache data
            // Runs synchronously, so bestScore is already set before any send press is handled.
            LoadHighScore();
        }

        //verifies details entered
        private bool canSend()
        {
            if (sent) //prevents a double send
            {
                return false;
            }
            // A visible text box with no name means the server found no account for this device,
            // so this press takes the typed name.
            if (nameText.Visibility == System.Windows.Visibility.Visible && name.Equals(""))
            {
                name = nameText.Text;   
                if (!name.Equals(""))//seperated to allow for flow through greater check if name is already in use
                {
                    userSet = new WebClient();
                    userSet.DownloadStringCompleted += new DownloadStringCompletedEventHandler(userSet_DownloadStringCompleted);
                    userSet.DownloadStringAsync(new Uri("http://game-users.example/setUser.php?DeviceID=" + DeviceID + "&Username=" + Uri.EscapeDataString(name) + "&game=holdthat2012&ran=" + ran.NextDouble()));
                    // Returns false even though registration has started; once
                    // userSet_DownloadStringCompleted sets userExists, the user must press send
                    // again, and the non-empty name then skips this block.
                    return false;
                }
                else
                {   
                    // An empty entry shows the message and blocks the send.
                    mustMessage.Visibility = System.Windows.Visibility.Visible;
                    return false;
                }
            }

            // Covers both a lookup still pending and a failed or rejected registration.
            if (!userExists)
            {
                return false;
            }

            return true;
        }

        private bool higher() //checks new score vs saved score
        {
            // The comparison is strict, so a score equal to the saved best counts as not higher.
            if (points > bestScore) //replaces if higher
            {
                // FileMode.Create truncates the file, so it holds only the latest best score on a
                // single line.
                IsolatedStorageFileStream isfs = storage.OpenFile("highscore.txt", FileMode.Create);
                StreamWriter sw = new StreamWriter(isfs);
                sw.WriteLine(points);
                sw.Close();
                return true;
            }
            else return false;
        }

        //sends the score to the server when it beats the saved best score
        private void sendScore(object sender, RoutedEventArgs e)
        {
            // Because && short-circuits, higher (which writes the file) runs only after canSend
            // passes.
            if (canSend() && higher())
            {


                client = new WebClient();
                client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(client_DownloadStringCompleted);
                client.DownloadStringAsync(new Uri("http://game-scores.example/sendscore.php?name=" + Uri.EscapeDataString(name) + "&points=" + points + "&date=" + date + "&game=ringtoss2012"));
                // Set right after the request starts, so canSend rejects any further presses
                // whatever the request's outcome.
                sent = true;
            }
            else if(!higher())
            {
                
                // Reached when canSend or higher fails; it navigates only when the score is not
                // above bestScore, passing result=lower.
                NavigationService.Navigate(new Uri("/HighscoresPivotPage.xaml?result=lower", UriKind.Relative));
            }
        }

        //completion of score send process
        void client_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                // Reading e.Result throws when the request failed, which lands in the catch below;
                // otherwise the server text is passed unchanged as the result parameter.
                string result = e.Result;
                NavigationService.Navigate(new Uri(string.Format("/HighscoresPivotPage.xaml?result={0}", result), UriKind.Relative));
            }
            catch (Exception x)
            {
                x.ToString();
                mustMessage.Text = "Cannot connect to server";//all failures to connect are catched at this point transparently as well as verification
                mustMessage.Visibility = System.Windows.Visibility.Visible;
            }
        }

        //verifying username is in use by monitoring the response code
        void userGet_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                // The response body is taken as this device's username unless it is the error code
                // string.
                name = e.Result;

                // The error code means no account exists, so the page switches to create mode with
                // a text box and a "Create!" button.
                if (!name.Equals("ERRORx0001"))
                {
                    UserName.Text = name;
                    UserName.Visibility = System.Windows.Visibility.Visible;
                    sendButton.Content = "Send!";
                    userExists = true;
                }
                else
                {
                    name = "";
                    UserName.Visibility = System.Windows.Visibility.Collapsed;
                    nameText.Visibility = System.Windows.Visibility.Visible;
                    cannotChangeNote.Visibility = System.Windows.Visibility.Visible;
                    sendButton.Content = "Create!";
                    userExists = false;
                }
                
                     
            }
            catch (Exception x)
            {
                x.ToString();
                mustMessage.Text = "Cannot connect to server";
                mustMessage.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Load the file from isolated storage.
        /// </summary>
       private void LoadHighScore()
        {
            // OpenOrCreate creates the file if it is absent instead of throwing.
            IsolatedStorageFileStream isfs = storage.OpenFile("highscore.txt", FileMode.OpenOrCreate);
            StreamReader sr = new StreamReader(isfs);
            // Expects the first line to hold an integer, in the format written by higher.
            bestScore = Int32.Parse(sr.ReadLine());
            isfs.Close();
            sr.Close();
        }

        //handles enter key event. Allows apps send button for send score
        private void Box_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter takes the same path as the send button.
            if (e.Key.Equals(Key.Enter))
            {
                sendScore(sender, e);
            }
        }

        public static string GetDeviceUniqueID()
        {
            byte[] rawID = null;
            object id = null;

            // The DeviceUniqueId extended property is read as a byte array and returned
            // Base64-encoded as the key sent to the user server.
            if (DeviceExtendedProperties.TryGetValue("DeviceUniqueId", out id))
            {
                rawID = (byte[])id;
            }

            return Convert.ToBase64String(rawID);
        }

        //completion of username setting process
        void userSet_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            try{
                string result = e.Result;

                // The server's "success" registers the name, "exists" means the name is taken, and
                // any other answer is treated as a failure.
                if (result == "success")
                {
                    sendButton.Content = "Send!";
                    UserName.Text = name;
                    UserName.Visibility = System.Windows.Visibility.Visible;
                    nameText.Visibility = System.Windows.Visibility.Collapsed;
                    userExists = true;

                }
                else if (result == "exists")
                {
                    // Clearing name makes the next press enter canSend's registration branch again
                    // with newly typed text.
                    userExistsMessage.Visibility = System.Windows.Visibility.Visible;
                    UserName.Visibility = System.Windows.Visibility.Collapsed;
                    UserName.Text = "";
                    nameText.Text = "";
                    name = "";
                    userExists = false;

                }
                else
                {
                    // Any unrecognised answer leaves userExists false, so sending stays blocked.
                    mustMessage.Text = "Cannot connect to server";
                    mustMessage.Visibility = System.Windows.Visibility.Visible;
                    userExists = false;
                }
            }
            catch (Exception x)
            {
                x.ToString();
                mustMessage.Text = "Cannot connect to server";
                mustMessage.Visibility = System.Windows.Visibility.Visible;
            }
        }
    }
}
