/*
 * Acts as the menu. On first construction in a run it checks whether the online score server
 * answers and records the result in App.online. It also copies the bundled score and colour files
 * into isolated storage when they are missing there. Its buttons open the game, options and
 * high-score pages or the website in the browser, and the back key clears the navigation history.
 */
using System;
using System.IO.IsolatedStorage;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Net;
using System.Text;
using Microsoft.Phone.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Phone.Tasks;
using System.Xml.Linq;

namespace Ring_Toss
{
    public partial class MainPage : PhoneApplicationPage
    {
        IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication();
        WebClient client;
        // Constructor
        public MainPage()
        {
            InitializeComponent();

            //check to see if we can connect to online database
            if (!(Application.Current as App).onlineChecked)
            {
                (Application.Current as App).online = true;
                // App.online was set to true just before this download, without waiting for an
                // answer. client_DownloadStringCompleted sets it back to false on failure, so a
                // game started before the reply counts as online.
                client = new WebClient();
                client.DownloadStringCompleted += client_DownloadStringCompleted;
                client.DownloadStringAsync(new Uri("http://game-scores.example/gethighscores.php"));
            }
            
            loadScoreFiles();
        }

        /// <summary>
        /// Each file is copied from the app package only when storage lacks it, so later changes to
        /// the stored copies are kept. highscore.txt is copied as raw UTF-8 text, while the two XML
        /// files are parsed and saved again.
        /// </summary>
        private void loadScoreFiles()
        {
            if (!storage.FileExists("highscore.txt"))
            {
                //load from project
                StreamReader sr = new StreamReader(Microsoft.Xna.Framework.TitleContainer.OpenStream("highscore.txt"));
                IsolatedStorageFileStream scoreFile = storage.CreateFile("highscore.txt");
                string scoreString = sr.ReadToEnd();
                Byte[] scoreByte = Encoding.UTF8.GetBytes(scoreString);
                scoreFile.Write(scoreByte, 0, scoreByte.Length);
                sr.Close();
                scoreFile.Close();
            }
            foreach (string xmlFile in new[] { "OfflineScores.xml", "RingColours.xml" })
            {
                if (!storage.FileExists(xmlFile))
                {
                    //load from project
                    XDocument xDocument = XDocument.Load(xmlFile);
                    IsolatedStorageFileStream scoreFile = storage.CreateFile(xmlFile);
                    xDocument.Save(scoreFile);
                    scoreFile.Close();
                }
            }
        }

        /// <summary>
        /// Clears App's tombstoned flag on every arrival at this page.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            (Application.Current as App).tombstoned = false;
            base.OnNavigatedTo(e);
        }

        /// <summary>
        /// Removing every back-stack entry, while leaving e.Cancel unset, lets the back key close
        /// the app from here instead of returning to earlier pages.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            while (NavigationService.BackStack.Count() > 0)
            {
                NavigationService.RemoveBackEntry();
            }
        }

        private void playButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/GamePage.xaml", UriKind.Relative));
        }

        private void optionsButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/OptionsPage.xaml", UriKind.Relative));
        }

        private void highscoresButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/HighscoresPivotPage.xaml", UriKind.Relative));
        }

        //try and download highscores just to see how connection goes
        void client_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // Runs when the test download ends; in either outcome onlineChecked is set, so later
            // constructions of this page skip the check.
            try
            {
                // Reading Result rethrows the download error inside a TargetInvocationException,
                // which is the only reason the value is read.
                string result = e.Result;
            }
            catch (System.Reflection.TargetInvocationException exception)
            {
                exception.ToString();
                MessageBoxButton buttons = MessageBoxButton.OK;
                MessageBox.Show("No connection to database, Online Highscores will be unavaliable for this session", "Connection Error", buttons);
                (Application.Current as App).online = false;
            }
            (Application.Current as App).onlineChecked = true;
        }

        /// <summary>
        /// Opens the score website in the phone's browser.
        /// </summary>
        private void websiteButton_Click(object sender, RoutedEventArgs e)
        {
            WebBrowserTask wbt = new WebBrowserTask();
            wbt.Uri = new Uri("http://game-scores.example");
            wbt.Show();
        }
        
    }
}
