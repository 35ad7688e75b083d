/*
 * Static helpers shared by the service and its libraries: turning loose values into text or
 * numbers, formatting dates in one fixed invariant layout, locating the per-user data folder and
 * the install folder, starting processes, and flattening objects into string dictionaries.
 * AppDataFolder is per thread, so each request thread sees only the folder it set. When it is
 * unset, GetAppDataFolder falls back to the running account's own folder. RunCmd32 combines these
 * helpers: it finds the install folder, starts the diagnostic client, and decodes its key:::base64
 * lines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using WindowsRegistry;

namespace Util
{
    /// <summary>
    /// Shared helpers: value conversion, dates, folders and starting programs.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// The layout is month first, then day, then a 24-hour time. Formatting and the first parse
        /// attempt both use it with the invariant culture, so formatted text parses back to the
        /// same second.
        /// </summary>
        private const string DATE_FORMAT = "MM/dd/yyyy HH:mm:ss";
        private const string LORRILIA_REG_KEY_PATH = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\LORRILIA.exe";

        /// <summary>
        /// The calling user's application data folder for this thread; the service sets it per request.
        /// </summary>
        [ThreadStatic]
        public static string AppDataFolder;

        public static string GetValue(object value)
        {
            return value == null ? "" : value.ToString();
        }

        /// <summary>
        /// Empty text gives 0. Other text must be an integer in invariant form, so "12" gives 12,
        /// while "12.5" or "abc" throws FormatException.
        /// </summary>
        public static int GetValueInt(object value)
        {
            return value == null || GetValue(value) == "" ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Parses the value as a double and rounds it to a whole number, sending halves to the even
        /// neighbour. "2.5" gives 2, "3.5" gives 4 and "1.5E3" gives 1500. Unparsable text throws.
        /// </summary>
        public static long GetValueFloat(object value)
        {
            return value == null || GetValue(value) == "" ? 0 : Convert.ToInt64(Convert.ToDouble(value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// DateTime.MinValue stands for no date and formats as "". That empty text in turn parses
        /// back as null through ConvertToDateDefaultCulture.
        /// </summary>
        public static string GetFormattedDate(DateTime date)
        {
            return date == DateTime.MinValue ? "" : date.ToString(DATE_FORMAT, CultureInfo.InvariantCulture);
        }

        public static string GetFormattedDate(string date)
        {
            DateTime? value = ConvertToDateDefaultCulture(date);
            return value.HasValue ? GetFormattedDate(value.Value) : "";
        }

        /// <summary>
        /// Tries the fixed layout first, then any form the invariant culture accepts, such as ISO
        /// 8601. Null, empty, whitespace-only or unparsable text gives null instead of throwing.
        /// </summary>
        public static DateTime? ConvertToDateDefaultCulture(string date)
        {
            DateTime value;
            if (string.IsNullOrEmpty(date))
                return null;
            if (DateTime.TryParseExact(date.Trim(), DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out value)
                || DateTime.TryParse(date.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.None, out value))
                return value;
            return null;
        }

        public static string GetAppDataFolder()
        {
            // An empty AppDataFolder counts as unset, just like null.
            return string.IsNullOrEmpty(AppDataFolder) ? Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) : AppDataFolder;
        }

        /// <summary>
        /// The install folder from App Paths (64-bit view, then 32-bit); the running program's folder when absent.
        /// </summary>
        public static string GetLORRILIAPath()
        {
            string path = RegistryClass64.GetRegKey64(RegistryClass64.HKEY_LOCAL_MACHINE, LORRILIA_REG_KEY_PATH, "Path");
            if (path == "")
                path = RegistryClass64.GetRegKey32(RegistryClass64.HKEY_LOCAL_MACHINE, LORRILIA_REG_KEY_PATH, "Path");
            if (path == "")
                path = AppDomain.CurrentDomain.BaseDirectory;
            // Trailing separators are removed so the result can be joined with "\\name" or with
            // Path.Combine alike. BaseDirectory normally ends with one.
            return path.TrimEnd('\\', '/');
        }

        public static void RemoveLORRILIAAppDataFolder()
        {
            // Removes the LORRILIA folder and everything under it. If this thread never set
            // AppDataFolder, the folder removed is the running account's own.
            string folder = GetAppDataFolder() + "\\LORRILIA";
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        private static Process StartApplication(string fileName, string arguments, bool redirect)
        {
            ProcessStartInfo info = new ProcessStartInfo(fileName, arguments ?? "");
            // Shell execution is off, which standard-output redirection requires. fileName must
            // therefore name an executable, not a document.
            info.UseShellExecute = false;
            info.RedirectStandardOutput = redirect;
            return Process.Start(info);
        }

        public static void RunApplication(string fileName, string arguments, bool wait)
        {
            // Disposing releases only the process handle; when wait is false the child keeps
            // running.
            using (Process process = StartApplication(fileName, arguments, false))
            {
                if (wait)
                    process.WaitForExit();
            }
        }

        public static int RunApplicationReturnCode(string fileName, string arguments, bool wait)
        {
            using (Process process = StartApplication(fileName, arguments, false))
            {
                // Without waiting there is no exit code yet, so 0 is returned.
                if (!wait)
                    return 0;
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        public static string RunApplicationAndGetOutput(string fileName, string arguments)
        {
            using (Process process = StartApplication(fileName, arguments, true))
            {
                // All output is read before waiting. Waiting first could block for good once the
                // child fills the pipe buffer.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        /// <summary>
        /// Runs "command method" in a separate LORRILIAServiceDiag client, as the 32-bit program would
        /// (there is no 32-bit runtime here), and returns its answer as key:value lines.
        /// </summary>
        public static string RunCmd32(string command, string method)
        {
            StringBuilder output = new StringBuilder();
            // A port of its own, so that this proxy is not the shared port-0 instance.
            System.Net.Sockets.TcpListener free = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            // Binding port 0 makes the system choose a free loopback port. The listener is stopped
            // straight away so the proxy can bind that same port.
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            using (SocketProxy proxy = SocketProxy.getInstance(port))
            using (ManualResetEvent connected = new ManualResetEvent(false))
            {
                // The handler is attached before ServerStart so that the event is already hooked
                // when the client connects.
                proxy.ServerConnected += delegate { connected.Set(); };
                proxy.ServerStart();
                // The client receives the port as its argument. It is started without waiting
                // because it must keep running while this method talks to it.
                RunApplication(Path.Combine(GetLORRILIAPath(), "LORRILIAServiceDiag.exe"), "client " + port, false);
                // Blocks with no timeout until the client connects.
                connected.WaitOne();
                proxy.WriteLine(command + method);
                string line;
                // Reads until RETURN or the end of the stream. Each key:::base64 line is decoded
                // from UTF-8 and rewritten as key:value, so "Name:::QUI=" becomes "Name:AB". Lines
                // without ":::", or that start with it, are dropped.
                while ((line = proxy.ReadLine()) != null && line != "RETURN")
                {
                    int separator = line.IndexOf(":::");
                    if (separator > 0)
                        output.AppendLine(line.Substring(0, separator) + ":" + Encoding.UTF8.GetString(Convert.FromBase64String(line.Substring(separator + 3))));
                }
                proxy.WriteLine("EXIT");
            }
            return output.ToString();
        }

        /// <summary>
        /// One dictionary per item: each public field's and property's name and its value as a string.
        /// An object or a list inside an item is added member by member, as "Alert.Title" or
        /// "LogicalDisks.0.Caption".
        /// </summary>
        public static List<Dictionary<string, string>> ConvertToListDictionary<T>(IEnumerable<T> items)
        {
            List<Dictionary<string, string>> result = new List<Dictionary<string, string>>();
            // A null input gives an empty list, not null.
            if (items == null)
                return result;
            foreach (T item in items)
            {
                Dictionary<string, string> properties = new Dictionary<string, string>();
                AddMembers(properties, "", item);
                result.Add(properties);
            }
            return result;
        }

        private static void AddMembers(Dictionary<string, string> properties, string prefix, object item)
        {
            if (item == null)
                return;
            // Public instance fields are read first, then public properties. Indexers are skipped
            // because they need arguments. A null item adds nothing.
            foreach (FieldInfo field in item.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                AddValue(properties, prefix + field.Name, field.GetValue(item));
            foreach (PropertyInfo property in item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                if (property.GetIndexParameters().Length == 0)
                    AddValue(properties, prefix + property.Name, property.GetValue(item, null));
        }

        private static void AddValue(Dictionary<string, string> properties, string key, object value)
        {
            // Strings count as plain values although they are enumerable. A collection adds one
            // entry per element, keyed by its zero-based index, and an empty one adds nothing. A
            // null value stores the bare key with "". Structs such as a DateTime inside a
            // DateTime? are not expanded; they are stored via ToString in the current culture, not
            // in DATE_FORMAT. A key reached twice keeps the later value.
            if (value is IEnumerable && !(value is string))
            {
                int index = 0;
                foreach (object element in (IEnumerable)value)
                    AddValue(properties, key + "." + index++, element);
            }
            else if (value != null && value.GetType().IsClass && !(value is string))
                AddMembers(properties, key + ".", value);
            else
                properties[key] = GetValue(value);
        }

        public static double ConvertBytesToMegabytes(long bytes)
        {
            // Divides in float, which keeps about seven significant digits, before widening to
            // double. 1048576 bytes gives 1.0.
            return bytes / 1024f / 1024f;
        }

        public static decimal ConvertBytesToGigabytes(decimal value)
        {
            // Divides by 1024 once, so the result is in gigabytes only when the value is in
            // megabytes: 2048 gives 2.
            return value / 1024;
        }

        public static byte[] GetStringEncode(string value)
        {
            // Null becomes an empty byte array, so a null value encodes as an empty base64 string.
            return Encoding.UTF8.GetBytes(value ?? "");
        }

        public static string ConvertToBase64(byte[] value)
        {
            return Convert.ToBase64String(value);
        }
    }
}
