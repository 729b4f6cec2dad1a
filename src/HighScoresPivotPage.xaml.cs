/*
 * Shows a two-tab high-score page: a local list read from an XML file in isolated storage and,
 * when the app is marked online, a list downloaded from a web server. OnNavigatedTo arranges the
 * pivot tabs, starts the asynchronous download, shows the submission result passed in the query
 * string, and then loads the local scores. The download finishes later in
 * client_DownloadStringCompleted, which fills the online list. Both lists hold Score objects that
 * the XAML lists bind to through ItemsSource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;
using System.IO;
using System.Xml.Linq;

namespace Ring_Toss
{
    //class to control the high scores page
    public partial class HighScoresPivotPage : PhoneApplicationPage
    {
        private WebClient client;
        List<Score> onlinehighscores = new List<Score>();
        List<Score> offlinehighscores = new List<Score>();
        /// <summary>
        /// Next place number given to a downloaded score; it starts at 1 so the first entry reads
        /// as first place.
        /// </summary>
        int count = 1;
        Random ran = new Random(); //used to prevent pages caching

        public HighScoresPivotPage()
        {
            InitializeComponent();
            // The Online tab is taken out at construction, so only Offline shows unless
            // OnNavigatedTo puts Online back.
            pivotItems.Items.Remove(Online);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {

            if (((App)Application.Current).online)
            {
                if (!((App)Application.Current).tombstoned)//if online and tombstoned this information already exists
                {
                    pivotItems.Items.Add(Online);
                    // Offline is removed and added again so that it ends up after Online, making
                    // Online the first tab.
                    pivotItems.Items.Remove(Offline);
                    pivotItems.Items.Add(Offline);
                }
                ((App)Application.Current).tombstoned = false;//reset variable for tombstoning as we are on this page already.

                client = new WebClient();
                client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(client_DownloadStringCompleted);
                // The random query value makes each request URL different, so a cached response is
                // not reused.
                client.DownloadStringAsync(new Uri("http://game-scores.example/gethighscores.php?ran=" + ran.Next()));
            }

            string result = string.Empty;

            // The result parameter is only present when this page is reached after a score
            // submission; any value other than success or lower counts as a failure.
            if (NavigationContext.QueryString.TryGetValue("result", out result))
            {
                if (result.Equals("success"))
                {
                    resultText.Text = "Score Submitted";
                    resultText.Foreground = new SolidColorBrush(Colors.Green);
                    resultText.Visibility = System.Windows.Visibility.Visible;
                }
                else if (result.Equals("lower"))
                {
                    resultText.Text = "New score not better than current";
                    resultText.Foreground = new SolidColorBrush(Colors.Yellow);
                    resultText.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    resultText.Text = "Score not Submitted";
                    resultText.Foreground = new SolidColorBrush(Colors.Red);
                    resultText.Visibility = System.Windows.Visibility.Visible;
                }
            }

            // Offline scores load on every navigation, even while the online download is still in
            // flight.
            loadOfflineScores();   
        }

        //load score information and organize it into an orderd Arraylist for presentation
        private void loadOfflineScores()
        {
            XDocument doc;
            using (IsolatedStorageFile appStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {

                using (IsolatedStorageFileStream isfs = new IsolatedStorageFileStream("OfflineScores.xml", FileMode.OpenOrCreate, appStorage))
                {
                    doc = XDocument.Load(isfs);
                }
            }

            // The file must have a Scores root; only its score children count, and each needs both
            // points and date children to be used.
            var query = from element in doc.Element("Scores").Elements() where element.Name.LocalName == "score" select element;

            foreach (var element in query)
            {
                XElement points, date;
                points = element.Elements().Where(child => child.Name.LocalName == "points").FirstOrDefault();
                date = element.Elements().Where(child => child.Name.LocalName == "date").FirstOrDefault();

                if (points != null && date != null)
                {
                    // This local count shadows the field of the same name and marks the insert
                    // position in the list, which is kept in descending order of points.
                    int count = 0;

                    foreach (Score s in offlinehighscores)
                    {
                        // Points are compared as integers; the first entry with points less than
                        // or equal to the new one is where it goes. With [50, 30] and 40, 50 is
                        // passed, count becomes 1, and 40 lands between them; an equal score goes
                        // ahead of the existing one.
                        if (int.Parse(points.Value) >= int.Parse(s.Points))
                        { 
                            break;
                        }
                        count++;
                    }

                    // Only the top 20 are kept: a score ranked below all 20 is skipped, and an
                    // insert that makes 21 entries drops the last one.
                    if(count < 20)
                    {
                        offlinehighscores.Insert(count, new Score(0, "", points.Value, date.Value));
                        if (offlinehighscores.Count > 20) { offlinehighscores.RemoveAt(20); }
                    }
                }

            }

            OfflineHighscores.ItemsSource = offlinehighscores;

        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling the default back action and going to the main page means back never
            // returns to the submission screen.
            e.Cancel = true;
            base.NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        }

        //recieves data from server and presents it in a sorted arraylist
        void client_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            XDocument doc;
            try
            {
                // If the download failed, reading e.Result throws too, so both failures end here
                // and the online list stays unchanged.
                doc = XDocument.Parse(e.Result);
            }
            catch(Exception x)
            {
                x.ToString();
                return;
            }

            var query = from element in doc.Element("scores").Elements() where element.Name.LocalName == "score" select element;

            foreach(var element in query)
            {
                XElement name, points,date;
                name = element.Elements().Where(child => child.Name.LocalName == "name").FirstOrDefault();
                points = element.Elements().Where(child => child.Name.LocalName == "points").FirstOrDefault();
                date = element.Elements().Where(child => child.Name.LocalName == "date").FirstOrDefault();
                if (name != null && points != null && date != null)
                {
                    // Online scores keep the server's order and get consecutive place numbers from
                    // the count field.
                    onlinehighscores.Add(new Score(count, name.Value, points.Value,date.Value));
                    count++;
                }
            }
            OnlineHighscores.ItemsSource = onlinehighscores;
        }

    }


    //model class for score arraylist
    public class Score
    {
        /// <summary>
        /// Points and date stay as strings; offline entries are created with place 0 and an empty
        /// name.
        /// </summary>
        public Score(int place, string name, string points, string date)
        {
            this.Place = place;
            this.Name = name;
            this.Points = points;
            this.Date = date;
        }

        public int Place
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string Points
        {
            get;
            set;
        }

        public string Date
        {
            get;
            set;
        }
    }
}
