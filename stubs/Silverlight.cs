// Stand-in for the phone host (Silverlight for Windows Phone): the types and members that App,
// MainPage and their XAML use, with no rendering. Application.LoadComponent reads a XAML file from
// the embedded resources of the component's own assembly and builds its elements.
namespace System.Windows
{
    using System.Collections.Generic;
    using System.Reflection;
    using System.Xml.Linq;

    public class Application
    {
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public FrameworkElement RootVisual { get; set; }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string path = resourceLocator.OriginalString;
            Fill(component, Xaml(component.GetType().Assembly, path.Substring(path.IndexOf("component/") + "component/".Length)), component);
        }

        // The XAML file of that name among the assembly's embedded resources.
        internal static XElement Xaml(Assembly assembly, string name)
        {
            using (IO.Stream stream = assembly.GetManifestResourceStream(name))
                return XElement.Load(stream);
        }

        // Sets the attributes that the target has as a property (x:Name, Text, Content, Source) or
        // as an event (Click, joined to the component's handler of that name), and builds the
        // children. A property element (Application.RootVisual) sets the target's property of that
        // name; one that the target lacks (Grid.RowDefinitions) is passed over, as are layout
        // attributes.
        static void Fill(object target, XElement element, object component)
        {
            Type type = target.GetType();
            foreach (XAttribute attribute in element.Attributes())
            {
                EventInfo handlerEvent = type.GetEvent(attribute.Name.LocalName);
                PropertyInfo property = type.GetProperty(attribute.Name.LocalName);
                if (handlerEvent != null)
                    handlerEvent.AddEventHandler(target, Delegate.CreateDelegate(handlerEvent.EventHandlerType, component, attribute.Value));
                else if (property != null)
                    property.SetValue(target, property.PropertyType == typeof(Uri) ? new Uri(attribute.Value, UriKind.Relative) : (object)attribute.Value);
            }
            foreach (XElement child in element.Elements())
            {
                string[] names = child.Name.LocalName.Split('.');
                if (names.Length == 1)
                    Create(child, component);
                else if (type.GetProperty(names[1]) is PropertyInfo property)
                    foreach (XElement value in child.Elements())
                        property.SetValue(target, Create(value, component));
            }
        }

        static FrameworkElement Create(XElement element, object component)
        {
            string xmlns = element.Name.NamespaceName;
            string space = xmlns.StartsWith("clr-namespace:") ? xmlns.Substring("clr-namespace:".Length).Split(';')[0] : "System.Windows.Controls";
            var created = (FrameworkElement)Activator.CreateInstance(typeof(Application).Assembly.GetType(space + "." + element.Name.LocalName, true));
            (component as FrameworkElement)?.Elements.Add(created);
            Fill(created, element, component);
            return created;
        }

        // The host hands here an exception that nobody caught; it returns whether a handler marked
        // it handled, so that the app runs on.
        internal bool OnUnhandledException(Exception exception)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(exception, false);
            UnhandledException?.Invoke(this, args);
            return args.Handled;
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            ExceptionObject = ex;
            Handled = handled;
        }

        public Exception ExceptionObject { get; set; }

        public bool Handled { get; set; }
    }

    public class FrameworkElement
    {
        // Every element that LoadComponent built for this one, in the order of its XAML.
        internal readonly List<FrameworkElement> Elements = new List<FrameworkElement>();

        public string Name { get; set; }

        public object FindName(string name)
        {
            return Elements.Find(element => element.Name == name);
        }
    }

    public enum MessageBoxButton
    {
        OK
    }

    // Prints on standard output what the message box would show.
    public static class MessageBox
    {
        public static void Show(string messageBoxText)
        {
            Console.WriteLine(messageBoxText);
        }

        public static void Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Console.WriteLine(caption + ": " + messageBoxText);
        }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
}

namespace System.Windows.Controls
{
    public class Grid : FrameworkElement
    {
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class Button : FrameworkElement
    {
        public object Content { get; set; }

        public bool IsEnabled { get; set; } = true;

        public event RoutedEventHandler Click;

        // A tap, as the host hands it on: a disabled button does nothing.
        internal void OnClick()
        {
            if (IsEnabled)
                Click?.Invoke(this, new RoutedEventArgs());
        }
    }
}
