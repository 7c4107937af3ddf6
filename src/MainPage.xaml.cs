/*
 * Shows a page that switches the device's USB mode through COM objects from COM_USBModeSwitch.dll.
 * The constructor asks IHTUDriver for a certificate status and builds the page only when that
 * status is nonzero. It then reads the stored mode and enables buttons to match. The first two
 * buttons call Set_ModeStatus with a Mode value, the first after writing registry values through
 * SetRegistry. The other two buttons store a USB_*MODE constant and then reset the device.
 */
namespace USBModeSwitch
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using Microsoft.Phone.Controls;
    using System.Runtime.InteropServices;
    using Microsoft.Phone.InteropServices;
    using HTC.Shell.Registry;

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("0F82794E-E90C-49E0-9302-BD2D85D46AA1")]
    internal interface IMockDriver
    {
        /// <summary>
        /// Results come back through the ref parameters. Set_ModeStatus receives Mode numbers,
        /// while WriteConfig_USBMode and ReadConfig_USBMode work with the USB_*MODE constants.
        /// </summary>
        void Set_ModeStatus(UInt32 iMode, ref UInt32 uRetCode);
        void WriteConfig_USBMode(UInt32 iMode, ref UInt32 uRetCode);
        void ReadConfig_USBMode(ref UInt32 uRetMode);
        void ResetDevice(ref UInt32 uRetCode);
    };

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("FA7EF888-A766-4E6C-A216-CA7750ACEDBD")]
    internal interface IHTUDriver
    {
        void myIOCTL_GetHTCCertificate(ref int iRetStatus);
    };

    /// <summary>
    /// Numbered upward from 0, so USB_DRIVER_ROUTER_SERIAL is 4. ChangeMode sends these numbers,
    /// not the USB_*MODE constants.
    /// </summary>
    internal enum Mode
    {
        USB_DRIVER_MICROSOFT_DEFAULT = 0x00,
        USB_DRIVER_QC_COMPOSITE,        //Dev+Modem
        USB_DRIVER_MASS_STORAGE,
        USB_DRIVER_MS_COMPOSITE,
        USB_DRIVER_ROUTER_SERIAL,
        USB_DRIVER_LOG_VIEWER
    };

    public partial class MainPage : PhoneApplicationPage
    {
        #region P/Invoke
        /// <summary>
        /// Splits fullPath at its first backslash. For example, HKEY_LOCAL_MACHINE\Drivers\USB
        /// gives the hive HKEY_LOCAL_MACHINE and the key path Drivers\USB, and text with no
        /// backslash becomes the hive with an empty path.
        /// </summary>
        void SetRegistry(string fullPath, string valueType, string valueName, string valueData)
        {
            string keyHive;
            string keyPath;
            int pos = fullPath.IndexOf("\\");
            if (pos < 0)
            {
                keyHive = fullPath;
                keyPath = "";
            }
            else
            {
                keyHive = fullPath.Substring(0, pos);
                keyPath = fullPath.Substring(pos + 1);
            }

            HTCRegistry reg = new HTCRegistry("ConnectionSetup");
            reg.Init();

            HTCRegistry.E_HKEY hive;
            // Only HKLM or HKEY_LOCAL_MACHINE selects the local machine hive. Any other hive text
            // writes to HKEY_CURRENT_USER.
            if (keyHive == "HKLM" || keyHive == "HKEY_LOCAL_MACHINE")
                hive = HTCRegistry.E_HKEY.HKEY_LOCAL_MACHINE;
            else
                hive = HTCRegistry.E_HKEY.HKEY_CURRENT_USER;

            // Any other valueType is written as a string. For "integer", UInt32.Parse throws
            // unless valueData is an unsigned 32-bit number.
            if (valueType == "integer")
                reg.RegistrySetDWORD(hive, keyPath, valueName, UInt32.Parse(valueData));
            else
                reg.RegistrySetString(hive, keyPath, valueName, valueData);

            reg.Deinit();
        }
        #endregion

        // Default USB Driver Mode
        const int DEFAULT_USB_MODE = 0;

        // USB Device Mode
        const int USB_DIAGMODE = 1;
        const int USB_SERIALMODE = 2;
        const int USB_LOGMODE = 4;
        /// <summary>
        /// The constructor recognises USB_ZUNEMODE, and button3 stores it.
        /// </summary>
        const int USB_ZUNEMODE = 8;

        private bool contentLoaded;

        // The controls of MainPage.xaml that _InitializeComponent looks up.
        internal Grid LayoutRoot;
        internal Grid TitleGrid;
        internal TextBlock textBlockPageTitle;
        internal TextBlock textBlockListTitle;
        internal Grid ContentGrid;
        internal Button button1;
        internal Button button2;
        internal Button button3;
        internal Button button5;
        internal TextBlock textBlock1;
        internal TextBlock textBlock2;
        internal TextBlock textBlock3;
        internal TextBlock textBlock5;

        public MainPage()
        {
            // Stays 0 if registration or the certificate call throws, and the page content is then
            // never loaded.
            int iRetStatus = 0;

            // The page is only set up when the device certificate check succeeds.
            try
            {
                ComBridge.RegisterComDll("COM_USBModeSwitch.dll", new Guid("48CC564F-6FA3-49A7-9999-F353CB126433"));
                HTUDriver driver = new HTUDriver();
                ((IHTUDriver)driver).myIOCTL_GetHTCCertificate(ref iRetStatus);
            }
            catch (Exception exc)
            {
                MessageBox.Show("Register ComDll Exception:" + exc.ToString());
            }

            // With a zero status the XAML is not loaded, and the control fields stay null.
            if (iRetStatus != 0)
            {
                _InitializeComponent();

                uint uMode = this.ReadConfigMode();

                // A failed read returns 0, which falls in the Diag case: buttons 1 to 3 are
                // enabled and button5 is disabled. Zune mode reverses this. Any other value, such
                // as 2, sets only the label and leaves the buttons as the XAML defines them.
                switch (uMode)
                {
                    case DEFAULT_USB_MODE:
                    case USB_DIAGMODE:
                        textBlock3.Text = "Device in: Diag Mode";
                        button1.IsEnabled = true;
                        button2.IsEnabled = true;
                        button3.IsEnabled = true;
                        button5.IsEnabled = false;
                        break;
                    case USB_ZUNEMODE:
                        textBlock3.Text = "Device in: Zune Mode";
                        button1.IsEnabled = false;
                        button2.IsEnabled = false;
                        button3.IsEnabled = false;
                        button5.IsEnabled = true;
                        break;
                    default:
                        textBlock3.Text = "Device in:";
                        break;
                }
            }
        }

        /// <summary>
        /// The control fields are usable only after this runs, because FindName fills them once the
        /// XAML is loaded.
        /// </summary>
        public void _InitializeComponent()
        {
            if (this.contentLoaded)
            {
                return;
            }

            this.contentLoaded = true;
            Application.LoadComponent(this, new Uri("/USBModeSwitch;component/MainPage.xaml", UriKind.Relative));

            LayoutRoot = (Grid)FindName("LayoutRoot");
            TitleGrid = (Grid)FindName("TitleGrid");
            textBlockPageTitle = (TextBlock)FindName("textBlockPageTitle");
            textBlockListTitle = (TextBlock)FindName("textBlockListTitle");
            ContentGrid = (Grid)FindName("ContentGrid");
            button1 = (Button)FindName("button1");
            button2 = (Button)FindName("button2");
            textBlock1 = (TextBlock)FindName("textBlock1");
            textBlock2 = (TextBlock)FindName("textBlock2");
            button3 = (Button)FindName("button3");
            textBlock3 = (TextBlock)FindName("textBlock3");
            button5 = (Button)FindName("button5");
            textBlock5 = (TextBlock)FindName("textBlock5");
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            string path = "HKEY_LOCAL_MACHINE\\Drivers\\USB\\FunctionDrivers\\CompositeFN_QCOM";

            SetRegistry(path, "integer", "ProductID", "12699"); //CompositeFN_QCOM
            SetRegistry(path, "integer", "VendorID", "1478"); //CompositeFN_QCOM , DirectPort, RouterSerial

            // The registry values are written before Mode.USB_DRIVER_QC_COMPOSITE (1) is sent.
            ChangeMode(Mode.USB_DRIVER_QC_COMPOSITE);
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            ChangeMode(Mode.USB_DRIVER_ROUTER_SERIAL);
        }

        private void button3_Click(object sender, RoutedEventArgs e)
        {
            // Stores 8 and then resets. button5 does the same with 1.
            WriteConfigMode(USB_ZUNEMODE);
            ResetDevice();
        }

        private void button5_Click(object sender, RoutedEventArgs e)
        {
            WriteConfigMode(USB_DIAGMODE);
            ResetDevice();
        }

        /// <summary>
        /// Carry the value sent and the ref return slot shared by WriteConfigMode, ChangeMode and
        /// ResetDevice.
        /// </summary>
        UInt32 m_uModeStatus;
        UInt32 m_uRetCode;

        private uint ReadConfigMode()
        {
            uint uRetMode = 0;

            // Every MockDriver method registers the DLL again with this same GUID before creating
            // the object.
            ComBridge.RegisterComDll("COM_USBModeSwitch.dll", new Guid("6EDD7C0B-19E9-43EE-B0A9-96C924853CCD"));

            MockDriver driver = new MockDriver();
            try
            {
                ((IMockDriver)driver).ReadConfig_USBMode(ref uRetMode);
            }
            catch (Exception exc)
            {
                MessageBox.Show("ReadConfigMode() Exception:" + exc.ToString());
            }

            // Stays 0 when the COM call throws, and the constructor treats 0 like USB_DIAGMODE.
            return uRetMode;
        }

        private void ResetDevice()
        {
            ComBridge.RegisterComDll("COM_USBModeSwitch.dll", new Guid("6EDD7C0B-19E9-43EE-B0A9-96C924853CCD"));

            MockDriver driver = new MockDriver();
            try
            {
                ((IMockDriver)driver).ResetDevice(ref m_uRetCode);
            }
            catch (Exception exc)
            {
                MessageBox.Show("ResetDevice() Exception:" + exc.ToString());
            }
        }

        /// <summary>
        /// uMode is a USB_*MODE constant, not a Mode value.
        /// </summary>
        private void WriteConfigMode(int uMode)
        {
            ComBridge.RegisterComDll("COM_USBModeSwitch.dll", new Guid("6EDD7C0B-19E9-43EE-B0A9-96C924853CCD"));

            MockDriver driver = new MockDriver();
            try
            {
                this.m_uModeStatus = (uint)uMode;
                ((IMockDriver)driver).WriteConfig_USBMode(this.m_uModeStatus, ref this.m_uRetCode);
            }
            catch (Exception exc)
            {
                MessageBox.Show("WriteConfigMode() Exception:" + exc.ToString());
            }
        }

        /// <summary>
        /// Unlike the WriteConfigMode buttons, this sends the Mode number without resetting the
        /// device.
        /// </summary>
        private void ChangeMode(Mode uMode)
        {
            ComBridge.RegisterComDll("COM_USBModeSwitch.dll", new Guid("6EDD7C0B-19E9-43EE-B0A9-96C924853CCD"));

            MockDriver driver = new MockDriver();
            try
            {
                this.m_uModeStatus = (UInt32)uMode;
                ((IMockDriver)driver).Set_ModeStatus(this.m_uModeStatus, ref this.m_uRetCode);
            }
            catch (Exception exc)
            {
                MessageBox.Show("Set_ModeStatus() Exception:" + exc.ToString());
            }
        }
    }
}
