// Stand-in for Silverlight's page navigation on Windows Phone 7.1: the frame's journal of pages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Phone.Controls;

namespace System.Windows.Navigation
{
    public sealed class NavigationService
    {
        private readonly PhoneApplicationFrame frame;
        // The pages behind the current one, the newest last.
        private readonly List<JournalEntry> journal = new List<JournalEntry>();

        internal NavigationService(PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        // Newest first, as on the phone.
        public IEnumerable<JournalEntry> BackStack => Enumerable.Reverse(journal);

        // Creates the x:Class of the app's XAML file named in the address (without case, as on the phone).
        public bool Navigate(Uri source)
        {
            string[] parts = source.OriginalString.Split('?');
            Assembly app = Application.Current.GetType().Assembly;
            XElement xaml = XamlLoader.Read(app, parts[0].TrimStart('/'));
            var page = (PhoneApplicationPage)Activator.CreateInstance(app.GetType((string)xaml.Attribute(XamlLoader.X + "Class"), true));
            page.NavigationContext = new NavigationContext(parts.Length > 1 ? parts[1] : "");
            if (frame.Content is PhoneApplicationPage current) journal.Add(new JournalEntry(current));
            Show(page);
            return true;
        }

        public void GoBack()
        {
            Show(RemoveBackEntry().Page);
        }

        public JournalEntry RemoveBackEntry()
        {
            JournalEntry entry = journal[journal.Count - 1];
            journal.RemoveAt(journal.Count - 1);
            return entry;
        }

        private void Show(PhoneApplicationPage page)
        {
            var e = new NavigationEventArgs();
            (frame.Content as PhoneApplicationPage)?.OnNavigatedFrom(e);
            frame.Content = page;
            page.NavigationService = this;
            page.OnNavigatedTo(e);
            frame.RaiseNavigated(e);
        }
    }

    public sealed class JournalEntry
    {
        internal readonly PhoneApplicationPage Page;

        internal JournalEntry(PhoneApplicationPage page)
        {
            Page = page;
        }
    }

    public sealed class NavigationContext
    {
        internal NavigationContext(string query)
        {
            foreach (string pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] nameValue = pair.Split('=', 2);
                QueryString[Uri.UnescapeDataString(nameValue[0])] = nameValue.Length > 1 ? Uri.UnescapeDataString(nameValue[1]) : "";
            }
        }

        public IDictionary<string, string> QueryString { get; } = new Dictionary<string, string>();
    }

    /// <summary>
    /// Carries no Uri or NavigationMode here, unlike Silverlight's.
    /// </summary>
    public class NavigationEventArgs : EventArgs
    {
    }

    public class NavigationFailedEventArgs : EventArgs
    {
    }
}
