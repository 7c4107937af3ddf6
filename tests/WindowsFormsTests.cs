/*
 * Drives the Windows Forms USBModeSwitch dialog in-process, and starts the program twice under
 * mono to check that only one copy runs. Show seeds the device file and shows the form, while a
 * timer closes each message box and records its text. Box, Click and Checked read and click the
 * three check boxes. Parallelization is off for the whole assembly, so no two tests use the
 * console, the files or the registry at the same time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace USBModeSwitch.Tests
{
    public class WindowsFormsTests : IDisposable
    {
        const string DeviceFile = "DeviceAPI.mode";

        readonly USBModeSwitch form = new USBModeSwitch();
        readonly List<string> messages = new List<string>();
        /// <summary>
        /// A Windows Forms timer ticks on the UI thread, so it still fires while a modal message
        /// box runs its own loop.
        /// </summary>
        readonly Timer timer = new Timer { Interval = 50 };

        public void Dispose()
        {
            timer.Dispose();
            form.Dispose();
        }

        // Shows the form with the device file holding the given text (none when null), and closes
        // each message box that it opens, noting its text.
        void Show(string device)
        {
            // A directory left by the refused-write test is removed first.
            if (Directory.Exists(DeviceFile)) Directory.Delete(DeviceFile);
            File.Delete(DeviceFile);
            if (device != null) File.WriteAllText(DeviceFile, device);
            timer.Enabled = true;
            timer.Tick += (s, e) =>
            {
                foreach (Form open in Application.OpenForms)
                    if (open != form)
                    {
                        // Any open form other than the dialog is taken as a message box; its
                        // private msgbox_text field is read before it closes.
                        messages.Add((string)open.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(open));
                        open.Close();
                        break;
                    }
            };
            form.Show();
        }

        CheckBox Box(string name) => (CheckBox)form.Controls[name];

        /// <summary>
        /// Invokes the protected OnClick through reflection, as a click would, without a mouse.
        /// </summary>
        void Click(string name) => typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form.Controls[name], new object[] { EventArgs.Empty });

        /// <summary>
        /// Names of the checked boxes in a fixed order, comma-joined; empty when none is checked.
        /// </summary>
        string Checked() => string.Join(",", new[] { "checkBoxTF", "checkBoxFlash", "checkBoxAC" }.Where(n => Box(n).Checked));

        [Fact]
        public void A_second_copy_exits_at_once()
        {
            string exe = typeof(USBModeSwitch).Assembly.Location;
            using (Process first = Process.Start("mono", exe))
            {
                try
                {
                    // The first copy must still be running after five seconds, the second must
                    // exit on its own, and the first must outlive it.
                    Assert.False(first.WaitForExit(5000));
                    using (Process second = Process.Start("mono", exe))
                        Assert.True(second.WaitForExit(30000));
                    Assert.False(first.HasExited);
                }
                finally
                {
                    first.Kill();
                }
            }
        }

        /// <summary>
        /// Device text 4 matches no box, so none is checked.
        /// </summary>
        [Theory]
        [InlineData("1", "checkBoxTF")]
        [InlineData("2", "checkBoxFlash")]
        [InlineData("3", "checkBoxAC")]
        [InlineData("4", "")]
        public void Load_checks_the_devices_mode(string device, string box)
        {
            Show(device);
            Assert.Equal(box, Checked());
        }

        [Fact]
        public void A_click_checks_one_box_and_a_checked_box_stays_checked()
        {
            Show("1");
            Click("checkBoxFlash");
            Assert.Equal("checkBoxFlash", Checked());
            Click("checkBoxFlash");
            Assert.Equal("checkBoxFlash", Checked());
        }

        [Fact]
        public void OK_applies_a_new_choice_and_closes()
        {
            Show("2");
            Click("checkBoxTF");
            ((Button)form.Controls["button1"]).PerformClick();
            Assert.Equal("1", File.ReadAllText(DeviceFile).Trim());
            Assert.True(form.IsDisposed);
            Assert.Empty(messages);
        }

        [Fact]
        public void A_refused_write_says_so_and_stays_open()
        {
            Show("2");
            File.Delete(DeviceFile);
            // The file was read on load and is now a directory, so saving fails.
            Directory.CreateDirectory(DeviceFile);
            Click("checkBoxAC");
            ((Button)form.Controls["button1"]).PerformClick();
            Assert.Equal(new[] { "Saving failed!" }, messages);
            Assert.False(form.IsDisposed);
        }

        [Fact]
        public void OK_without_a_new_choice_closes_without_the_device()
        {
            // Text that any write would replace shows that OK without a new choice leaves the file
            // untouched.
            Show("2 as the test left it");
            ((Button)form.Controls["button1"]).PerformClick();
            Assert.Equal("2 as the test left it", File.ReadAllText(DeviceFile));
            Assert.True(form.IsDisposed);
        }
    }
}
