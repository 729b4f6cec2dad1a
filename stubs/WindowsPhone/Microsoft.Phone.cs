// Stand-in for Windows Phone 7.1's Microsoft.Phone assemblies: pages, the frame, the pivot,
// the application service's events, and the phone's tasks and device properties.
using System;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : ContentControl
    {
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected internal virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        protected internal virtual void OnBackKeyPress(CancelEventArgs e)
        {
        }
    }

    public class PhoneApplicationFrame : ContentControl
    {
        // The app's first frame, which the phone navigates to the main page.
        internal static PhoneApplicationFrame Root;
        internal readonly NavigationService NavigationService;

        public event EventHandler<NavigationEventArgs> Navigated;
        /// <summary>
        /// Never raised in this stub, unlike the Silverlight frame, which raises NavigationFailed
        /// when a navigation fails.
        /// </summary>
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        public PhoneApplicationFrame()
        {
            NavigationService = new NavigationService(this);
            if (Root == null) Root = this;
        }

        private PhoneApplicationPage Page => (PhoneApplicationPage)Content;

        internal void RaiseNavigated(NavigationEventArgs e)
        {
            Navigated?.Invoke(this, e);
        }

        // The hardware Back key: false when nothing is behind the page, so the app closes.
        internal bool BackKey()
        {
            var e = new CancelEventArgs();
            Page.OnBackKeyPress(e);
            if (e.Cancel) return true;
            if (!NavigationService.BackStack.Any()) return false;
            NavigationService.GoBack();
            return true;
        }

        internal void Leave()
        {
            Page.OnNavigatedFrom(new NavigationEventArgs());
            Shell.PhoneApplicationService.Current.Raise("Deactivated");
        }

        internal void Return()
        {
            Shell.PhoneApplicationService.Current.Raise("Activated");
            Page.OnNavigatedTo(new NavigationEventArgs());
        }
    }

    public class Pivot : ItemsControl
    {
        public object Title { get; set; }
    }

    public class PivotItem : ContentControl
    {
        public object Header { get; set; }
    }
}

namespace Microsoft.Phone.Shell
{
    public class PhoneApplicationService
    {
        public static PhoneApplicationService Current { get; private set; }

        public PhoneApplicationService()
        {
            Current = this;
        }

        /// <summary>
        /// Only stored here; on the phone, Disabled keeps the screen from locking while the user is
        /// idle.
        /// </summary>
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        // Raises Launching, Activated, Deactivated or Closing.
        internal void Raise(string name)
        {
            switch (name)
            {
                case "Launching": Launching?.Invoke(this, new LaunchingEventArgs()); break;
                case "Activated": Activated?.Invoke(this, new ActivatedEventArgs()); break;
                case "Deactivated": Deactivated?.Invoke(this, new DeactivatedEventArgs()); break;
                case "Closing": Closing?.Invoke(this, new ClosingEventArgs()); break;
            }
        }
    }

    public enum IdleDetectionMode { Enabled, Disabled }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }
}

namespace Microsoft.Phone.Tasks
{
    public class WebBrowserTask
    {
        public Uri Uri { get; set; }

        // The phone opens its browser; this prints the address.
        public void Show()
        {
            Console.WriteLine("WebBrowser: " + Uri);
        }
    }
}

namespace Microsoft.Phone.Info
{
    public static class DeviceExtendedProperties
    {
        // "DeviceUniqueId" is 20 bytes, fixed for this machine: a hash of its name.
        public static bool TryGetValue(string propertyName, out object propertyValue)
        {
            // Any other name gives false here, while the phone also answers names such as
            // DeviceManufacturer and DeviceName.
            propertyValue = propertyName == "DeviceUniqueId" ? SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName)) : null;
            return propertyValue != null;
        }
    }
}
