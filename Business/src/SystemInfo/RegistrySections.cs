namespace Business.SystemInfo
{
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Win32;

    /// <summary>
    /// The programs in the uninstall keys, the native ones and the 32-bit ones under Wow6432Node
    /// (read from the 64-bit process). A subkey without a DisplayName is not a program.
    /// </summary>
    public static class InstalledPrograms
    {
        private const string UNINSTALL = @"Microsoft\Windows\CurrentVersion\Uninstall";

        public static List<Dictionary<string, string>> GetInstalledPrograms()
        {
            IEnumerable<RegistryKey> programs = Rows.SubKeys(@"SOFTWARE\" + UNINSTALL).Concat(Rows.SubKeys(@"SOFTWARE\Wow6432Node\" + UNINSTALL))
                .Where(key => key.GetValue("DisplayName") != null);
            return Rows.Of(programs, (key, field) => key.GetValue(field), "DisplayName", "DisplayVersion", "Publisher", "InstallDate");
        }
    }

    /// <summary>
    /// The browsers registered under Clients\StartMenuInternet: Name is the key's default value,
    /// Path the program its shell\open\command starts.
    /// </summary>
    public static class WebBrowsers
    {
        public static List<Dictionary<string, string>> GetWebBrowsers()
        {
            return Rows.Of(Rows.SubKeys(@"SOFTWARE\Clients\StartMenuInternet"),
                (key, field) => field == "Name" ? key.GetValue("") : Util.Util.GetValue(key.OpenSubKey(@"shell\open\command")?.GetValue("")).Trim('"'),
                "Name", "Path");
        }
    }
}
