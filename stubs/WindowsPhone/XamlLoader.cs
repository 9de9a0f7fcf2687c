// Stand-in for the Windows Phone 8 platform's XAML reader: reads a page's markup, shipped in the app's assembly,
// into its objects at run time, and fills the fields that the XAML build step (Xaml.targets) declares.
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace System.Windows
{
    /// <summary>
    /// Reads a page's or the app's markup from the assembly's embedded resources and builds it by
    /// reflection. Load applies the XML to an existing component, and the static Create
    /// instantiates the type that x:Class names. Apply walks the attributes and then the child
    /// elements recursively: it stores x:Name targets in the root's fields, hooks events to the
    /// root's methods and converts text through Value. Resolve looks element types up in this
    /// assembly or the app's.
    /// </summary>
    internal class XamlLoader
    {
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        readonly object root;

        XamlLoader(object root) { this.root = root; }

        static XElement Markup(Assembly assembly, string path)
        {
            using (var stream = assembly.GetManifestResourceStream(path.TrimStart('/')))
                return XElement.Load(stream ?? throw new InvalidOperationException("no page " + path));
        }

        /// <summary>Creates the class that a XAML file of the assembly names in x:Class.</summary>
        internal static object Create(Assembly assembly, string path)
        {
            return Activator.CreateInstance(assembly.GetType((string)Markup(assembly, path).Attribute(X + "Class"), true));
        }

        internal static void Load(object component, string path)
        {
            new XamlLoader(component).Apply(component, Markup(component.GetType().Assembly, path));
        }

        void Apply(object target, XElement element)
        {
            foreach (XAttribute attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                string name = attribute.Name.LocalName;
                if (attribute.Name == X + "Name")
                {
                    if (target is FrameworkElement) ((FrameworkElement)target).Name = attribute.Value;
                    root.GetType().GetField(attribute.Value, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.SetValue(root, target);
                }
                else if (attribute.Name.Namespace == X) { }
                else if (name.Contains("."))
                {
                    // attached property, such as Grid.Row or shell:SystemTray.IsVisible
                    string[] parts = name.Split('.');
                    MethodInfo setter = Resolve(attribute.Name.Namespace == XNamespace.None ? element.GetDefaultNamespace() : attribute.Name.Namespace, parts[0]).GetMethod("Set" + parts[1]);
                    setter.Invoke(null, new[] { target, Value(attribute.Value, setter.GetParameters()[1].ParameterType) });
                }
                else if (target.GetType().GetEvent(name) is EventInfo handled)
                {
                    MethodInfo handler = root.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                    handled.AddEventHandler(target, Delegate.CreateDelegate(handled.EventHandlerType, root, handler));
                }
                else
                {
                    PropertyInfo property = target.GetType().GetProperty(name) ?? throw new InvalidOperationException(target.GetType().Name + " has no " + name);
                    property.SetValue(target, Value(attribute.Value, property.PropertyType));
                }
            }

            foreach (XElement child in element.Elements())
            {
                if (child.Name.LocalName.Contains("."))
                {
                    // property element, such as Grid.RowDefinitions or Application.Resources
                    PropertyInfo property = target.GetType().GetProperty(child.Name.LocalName.Split('.')[1]);
                    object value = property.GetValue(target);
                    foreach (XElement item in child.Elements())
                    {
                        if (value is IList list) list.Add(Create(item));
                        else if (value is ResourceDictionary resources) resources.Add((string)item.Attribute(X + "Key"), Create(item));
                        else property.SetValue(target, Create(item));
                    }
                }
                else
                {
                    PropertyInfo content = new[] { "Children", "Content", "Child" }.Select(n => target.GetType().GetProperty(n)).First(p => p != null);
                    if (content.GetValue(target) is IList children) children.Add(Create(child));
                    else content.SetValue(target, Create(child));
                }
            }
        }

        object Create(XElement element)
        {
            object created = Activator.CreateInstance(Resolve(element.Name.Namespace, element.Name.LocalName));
            Apply(created, element);
            return created;
        }

        Type Resolve(XNamespace xmlns, string name)
        {
            string uri = xmlns.NamespaceName;
            string[] namespaces = uri.StartsWith("clr-namespace:") ? new[] { uri.Substring(14).Split(';')[0] } : new[] { "System.Windows.Controls", "System.Windows" };
            return namespaces.SelectMany(n => new[] { typeof(XamlLoader).Assembly, root.GetType().Assembly }.Select(a => a.GetType(n + "." + name)))
                .FirstOrDefault(t => t != null) ?? throw new InvalidOperationException("no type " + uri + " " + name);
        }

        object Resource(string key)
        {
            ResourceDictionary resources = root is Application ? ((Application)root).Resources : ((FrameworkElement)root).Resources;
            return resources[key] ?? throw new InvalidOperationException("no resource " + key);
        }

        /// <summary>An attribute's value: {StaticResource …}, {Binding Path=…, Source={StaticResource …}} (read once), or text.</summary>
        object Value(string text, Type type)
        {
            Match markup = Regex.Match(text, @"^\{StaticResource (\w+)\}$");
            if (markup.Success) return Resource(markup.Groups[1].Value);
            markup = Regex.Match(text, @"^\{Binding Path=([\w.]+), Source=\{StaticResource (\w+)\}\}$");
            if (markup.Success)
                return markup.Groups[1].Value.Split('.').Aggregate(Resource(markup.Groups[2].Value), (source, property) => source.GetType().GetProperty(property).GetValue(source));

            Type plain = Nullable.GetUnderlyingType(type) ?? type;
            if (plain == typeof(string) || plain == typeof(object)) return text;
            if (plain.IsEnum) return Enum.Parse(plain, text);
            if (plain == typeof(Uri)) return new Uri(text, UriKind.RelativeOrAbsolute);
            if (plain == typeof(ImageSource)) return new BitmapImage(new Uri(text, UriKind.RelativeOrAbsolute));
            // Of brush texts only Transparent is read here. Any colour name or #-colour reaches
            // Convert.ChangeType and throws, whereas the platform's XAML parser turns such text
            // into a solid colour brush.
            if (plain == typeof(Brush) && text == "Transparent") return new SolidColorBrush(new Color());
            if (plain == typeof(Thickness))
            {
                double[] sides = text.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return sides.Length == 1 ? new Thickness(sides[0]) : new Thickness(sides[0], sides[1], sides[2], sides[3]);
            }
            if (plain == typeof(GridLength))
                return text == "Auto" ? new GridLength(0, GridUnitType.Auto)
                    : text.EndsWith("*") ? new GridLength(text == "*" ? 1 : double.Parse(text.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star)
                    : new GridLength(double.Parse(text, CultureInfo.InvariantCulture), GridUnitType.Pixel);
            return Convert.ChangeType(text, plain, CultureInfo.InvariantCulture);
        }
    }
}
