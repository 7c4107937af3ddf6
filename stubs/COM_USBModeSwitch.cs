// Stand-in for COM_USBModeSwitch.dll, the phone's USB driver, whose COM classes MainPage creates
// and casts to IHTUDriver and IMockDriver. There is no COM here, so they are plain classes that
// implement those interfaces. MockDriver keeps the configured USB mode in the file MockDriver.mode
// in the working directory (no file reads as 0); a read or write of it that fails throws, as a
// failed driver call does.
namespace USBModeSwitch
{
    using System;
    using System.IO;

    internal class HTUDriver : IHTUDriver
    {
        public void myIOCTL_GetHTCCertificate(ref int iRetStatus)
        {
            iRetStatus = 1;
        }
    }

    internal class MockDriver : IMockDriver
    {
        const string ModeFile = "MockDriver.mode";

        public void Set_ModeStatus(UInt32 iMode, ref UInt32 uRetCode)
        {
            Console.WriteLine("Set_ModeStatus: mode status " + iMode);
            uRetCode = 0;
        }

        public void WriteConfig_USBMode(UInt32 iMode, ref UInt32 uRetCode)
        {
            File.WriteAllText(ModeFile, iMode.ToString());
            uRetCode = 0;
        }

        public void ReadConfig_USBMode(ref UInt32 uRetMode)
        {
            uRetMode = File.Exists(ModeFile) ? UInt32.Parse(File.ReadAllText(ModeFile)) : 0;
        }

        public void ResetDevice(ref UInt32 uRetCode)
        {
            Console.WriteLine("ResetDevice: the device resets");
            uRetCode = 0;
        }
    }
}
