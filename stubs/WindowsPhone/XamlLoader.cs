// Stand-in for Silverlight's XAML parser: builds the elements of a XAML file that the build embedded.
// It sets the attributes that these stand-in types declare (text, numbers, enums), skips markup
// extensions and attached properties, hooks event attributes to the page's or App's method of that
// name, and keeps an ItemTemplate's {Binding} paths.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Xml.Linq;

namespace System.Windows
{
    internal static class XamlLoader
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        // The XAML file of that name in the assembly, names compared without case.
        internal static XElement Read(Assembly assembly, string file)
        {
            string name = assembly.GetManifestResourceNames().First(n => string.Equals(n, file, StringComparison.OrdinalIgnoreCase));
            using (var stream = assembly.GetManifestResourceStream(name))
            {
                return XDocument.Load(stream).Root;
            }
        }

        internal static void Load(object component, XElement root)
        {
            Fill(component, root, component);
        }

        private static object Create(XElement element, object component)
        {
            string ns = element.Name.NamespaceName;
            // The assembly part of a clr-namespace is dropped, and every type is looked up in this
            // stub assembly only; Silverlight loads it from the named assembly.
            ns = ns.StartsWith("clr-namespace:") ? ns.Substring(14).Split(';')[0] : "System.Windows.Controls";
            object created = Activator.CreateInstance(typeof(XamlLoader).Assembly.GetType(ns + "." + element.Name.LocalName, true));
            Fill(created, element, component);
            return created;
        }

        private static void Fill(object target, XElement element, object component)
        {
            Type type = target.GetType();
            foreach (XAttribute attribute in element.Attributes())
            {
                string name = attribute.Name.LocalName, value = attribute.Value;
                if (attribute.Name == X + "Name")
                {
                    ((FrameworkElement)component).names[value] = target;
                    ((FrameworkElement)target).Name = value;
                }
                // Attributes that match no event or property of these types are skipped silently
                // here, where Silverlight's parser reports an unknown property as an error.
                if (attribute.Name.Namespace != XNamespace.None || name.Contains('.') || value.StartsWith("{")) continue;
                EventInfo handled = type.GetEvent(name);
                PropertyInfo property = type.GetProperty(name);
                if (handled != null)
                {
                    MethodInfo method = component.GetType().GetMethod(value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    handled.AddEventHandler(target, Delegate.CreateDelegate(handled.EventHandlerType, component, method));
                }
                else if (property != null && property.PropertyType.IsEnum)
                {
                    property.SetValue(target, Enum.Parse(property.PropertyType, value));
                }
                else if (property != null && (property.PropertyType.IsPrimitive || property.PropertyType == typeof(string) || property.PropertyType == typeof(object)))
                {
                    Type wanted = property.PropertyType == typeof(object) ? typeof(string) : property.PropertyType;
                    property.SetValue(target, Convert.ChangeType(value, wanted, CultureInfo.InvariantCulture));
                }
            }
            foreach (XElement child in element.Elements())
            {
                string name = child.Name.LocalName;
                if (name.EndsWith(".ItemTemplate"))
                {
                    ((ItemsControl)target).TemplatePaths = child.Descendants().Attributes()
                        .Select(a => Regex.Match(a.Value, @"^\{Binding (\w+)\}$")).Where(m => m.Success).Select(m => m.Groups[1].Value).ToList();
                }
                else if (name.Contains('.'))
                {
                    // A property element: its children go into that collection, if this type has it.
                    if (type.GetProperty(name.Substring(name.IndexOf('.') + 1))?.GetValue(target) is IList list)
                    {
                        foreach (XElement item in child.Elements()) list.Add(Create(item, component));
                    }
                }
                else if ((type.GetProperty("Children") ?? type.GetProperty("Items"))?.GetValue(target) is IList content)
                {
                    content.Add(Create(child, component));
                }
                else
                {
                    type.GetProperty("Content").SetValue(target, Create(child, component));
                }
            }
        }
    }
}
