/*
 * Starts the USB mode form unless another instance has already taken the signal of a shared named
 * event, then runs the form's message loop.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace USBModeSwitch
{
    static class Program
    {
        // 导入内核DLL，创建和等待处理
        [DllImport("coredll.dll")]
        public static extern IntPtr CreateEvent(IntPtr lpEventAttributes, [MarshalAs(UnmanagedType.Bool)]bool bManualReset, [MarshalAs(UnmanagedType.Bool)] bool bInitialState, [MarshalAs(UnmanagedType.LPWStr)] String lpName);

        [DllImport("coredll.dll", SetLastError = true)]
        public static extern int WaitForSingleObject(IntPtr Handle, int Wait);

        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [MTAThread]
        static void Main()
        {
            IntPtr startEvent;

            startEvent = CreateEvent(IntPtr.Zero, false, true, "USBModeSwitch"); 
            // The event auto-resets, so a zero-timeout wait returns 0 only while no earlier
            // instance has taken the signal; later starts get a non-zero result and exit.
            if (WaitForSingleObject(startEvent, 0) != 0)
            {
                return;
            }
            Application.Run(new USBModeSwitch());
           
        }
    }
}
