// Stand-in for the Windows Phone 8 platform (System.Windows): only the members that the app and its XAML use.
// Plain: no layout, no rendering, no drawing.
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using Microsoft.Phone;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
    public enum TextAlignment { Center, Left, Right, Justify }
    public enum TextWrapping { NoWrap, Wrap }
    public enum GridUnitType { Auto, Pixel, Star }
    public enum MessageBoxButton { OK, OKCancel }
    public enum MessageBoxResult { None, OK, Cancel }

    public struct Thickness
    {
        public double Left, Top, Right, Bottom;
        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
    }

    public struct CornerRadius
    {
        public CornerRadius(double uniformRadius) { }
    }

    public struct GridLength
    {
        public double Value;
        public GridUnitType GridUnitType;
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
    }

    public class Style { }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
    public class RoutedEventArgs : EventArgs { }

    public class DependencyProperty
    {
        internal DependencyProperty() { }
    }

    public class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();
        public void SetValue(DependencyProperty dp, object value) { values[dp] = value; }
        public object GetValue(DependencyProperty dp) { object value; return values.TryGetValue(dp, out value) ? value : null; }
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
        public double Opacity { get; set; } = 1;
        public event EventHandler<Input.GestureEventArgs> Tap, DoubleTap;
        public event Input.KeyEventHandler KeyDown;

        /// <summary>The elements inside this one, for the host's walk over the page.</summary>
        public virtual IEnumerable<UIElement> VisualChildren { get { return Enumerable.Empty<UIElement>(); } }

        /// <summary>The user taps this element; false when it takes no tap (disabled).</summary>
        public virtual bool UserTap()
        {
            if (this is Controls.Control && !((Controls.Control)this).IsEnabled) return false;
            Tap?.Invoke(this, new Input.GestureEventArgs());
            return true;
        }

        public void UserDoubleTap() { DoubleTap?.Invoke(this, new Input.GestureEventArgs()); }
        public void UserKeyDown(Input.Key key) { KeyDown?.Invoke(this, new Input.KeyEventArgs { Key = key }); }
    }

    public class FrameworkElement : UIElement
    {
        public string Name { get; set; }
        public Thickness Margin { get; set; }
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public Style Style { get; set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary(Application.Current.Resources);
        public event RoutedEventHandler Loaded;

        /// <summary>Raises Loaded on this element and all inside it, as when a page is shown.</summary>
        internal void RaiseLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs());
            foreach (FrameworkElement child in VisualChildren.OfType<FrameworkElement>().ToList()) child.RaiseLoaded();
        }
    }

    /// <summary>Keyed resources; a key not found here is looked up in the parent (page, then app, then theme).</summary>
    public class ResourceDictionary
    {
        readonly Dictionary<object, object> items = new Dictionary<object, object>();
        readonly ResourceDictionary parent;
        internal ResourceDictionary(ResourceDictionary parent) { this.parent = parent; }

        public object this[object key]
        {
            get { object value; return items.TryGetValue(key, out value) ? value : parent?[key]; }
            set { items[key] = value; }
        }

        public void Add(object key, object value) { items.Add(key, value); }
    }

    public class Application
    {
        public static Application Current { get; private set; }
        public ResourceDictionary Resources { get; }
        public UIElement RootVisual { get; set; }

        /// <summary>Each start reads the device's theme and the stored settings anew.</summary>
        public Application()
        {
            Current = this;
            Resources = new ResourceDictionary(PhoneDevice.Theme());
            IsolatedStorageSettings.Reset();
        }

        /// <summary>Reads the markup of a XAML file of the component's assembly into the component.</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator.OriginalString.Split(new[] { ";component/" }, StringSplitOptions.None).Last());
        }
    }

    public static class MessageBox
    {
        /// <summary>Shows caption and text; the answer is the user's (OK unless the host or a test answers otherwise).</summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            PhoneDevice.Output("message box \"" + caption + "\": " + messageBoxText);
            MessageBoxResult answer = button == MessageBoxButton.OK ? MessageBoxResult.OK : PhoneDevice.Answer;
            PhoneDevice.Answer = MessageBoxResult.OK;
            return answer;
        }
    }
}
