// Stand-in for the phone's own libraries: the page and frame of the phone host, the namespace
// Microsoft.Phone.Shell that App.xaml.cs imports, and ComBridge, which registers a COM DLL. There is
// no COM here: the driver's classes (COM_USBModeSwitch.cs) are plain classes, so there is nothing
// to register.
namespace Microsoft.Phone.Controls
{
    using System;
    using System.Windows;

    public class PhoneApplicationPage : FrameworkElement
    {
    }

    public class PhoneApplicationFrame : FrameworkElement
    {
        public Uri Source { get; set; }
    }
}

namespace Microsoft.Phone.Shell
{
}

namespace Microsoft.Phone.InteropServices
{
    using System;

    public static class ComBridge
    {
        public static void RegisterComDll(string componentDll, Guid clsid)
        {
        }
    }
}
