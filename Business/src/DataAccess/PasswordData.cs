using System;
using System.Runtime.InteropServices;
using Business.DataAccess.Interfaces;
using Microsoft.Win32;

namespace Business.DataAccess
{
    /// <summary>
    /// The current user's screen-saver settings (HKCU Control Panel\Desktop, where Windows keeps
    /// them as the text "1" or "0") and the logon calls that test for an empty password.
    /// </summary>
    public class PasswordData : Data, IPasswordData
    {
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, out IntPtr phToken);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// Whether resuming from the screen saver asks for the password.
        /// </summary>
        public bool GetScreenSaverActiveSecure()
        {
            return GetDesktopValue("ScreenSaverIsSecure");
        }

        public bool GetScreenSaverActive()
        {
            return GetDesktopValue("ScreenSaveActive");
        }

        private static bool GetDesktopValue(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Control Panel\Desktop"))
                return key != null && Convert.ToString(key.GetValue(name)) == "1";
        }
    }
}
