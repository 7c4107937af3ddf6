/*
 * Creates the application and loads its XAML once. Any unhandled exception breaks into an attached
 * debugger or, when no debugger is attached, is shown in a message box with its stack trace.
 */
namespace USBModeSwitch
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Shell;

    public partial class App : Application
    {
        private bool contentLoaded;

        public App()
        {
            this.UnhandledException += this.Application_UnhandledException;

            this._InitializeComponent();
        }

        public void _InitializeComponent()
        {
            if (!this.contentLoaded)
            {
                this.contentLoaded = true;
                Application.LoadComponent(this, new Uri("/USBModeSwitch;component/App.xaml", UriKind.Relative));
            }
        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
            else
            {
                // Marking the exception handled keeps the application running after the message is
                // shown.
                e.Handled = true;

                MessageBox.Show(e.ExceptionObject.Message + Environment.NewLine + e.ExceptionObject.StackTrace, "Error", MessageBoxButton.OK);
            }
        }
    }
}
