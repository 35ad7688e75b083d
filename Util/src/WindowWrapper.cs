using System;
using System.Diagnostics;
using System.IO;

namespace WindowWrapper
{
    public class WindowWrapperClass
    {
        public static class NativeMethods
        {
            /// <summary>
            /// Whether a process has a main window with this title. No window manager is called
            /// here, so nothing is brought to the front.
            /// </summary>
            public static bool FocusWindow(string windowTitle)
            {
                foreach (Process process in Process.GetProcesses())
                {
                    try
                    {
                        if (process.MainWindowTitle == windowTitle)
                            return true;
                    }
                    catch (InvalidOperationException) { }
                }
                return false;
            }

            /// <summary>
            /// Whether the program named by the (possibly quoted) command line is running.
            /// </summary>
            public static bool WaitProcessExe(string command)
            {
                string name = Path.GetFileNameWithoutExtension(command.Trim().Trim('"').Replace('\\', '/'));
                return Process.GetProcessesByName(name).Length > 0;
            }
        }
    }
}
