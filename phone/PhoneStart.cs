// The start of the phone page. It does the phone host's part and no more: it creates App, shows
// the page that the frame's Source names, and taps each button that a line of standard input
// names, handing an exception that a handler throws to App's UnhandledException.
namespace USBModeSwitch
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Xml.Linq;
    using Microsoft.Phone.Controls;

    public static class PhoneStart
    {
        static void Main()
        {
            Run(Console.In);
        }

        public static void Run(TextReader taps)
        {
            App app = new App();
            string source = ((PhoneApplicationFrame)app.RootVisual).Source.OriginalString.TrimStart('/');
            string pageClass = (string)Application.Xaml(typeof(App).Assembly, source).Attribute(XName.Get("Class", "http://schemas.microsoft.com/winfx/2006/xaml"));
            var page = (PhoneApplicationPage)Activator.CreateInstance(typeof(App).Assembly.GetType(pageClass, true));
            Print(page);
            for (string tap; (tap = taps.ReadLine()) != null;)
            {
                foreach (Button button in page.Elements.OfType<Button>().Where(b => (string)b.Content == tap.Trim()))
                {
                    try
                    {
                        button.OnClick();
                    }
                    catch (Exception exception) when (app.OnUnhandledException(exception))
                    {
                    }
                }
                Print(page);
            }
        }

        // Prints the page's TextBlocks and its Buttons, in brackets, with their enabled state.
        static void Print(PhoneApplicationPage page)
        {
            foreach (FrameworkElement element in page.Elements)
            {
                if (element is TextBlock text)
                    Console.WriteLine(text.Text);
                else if (element is Button button)
                    Console.WriteLine("[" + button.Content + "]" + (button.IsEnabled ? "" : " disabled"));
            }
            Console.WriteLine();
        }
    }
}
