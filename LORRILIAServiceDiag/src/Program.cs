/*
 * Runs as a two-process relay over a loopback socket. With no "client" argument it starts a server
 * proxy, relaunches its own executable with the runas verb and "client <port>", waits for the
 * connection, then forwards each console line to the client and prints every line read back. In
 * client mode it reads lines, splits each into words and runs it on its own thread, either
 * stopping the active diagnostic on "A" or invoking a RenvoVel class method by reflection and
 * writing its key/value result back, ended by "RETURN". The static proxy and the clientConnected
 * flag are the state shared between these methods.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.ComponentModel;
using System.Diagnostics;
using RenvoVel;
using Microsoft.Win32;

namespace LORRILIAServiceDiag
{
    using Util;
    public class Program
    {
        /// <summary>
        /// Gets the IP end point.
        /// </summary>
        public static IPEndPoint IP_END_POINT => new IPEndPoint(IPAddress.Parse("127.0.0.1"), 0);
        /// <summary>
        /// Holds the server proxy in server mode and the client proxy in client mode;
        /// SendFormattedOutput writes its answers through whichever one is set.
        /// </summary>
        static SocketProxy proxy;
        /// <summary>
        /// Set only by proxy_ServerConnected; server_main polls it before it starts relaying
        /// console input.
        /// </summary>
        static bool clientConnected = false;

        /// <summary>
        /// Gets the end point.
        /// </summary>
        /// <param name="port">The port.</param>
        /// <returns></returns>
        public static IPEndPoint GetEndPoint(string port)
        {
            return new IPEndPoint(IPAddress.Parse("127.0.0.1"), Convert.ToInt32(port));
        }

        /// <summary>
        /// Mains the specified args.
        /// </summary>
        /// <param name="args">The args.</param>
        static void Main(string[] args)
        {
            Logger logger = Logger.getInstance();
            logger.info("Init", "RenvoVel", args);

            try
            {
                // An empty or missing first argument selects server mode.
                var mode = string.Empty;

                if (args != null && args.Length > 0)
                    mode = args[0];

                // The comparison is exact and case-sensitive; "client" without a port makes
                // args[1] throw, which lands in the catch below.
                if (mode == "client")
                    client_main(args[1]);
                else
                    server_main();
            }
            catch (Exception ex)
            {
                ErrorHandler.getInstance().handle(ex);

                // The list includes this process when its name matches, so the loop can end it
                // before the exit log below runs.
                Process[] procs = Process.GetProcessesByName("LORRILIAServiceDiag");
                foreach (Process proc in procs)
                {
                    proc.Kill();
                }
            }
 
            Logger loggerExit = Logger.getInstance();
            loggerExit.info("End", "RenvoVel", args);
        }

        /// <summary>
        /// Kills the old processes.
        /// </summary>
        static void KillOldProcesses()
        {
            try
            {
                var processes = Process.GetProcessesByName("LORRILIAServiceDiag");

                var currentProcess = Process.GetCurrentProcess();

                // Processes named cli are ended before the older relays.
                var processesCliRemoteTool = Process.GetProcessesByName("cli");
                foreach (Process proc in processesCliRemoteTool)
                {
                    proc.Kill();
                }

                foreach (var proc in processes)
                {
                    // The current process is skipped so the new relay survives the cleanup.
                    if (!proc.Id.Equals(currentProcess.Id))
                    {
                        proc.Kill();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Servers the main.
        /// </summary>
        static void server_main()
        {
            KillOldProcesses();

            var location = Assembly.GetExecutingAssembly().Location;

            ProcessStartInfo startInfo = new ProcessStartInfo();

            startInfo.FileName = location;
            // The runas verb asks Windows for elevation when starting the client copy.
            startInfo.Verb = "runas";
            startInfo.CreateNoWindow = false;
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;

            proxy = SocketProxy.getInstance(IP_END_POINT);
            // The handler is attached before ServerStart so a connection made right after start is
            // not missed.
            proxy.ServerConnected += proxy_ServerConnected;
            proxy.ServerStart();

            var currentPort = proxy.GetCurrentPort();

            // With port 50321 this gives "client 50321", which Main routes to client_main with
            // "50321" as the port.
            startInfo.Arguments = string.Format("client {0}", currentPort);

            try
            {
                // The handle is disposed at once; the started client keeps running on its own.
                using (Process process = Process.Start(startInfo)) { }
            }
            catch (Win32Exception ex)
            {
                // Reached when the start fails, for example when elevation is declined, and the
                // relay exits with -1.
                ErrorHandler.getInstance().handle(ex);

                System.Environment.Exit(-1);
            }
            Logger logger = Logger.getInstance();
            logger.info("Waiting for clientConnected = true.");
            // Spins with Sleep(0) until the connection handler sets the flag; if no client
            // connects, it waits here forever.
            while (!clientConnected)
                Thread.Sleep(0);

            logger = Logger.getInstance();
            logger.info("ClientConnected is now true.");
            // Adding event listeners
            SystemEvents.PowerModeChanged += delegate (Object obj, PowerModeChangedEventArgs e)
            {
                // Method on suspend mode
                if (e.Mode == Microsoft.Win32.PowerModes.Suspend)
                {
                    // "A" is the word HandleInput treats as the emergency stop of the running
                    // diagnostic.
                    proxy.WriteLine("A");
                }
            };

            while (true)
            {
                var command = Console.ReadLine();
                // End of input: nothing more to relay; answers still arrive on the relay thread.
                if (command == null)
                    break;
                // EXIT is forwarded before the local shutdown so the client can close its side
                // first.
                proxy.WriteLine(command);

                if (command == "EXIT")
                {
                    proxy.ServerStop();

                    Process currentProcess = Process.GetCurrentProcess();
                    Process[] processes = Process.GetProcessesByName("LORRILIAServiceDiag");

                    foreach (var proc in processes)
                    {
                        if (proc.Id != currentProcess.Id)
                        {
                            proc.Kill();
                        }
                    }

                    // Ending this process also ends the read loop, so the loop never continues
                    // after EXIT.
                    currentProcess.Kill();
                }
            }
        }

        /// <summary>
        /// Proxies the server connected.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        static void proxy_ServerConnected(object sender, EventArgs e)
        {
            // The flag is set before the endless read loop, since this handler never returns.
            Logger.getInstance().info("Setting clientConnected to true.");
            clientConnected = true;
            while (true)
            {
                var readData = proxy.ReadLine();
                // Empty or null reads are dropped rather than printed as blank lines.
                if (!string.IsNullOrEmpty(readData)) Console.WriteLine(readData);
            }
        }

        /// <summary>
        /// Clients the main.
        /// </summary>
        /// <param name="port">The port.</param>
        static void client_main(string port)
        {
            // Started by the relay, the client shares its console here (on Windows it has its own,
            // hidden): its own lines go to standard error, so standard output carries each answer once.
            Console.SetOut(Console.Error);
            // The port is the one the server passed on the command line.
            proxy = SocketProxy.getInstance(GetEndPoint(port));
            proxy.ClientConnect();
            Logger logger = Logger.getInstance();
            logger.info("Client: Conected to server proxy.");

            // update connection data...
            SocketProxy.CURRENT_HW_SCAN_ENDPOINT = GetEndPoint(port);

            try
            {
                while (true)
                {
                    logger = Logger.getInstance();
                    logger.info($"Client reading proxy");
                    // Any exception thrown here or later in the loop ends the client through the
                    // catch below.
                    var data = proxy.ReadLine();
                    logger = Logger.getInstance();
                    logger.info($"Client read proxy data: {data}");

                    // Exact, case-sensitive match; any other text, including "exit", is parsed as
                    // a command.
                    if (data == "EXIT")
                    {
                        proxy.ClientClose();
                        break;
                    }

                    // A null line makes IndexOf throw, which closes the client through the catch.
                    var commands = ParseDiagParameters(data);
                    // Returns at once because the command runs on its own thread, so the loop can
                    // still receive "A" during a long diagnostic.
                    HandleInput(commands);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.getInstance().handle(ex);
                proxy.ClientClose();
            }
        }

        /// <summary>
        /// Parses the diag parameters.
        /// </summary>
        /// <param name="inputString">The input string.</param>
        /// <returns></returns>
        static string[] ParseDiagParameters(string inputString)
        {
            string[] parameters = null;

            var tempString = inputString;
            var param = string.Empty;

            List<string> parameterList = null;

            // Everything from the first quote onward becomes one final argument with every quote
            // removed.
            var index = inputString.IndexOf('"');

            if (index != -1)
            {
                tempString = inputString.Substring(0, index);
                param = inputString.Substring(index);

                // For x Sys Run "a b" the quote is at index 10, the prefix "x Sys Run " yields x,
                // Sys, Run, and the tail yields "a b".
                parameterList = new List<string>(tempString.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries));
                parameterList.Add(param.Replace("\"", ""));

                parameters = parameterList.ToArray();
            }
            else
            {
                // Without quotes the split keeps empty entries, so "x  Sys" gives "x", "", "Sys".
                parameters = tempString.Split(' ');
            }

            return parameters;
        }

        /// <summary>
        /// Handles the input.
        /// </summary>
        /// <param name="args">The args.</param>
        static void HandleInput(string[] args)
        {
            ThreadStart ts = delegate ()
            {
                if (args.Length > 0)
                {
                    // [Emergency Stop procedure] : a quick way to stop a manually
                    // started HW diagnostic is to stop the LORRILIA process...
                    if (!string.IsNullOrEmpty(args[0]) && args[0].ToUpper() == "A")
                    {
                        // to stop, the current active DiagController must tryStop active diag
                        RenvoVel.DiagController.TryStopDiag();
                    }
                    else
                    {
                        try
                        {
                            // args[0] is not used by CallMethod; args[1] names the class and
                            // args[2] the method.
                            CallMethod("RenvoVel", args);
                        }
                        catch (Exception ex)
                        {
                            ErrorHandler.getInstance().handle(ex);
                            // In client mode this console line goes to standard error, as set at
                            // the start of client_main.
                            Console.WriteLine("ERRO:::" + ex.Message);
                            // The server gets the failure as an answer, so it does not wait for one.
                            SendFormattedOutput(new List<Dictionary<string, string>> { new Dictionary<string, string> { { "ERRO", ex.Message } } }, true);
                        }
                    }
                }
                else
                {
                    Console.WriteLine("ERRO:::No args was passed.");
                }
            };

            // One new thread per command; the caller does not wait for it to finish.
            Thread thread = new Thread(ts);
            thread.Start();
        }

        /// <summary>
        /// Calls the method.
        /// </summary>
        /// <param name="namespaceName">Name of the namespace.</param>
        /// <param name="args">The arguments.</param>
        public static void CallMethod(string namespaceName, string[] args)
        {
            List<Dictionary<string, string>> result = null;
            // Fewer than three words throw here, which HandleInput reports back as an ERRO answer.
            var className = args[1];
            var methodName = args[2];


            List<object> methodArgs = new List<object>();
            // Every word after the method name is passed on as a string argument.
            for (int i = 3; i < args.Length; i++)
            {
                methodArgs.Add(args[i]);
            }
            result = Lib.InvokeMethod(namespaceName, className, methodName, methodArgs.ToArray());

            SendFormattedOutput(result, true);
        }

        /// <summary>
        /// Sends the formatted output.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="encoded">if set to <c>true</c> [encoded].</param>
        static void SendFormattedOutput(List<Dictionary<string, string>> result, bool encoded)
        {
            // Each entry becomes one "Key:::value" line, in list order and then entry order.
            var output = new StringBuilder();

            if (result != null)
            {
                foreach (var part in result)
                {
                    foreach (var entry in part)
                    {
                        // Only the value is encoded; the key and the ":::" separator stay plain.
                        if (encoded)
                            output.AppendLine(String.Format("{0}:::{1}", entry.Key, Util.ConvertToBase64(Util.GetStringEncode(entry.Value))));
                        else
                            output.AppendLine(String.Format("{0}:::{1}", entry.Key, entry.Value));                            
                    }
                }
            }
            // The terminator is written even for a null or empty result, so every call yields an
            // answer; [{ "ERRO": "boom" }] gives one ERRO line and then RETURN.
            output.AppendLine("RETURN");

            // The whole answer, terminator included, is sent in a single write.
            proxy.WriteLine(output.ToString());
        }
    }
}
