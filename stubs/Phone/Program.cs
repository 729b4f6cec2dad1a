// The phone: a stand-in for a Windows Phone 7.1 handset. It starts the app as the phone does, then
// reads one command a line from standard input and hands the app the user's taps, text, touches
// and Back key (see README.md).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace Phone
{
    // The UI thread: what is posted to it runs once a frame, so web replies arrive on it as on the phone.
    internal sealed class UiThread : SynchronizationContext
    {
        private readonly ConcurrentQueue<(SendOrPostCallback, object)> posted = new ConcurrentQueue<(SendOrPostCallback, object)>();

        /// <summary>
        /// Unlike the base SynchronizationContext, whose Post hands the callback to the thread pool
        /// at once, this Post only queues it, so nothing posted runs until the next frame's
        /// RunPosted.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state)
        {
            posted.Enqueue((d, state));
        }

        internal void RunPosted()
        {
            for (int n = posted.Count; n > 0 && posted.TryDequeue(out var post); n--) post.Item1(post.Item2);
        }
    }

    internal static class Program
    {
        private static readonly UiThread ui = new UiThread();
        private static int fingers;

        private static PhoneApplicationFrame Frame => PhoneApplicationFrame.Root;

        private static void Main()
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            SynchronizationContext.SetSynchronizationContext(ui);
            Run(() =>
            {
                new Ring_Toss.App();
                PhoneApplicationService.Current.Raise("Launching");
                Frame.NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            });
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Run(() => Command(line.Split(' ')));
            }
            Close();
        }

        private static void Command(string[] words)
        {
            switch (words[0])
            {
                case "tap": Find<Button>(words[1]).RaiseClick(); break;
                case "type": Find<TextBox>(words[1]).Text = string.Join(" ", words.Skip(2)); break;
                case "key": Find<UIElement>(words[1]).RaiseKeyDown(Enum.Parse<Key>(words[2])); break;
                case "touch":
                    fingers++;
                    foreach (string point in words.Skip(1))
                    {
                        int[] xy = point.Split(',').Select(int.Parse).ToArray();
                        Tick(new TouchLocation(fingers, new Vector2(xy[0], xy[1])));
                    }
                    break;
                case "wait": for (int n = int.Parse(words[1]); n > 0; n--) Tick(); break;
                case "back": if (!Frame.BackKey()) Close(); break;
                case "leave": Frame.Leave(); break;
                case "return": Frame.Return(); break;
                case "show": Show(); break;
                default: Console.WriteLine("unknown command: " + words[0]); break;
            }
        }

        private static T Find<T>(string name)
        {
            return (T)((FrameworkElement)Frame.Content).FindName(name);
        }

        // One frame (1/30 s): the touches held, what was posted to the UI thread, then the game timers.
        private static void Tick(params TouchLocation[] touches)
        {
            Run(() =>
            {
                TouchPanel.Touches = new TouchCollection();
                TouchPanel.Touches.AddRange(touches);
                ui.RunPosted();
                GameTimer.Frame();
            });
            Thread.Sleep(1000 / 30);
        }

        // An exception that escapes goes to Application.UnhandledException; left unhandled, the app closes.
        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                if (Application.Current != null && Application.Current.Unhandled()) return;
                Console.WriteLine("Unhandled exception, the app closes: " + exception);
                Environment.Exit(1);
            }
        }

        private static void Close()
        {
            PhoneApplicationService.Current.Raise("Closing");
            Console.WriteLine("App closed");
            Environment.Exit(0);
        }

        // The screen: the XNA page's last frame while it has the screen, else the page's visible elements.
        private static void Show()
        {
            var device = SharedGraphicsDeviceManager.Current.GraphicsDevice;
            if (device.Shared)
            {
                foreach (string drawn in device.Screen) Console.WriteLine(drawn);
            }
            else
            {
                Show(Frame.Content);
            }
            Console.WriteLine();
        }

        private static void Show(object element)
        {
            switch (element)
            {
                case UIElement hidden when hidden.Visibility == Visibility.Collapsed: break;
                case TextBlock text: if (text.Text != "") Console.WriteLine(text.Text); break;
                case TextBox box: Console.WriteLine("<" + box.Text + "> " + box.Name); break;
                case Button button: Console.WriteLine("[" + button.Content + "] " + button.Name); break;
                case Pivot pivot:
                    Console.WriteLine(pivot.Title);
                    foreach (object item in pivot.Items) Show(item);
                    break;
                case PivotItem item:
                    Console.WriteLine("== " + item.Header);
                    Show(item.Content);
                    break;
                case ItemsControl list:
                    foreach (object item in list.Items)
                    {
                        Console.WriteLine(string.Join(" ", list.TemplatePaths.Select(path => item.GetType().GetProperty(path).GetValue(item))));
                    }
                    break;
                case Panel panel:
                    foreach (UIElement child in panel.Children) Show(child);
                    break;
                case ContentControl control: Show(control.Content); break;
            }
        }
    }
}
