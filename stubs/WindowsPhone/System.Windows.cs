// Stand-in for Silverlight's System.Windows on Windows Phone 7.1: plain objects, no layout and no pixels.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using System.Windows.Interop;

namespace System.Windows
{
    public class Application
    {
        public static Application Current { get; private set; }
        public UIElement RootVisual { get; set; }
        public IList ApplicationLifetimeObjects { get; } = new List<object>();
        public SilverlightHost Host { get; } = new SilverlightHost();
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public Application()
        {
            Current = this;
        }

        // Reads the XAML that the build embedded in the component's assembly and builds its elements.
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string file = Path.GetFileName(resourceLocator.OriginalString);
            XamlLoader.Load(component, XamlLoader.Read(component.GetType().Assembly, file));
        }

        internal bool Unhandled()
        {
            var e = new ApplicationUnhandledExceptionEventArgs();
            UnhandledException?.Invoke(this, e);
            return e.Handled;
        }
    }

    /// <summary>
    /// Has no ExceptionObject here, unlike Silverlight's, which carries the exception that escaped.
    /// </summary>
    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public enum Visibility { Visible, Collapsed }

    public class UIElement
    {
        public Visibility Visibility { get; set; }
        public event EventHandler<KeyEventArgs> KeyDown;

        internal void RaiseKeyDown(Key key)
        {
            KeyDown?.Invoke(this, new KeyEventArgs(key));
        }
    }

    public class FrameworkElement : UIElement
    {
        internal string Name;
        internal readonly Dictionary<string, object> names = new Dictionary<string, object>();

        public object FindName(string name)
        {
            names.TryGetValue(name, out object element);
            return element;
        }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public enum MessageBoxButton { OK }

    public static class MessageBox
    {
        // The phone shows the box; this prints its caption and text.
        public static void Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Console.WriteLine(caption + ": " + messageBoxText);
        }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        /// <summary>
        /// Only stored here; on the phone, true shows frame-rate counters on the screen.
        /// </summary>
        public bool EnableFrameRateCounter { get; set; }
    }
}

namespace System.Windows.Input
{
    public enum Key { Enter }

    public class KeyEventArgs : RoutedEventArgs
    {
        internal KeyEventArgs(Key key)
        {
            Key = key;
        }

        public Key Key { get; }
    }
}

namespace System.Windows.Media
{
    // No pixels, so a colour is never read.
    public struct Color
    {
    }

    public static class Colors
    {
        public static Color Green => new Color();
        public static Color Yellow => new Color();
        public static Color Red => new Color();
    }

    public class Brush
    {
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
        }
    }
}
