/*
 * Drives the phone page end to end through PhoneStart.Run, on top of the stub driver and registry,
 * and checks what reaches standard output, the mode file and the registry. Each test gets a fresh
 * instance. Its constructor removes the mode file and captures Console output in a StringWriter,
 * which Dispose gives back. Start seeds the file, feeds the taps as lines and returns the whole
 * capture. Lines splits that capture so a test can ask for one exact line.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Win32;
using Xunit;

namespace USBModeSwitch.Tests
{
    public class PhoneTests : IDisposable
    {
        const string DriverFile = "MockDriver.mode";
        const string TestKey = @"Software\USBModeSwitch.Tests";

        readonly TextWriter console = Console.Out;
        readonly StringWriter output = new StringWriter();

        public PhoneTests()
        {
            // A failing-driver test leaves a directory under the mode file's name, so that
            // directory is removed before the file.
            if (Directory.Exists(DriverFile)) Directory.Delete(DriverFile);
            File.Delete(DriverFile);
            Console.SetOut(output);
        }

        public void Dispose()
        {
            Console.SetOut(console);
        }

        // Starts the page with the driver file holding the given mode (none when null), taps the
        // given buttons and returns what the start printed.
        string Start(string mode, params string[] taps)
        {
            if (mode != null) File.WriteAllText(DriverFile, mode);
            PhoneStart.Run(new StringReader(string.Join("\n", taps)));
            return output.ToString();
        }

        [Fact]
        public void App_shows_the_page_that_its_frame_names()
        {
            Assert.Equal("/MainPage.xaml", ((PhoneApplicationFrame)new App().RootVisual).Source.OriginalString);
            Assert.StartsWith("USB MODE SWITCH" + Environment.NewLine + "usb mode" + Environment.NewLine + "Device in:", Start(null));
        }

        [Fact]
        public void An_uncaught_exception_is_shown_and_handled()
        {
            Exception thrown;
            // The exception is thrown and caught so that it carries a stack trace, which the
            // handler prints after the message as lines beginning with two spaces and at.
            try { throw new InvalidOperationException("boom"); }
            catch (Exception e) { thrown = e; }
            Assert.True(new App().OnUnhandledException(thrown));
            Assert.StartsWith("Error: boom" + Environment.NewLine + "  at ", output.ToString());
        }

        [Fact]
        public void A_certified_page_loads_its_controls()
        {
            var page = new MainPage();
            // Every private field of an element type must have been filled when the page loaded;
            // the stub HTUDriver reports a status of 1.
            foreach (FieldInfo field in typeof(MainPage).GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
                if (typeof(FrameworkElement).IsAssignableFrom(field.FieldType))
                    Assert.True(field.GetValue(page) != null, field.Name);
            Assert.Equal("Diag and modem", page.textBlock1.Text);
        }

        /// <summary>
        /// With mode 1 only Diag Mode is disabled, with 8 the other three buttons are, and with 2
        /// the Device in: line stands alone and every button stays enabled.
        /// </summary>
        [Theory]
        [InlineData("1", "Device in: Diag Mode", "[Composite]", "[Router Serial]", "[Zune Mode]", "[Diag Mode] disabled")]
        [InlineData("8", "Device in: Zune Mode", "[Composite] disabled", "[Router Serial] disabled", "[Zune Mode] disabled", "[Diag Mode]")]
        [InlineData("2", "Device in:", "[Composite]", "[Router Serial]", "[Zune Mode]", "[Diag Mode]")]
        public void The_page_shows_the_configured_mode(string mode, params string[] shown)
        {
            string[] lines = Lines(Start(mode));
            foreach (string line in shown)
                Assert.Contains(line, lines);
        }

        [Fact]
        public void Composite_writes_the_IDs_then_sets_mode_status_1()
        {
            // Registry values outlive a run, so both IDs are removed first; the values read back
            // below can then only come from the Composite tap.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Drivers\USB\FunctionDrivers\CompositeFN_QCOM"))
            {
                key.DeleteValue("ProductID", false);
                key.DeleteValue("VendorID", false);
            }
            Assert.Contains("Set_ModeStatus: mode status 1", Lines(Start(null, "Composite")));
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Drivers\USB\FunctionDrivers\CompositeFN_QCOM"))
            {
                Assert.Equal(12699, key.GetValue("ProductID"));
                Assert.Equal(1478, key.GetValue("VendorID"));
            }
        }

        [Fact]
        public void Router_Serial_sets_mode_status_4_without_a_reset()
        {
            string shown = Start(null, "Router Serial");
            Assert.Contains("Set_ModeStatus: mode status 4", Lines(shown));
            Assert.DoesNotContain("ResetDevice", shown);
        }

        [Fact]
        public void Zune_Mode_writes_8_then_resets()
        {
            Assert.Contains("ResetDevice: the device resets", Lines(Start(null, "Zune Mode")));
            Assert.Equal("8", File.ReadAllText(DriverFile));
        }

        [Fact]
        public void Diag_Mode_writes_1_then_resets()
        {
            // Starting from 8 shows that the tap itself writes the 1.
            Assert.Contains("ResetDevice: the device resets", Lines(Start("8", "Diag Mode")));
            Assert.Equal("1", File.ReadAllText(DriverFile));
        }

        /// <summary>
        /// Only the exact upper-case prefixes pick LocalMachine, so hklm lands in CurrentUser, and
        /// any type other than integer stores a string. 4294967295 is uint.MaxValue, which
        /// HTCRegistry's unchecked cast stores as the DWORD -1.
        /// </summary>
        [Theory]
        [InlineData(@"HKLM\Software\USBModeSwitch.Tests", "integer", "4294967295", "LocalMachine", -1)]
        [InlineData(@"HKEY_LOCAL_MACHINE\Software\USBModeSwitch.Tests", "string", "12", "LocalMachine", "12")]
        [InlineData(@"HKCU\Software\USBModeSwitch.Tests", "integer", "7", "CurrentUser", 7)]
        [InlineData(@"hklm\Software\USBModeSwitch.Tests", "text", "x", "CurrentUser", "x")]
        public void SetRegistry_splits_the_path_picks_the_hive_and_the_type(string path, string type, string data, string hive, object stored)
        {
            RegistryKey root = hive == "LocalMachine" ? Registry.LocalMachine : Registry.CurrentUser;
            // Clearing the test key first means the value read back was written by this call.
            root.DeleteSubKeyTree(TestKey, false);
            SetRegistry(path, type, data);
            using (RegistryKey key = root.OpenSubKey(TestKey))
                Assert.Equal(stored, key.GetValue("Value"));
        }

        [Fact]
        public void SetRegistry_throws_on_bad_integer_data()
        {
            // The integer data -1 makes the call throw OverflowException.
            Assert.Throws<OverflowException>(() => SetRegistry(@"HKCU\" + TestKey, "integer", "-1"));
        }

        [Fact]
        public void A_failing_driver_call_is_shown_and_the_page_goes_on()
        {
            // Text that is no number makes the stub's parse throw on the first read; the page
            // prints that exception first and still shows Diag Mode.
            string[] lines = Lines(Start("not a mode"));
            Assert.StartsWith("ReadConfigMode() Exception:", lines[0]);
            Assert.Contains("Device in: Diag Mode", lines);
            File.Delete(DriverFile);
            // A directory under the mode file's name makes the write fail, yet the Zune tap still
            // goes on to reset the device.
            Directory.CreateDirectory(DriverFile);
            lines = Lines(Start(null, "Zune Mode"));
            Assert.Contains(lines, line => line.StartsWith("WriteConfigMode() Exception:"));
            Assert.Contains("ResetDevice: the device resets", lines);
        }

        static void SetRegistry(string path, string type, string data)
        {
            // Binds MainPage's SetRegistry by name on a new page; Value is the value name that the
            // theory reads back.
            var setRegistry = (Action<string, string, string, string>)Delegate.CreateDelegate(typeof(Action<string, string, string, string>), new MainPage(), "SetRegistry");
            setRegistry(path, type, "Value", data);
        }

        static string[] Lines(string text) => text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
    }
}
