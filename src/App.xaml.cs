using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Ring_Toss
{
    public partial class App : Application
    {
        /// <summary>
        /// Provides easy access to the root frame of the Phone Application.
        /// </summary>
        /// <returns>The root frame of the Phone Application.</returns>
        public PhoneApplicationFrame RootFrame { get; private set; }
        /// <summary>
        /// Content, FrameworkDispatcherTimer and Services are assigned once, in
        /// InitializeXnaApplication, during construction.
        /// </summary>
        public ContentManager Content { get; private set; }
        public GameTimer FrameworkDispatcherTimer { get; private set; }
        public AppServiceProvider Services { get; private set; }

        

        //global variables
        /// <summary>
        /// swithc variable for getting online/offline mode
        /// </summary>
        public bool online { get; set; }
        /// <summary>
        /// switch variable for checking if the connection was checked
        /// </summary>
        public bool onlineChecked { get; set; }
        /// <summary>
        /// switch variable for when the application is tombstoned
        /// </summary>
        public bool tombstoned { get; set; }

        /// <summary>
        /// Constructor for the Application object.
        /// </summary>
        public App()
        {
            // Global handler for uncaught exceptions. 
            UnhandledException += Application_UnhandledException;

            // Phone-specific initialization
            InitializeComponent();
            InitializePhoneApplication();
            // Must run after InitializeComponent, because it scans ApplicationLifetimeObjects
            // declared in App.xaml for the graphics device service that content loading needs.
            InitializeXnaApplication();

            // Show graphics profiling information while debugging.
            if (Debugger.IsAttached)
            {
                // Display the current frame rate counters.
                Application.Current.Host.Settings.EnableFrameRateCounter = true;

                // Prevent the screen from turning off while under the debugger by disabling
                // the application's idle detection.
                // Caution:- Use this under debug mode only. Application that disables user idle detection will continue to run
                // and consume battery power when the user is not using the phone.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
        }
        
        // Code to execute when the application is launching
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            //called when the application is launched
        }

        // Code to execute when an application is reactivated
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            //called when the application is brought back to the foreground
        }

        // Code to execute when the application is deactivated
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            // Set on every deactivation. HighScoresPivotPage reads it to skip re-adding its pivots
            // and then clears it.
            tombstoned = true; 
        }

        // Code to execute when the application is closing
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        // Code to execute if navigation fails
        void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached) { Debugger.Break(); }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached) { Debugger.Break(); }
        }

        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            // The guard makes a second call a no-op, so handlers are not attached twice.
            if (phoneApplicationInitialized) return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new PhoneApplicationFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;
            
            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // RootVisual is assigned on the first completed navigation, so the splash screen stays
            // up until the first page is ready.
            if (RootVisual != RootFrame) RootVisual = RootFrame;

            // The handler unhooks itself, so later navigations do not touch RootVisual.
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }
        #endregion

        //From here the application overrides the XNA initializing routine of App.xaml.cs. Without this the phone cannot use Content
        #region XNA Application

        private void InitializeXnaApplication()
        {
            Services = new AppServiceProvider();

            foreach (var service in ApplicationLifetimeObjects)
            {
                // Only the graphics device service is registered. A second lifetime object
                // implementing it would make AddService throw on the duplicate key.
                if (service is IGraphicsDeviceService)
                    Services.AddService(typeof(IGraphicsDeviceService), service);
            }

            // Without the registration above, Load calls fail, because
            // AppServiceProvider.GetService throws for unregistered types. Asset paths are
            // relative to the "Content" folder.
            Content = new ContentManager(Services, "Content");

            FrameworkDispatcherTimer = new Microsoft.Xna.Framework.GameTimer();
            FrameworkDispatcherTimer.FrameAction += FrameworkDispatcherFrameAction;
            FrameworkDispatcherTimer.Start();
        }
        
        private void FrameworkDispatcherFrameAction(object sender, EventArgs e)
        {
            // XNA audio and input need FrameworkDispatcher.Update called regularly in a
            // Silverlight app. The timer calls it once per frame.
            FrameworkDispatcher.Update();
        }
        #endregion
    }
}
