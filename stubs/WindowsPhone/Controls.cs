// Stand-in for the Windows Phone 8 platform (System.Windows.Controls, .Media, .Input): only the members that the app
// and its XAML use. Plain: no layout, no rendering, no drawing; events are raised as the phone raises them.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Phone;

namespace System.Windows.Controls
{
    public enum Orientation { Vertical, Horizontal }

    public class Control : FrameworkElement
    {
        public bool IsEnabled { get; set; } = true;
        public Thickness BorderThickness { get; set; }
        public double FontSize { get; set; }
        public FontFamily FontFamily { get; set; }
        public Brush Foreground { get; set; }
        /// <summary>
        /// Focus always returns true and moves no focus in this stub, while Silverlight's
        /// Control.Focus returns false when the control cannot take focus.
        /// </summary>
        public bool Focus() { return true; }
    }

    public class ContentControl : Control
    {
        public object Content { get; set; }
        public override IEnumerable<UIElement> VisualChildren { get { return (Content as UIElement) == null ? base.VisualChildren : new[] { (UIElement)Content }; } }
    }

    public class UserControl : Control
    {
        public UIElement Content { get; set; }
        public override IEnumerable<UIElement> VisualChildren { get { return Content == null ? base.VisualChildren : new[] { Content }; } }
    }

    public class ScrollViewer : ContentControl
    {
        /// <summary>
        /// This scrolls nothing in this stub, while the Silverlight ScrollViewer moves its content
        /// to the given offset.
        /// </summary>
        public void ScrollToVerticalOffset(double offset) { }
    }

    /// <summary>A tap on an enabled button raises Tap, then Click.</summary>
    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        public override bool UserTap()
        {
            if (!base.UserTap()) return false;
            OnClick();
            return true;
        }

        protected virtual void OnClick() { Click?.Invoke(this, new RoutedEventArgs()); }
    }

    public class Button : ButtonBase { }

    public class HyperlinkButton : ButtonBase
    {
        public Uri NavigateUri { get; set; }
        public string TargetName { get; set; }

        protected override void OnClick()
        {
            base.OnClick();
            PhoneDevice.Output("browser opens " + NavigateUri);
        }
    }

    public class CheckBox : ButtonBase
    {
        bool? isChecked = false;
        public event RoutedEventHandler Checked, Unchecked;

        /// <summary>A change raises Checked or Unchecked.</summary>
        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                // Setting null raises Unchecked in this stub, unlike the Silverlight toggle
                // button, which raises Indeterminate for null.
                if (isChecked == value) return;
                isChecked = value;
                (value == true ? Checked : Unchecked)?.Invoke(this, new RoutedEventArgs());
            }
        }

        protected override void OnClick()
        {
            IsChecked = IsChecked != true;
            base.OnClick();
        }
    }

    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);
    public class TextChangedEventArgs : RoutedEventArgs { }

    public class TextBox : Control
    {
        string text = "";
        public string InputScope { get; set; }
        public event TextChangedEventHandler TextChanged;

        /// <summary>A change raises TextChanged.</summary>
        public string Text
        {
            get { return text; }
            set
            {
                if (text == value) return;
                text = value;
                TextChanged?.Invoke(this, new TextChangedEventArgs());
            }
        }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
        public TextAlignment TextAlignment { get; set; }
        public TextWrapping TextWrapping { get; set; }
        public double FontSize { get; set; }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    public class Border : FrameworkElement
    {
        public UIElement Child { get; set; }
        public CornerRadius CornerRadius { get; set; }
        public Brush BorderBrush { get; set; }
        public Thickness BorderThickness { get; set; }
        public override IEnumerable<UIElement> VisualChildren { get { return Child == null ? base.VisualChildren : new[] { Child }; } }
    }

    public class Panel : FrameworkElement
    {
        public List<UIElement> Children { get; } = new List<UIElement>();
        public Brush Background { get; set; }
        public override IEnumerable<UIElement> VisualChildren { get { return Children; } }
    }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    public class RowDefinition { public GridLength Height { get; set; } }
    public class ColumnDefinition { public GridLength Width { get; set; } }

    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = new DependencyProperty(), ColumnProperty = new DependencyProperty(), ColumnSpanProperty = new DependencyProperty();
        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();

        public static void SetRow(FrameworkElement element, int value) { element.SetValue(RowProperty, value); }
        public static void SetColumn(FrameworkElement element, int value) { element.SetValue(ColumnProperty, value); }
        public static void SetColumnSpan(FrameworkElement element, int value) { element.SetValue(ColumnSpanProperty, value); }
        public static int GetColumn(FrameworkElement element) { return (int?)element.GetValue(ColumnProperty) ?? 0; }
        public static int GetColumnSpan(FrameworkElement element) { return (int?)element.GetValue(ColumnSpanProperty) ?? 1; }
    }
}

namespace System.Windows.Input
{
    public enum Key { None, Enter }
    public delegate void KeyEventHandler(object sender, KeyEventArgs e);
    public class KeyEventArgs : RoutedEventArgs { public Key Key { get; set; } }
    public class GestureEventArgs : RoutedEventArgs { }
}

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A, R, G, B;
        public static Color FromArgb(byte a, byte r, byte g, byte b) { return new Color { A = a, R = r, G = g, B = b }; }
    }

    public class Brush { }

    public class SolidColorBrush : Brush
    {
        /// <summary>
        /// The color is dropped in this stub, so the brush has no Color to read back, unlike the
        /// Silverlight SolidColorBrush.
        /// </summary>
        public SolidColorBrush(Color color) { }
    }

    public class FontFamily
    {
        /// <summary>
        /// The family name is dropped in this stub, while Silverlight's FontFamily keeps it in
        /// Source.
        /// </summary>
        public FontFamily(string familyName) { }
    }

    public class ImageSource { }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage : ImageSource
    {
        public Uri UriSource { get; set; }
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
    }
}

// Namespaces that the app names in a using directive and takes nothing from.
namespace System.Windows.Documents { internal class Unused { } }
namespace System.Windows.Media.Animation { internal class Unused { } }
namespace Microsoft.Phone.Scheduler { internal class Unused { } }
