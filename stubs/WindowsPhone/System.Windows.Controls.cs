// Stand-in for Silverlight's System.Windows.Controls: the properties and events that the app and its XAML use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
    }

    public class ContentControl : Control
    {
        public object Content { get; set; }
    }

    public class Button : ContentControl
    {
        public event EventHandler<RoutedEventArgs> Click;

        internal void RaiseClick()
        {
            Click?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class Panel : FrameworkElement
    {
        public List<UIElement> Children { get; } = new List<UIElement>();
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
        public Brush Foreground { get; set; }
    }

    public class TextBox : Control
    {
        public string Text { get; set; } = "";
    }

    public class ItemsControl : Control
    {
        private IEnumerable itemsSource;
        // The {Binding} paths of the ItemTemplate, which show an item.
        internal List<string> TemplatePaths = new List<string>();

        public List<object> Items { get; } = new List<object>();

        // As in Silverlight, the list shows what the collection held when it was set: a plain List
        // raises no change, and setting the same collection again changes nothing.
        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                if (value == itemsSource) return;
                itemsSource = value;
                Items.Clear();
                foreach (object item in value) Items.Add(item);
            }
        }
    }

    public class ListBox : ItemsControl
    {
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
    }
}
