/*
 * Runs a Windows service that serves HTTP on a port chosen at start and writes that port into an
 * XML settings file. OnStart starts a thread that finds a free port, starts the HttpListener,
 * records the port, then accepts requests and gives each one to a new thread running HTTPWrapper.
 * OnStop and that thread share the keepServiceRunning flag and the listener field.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.ServiceProcess;
using System.Threading;
using Util;

namespace LORRILIAWinService
{
    public class HTTPService : ServiceBase
    {
        HttpListener listener;
        private IContainer components;
        bool keepServiceRunning = true;
        public HTTPService()
        {
            InitializeComponent();
        }
        protected override void OnStart(string[] args)
        {
            // The accept loop gets its own thread so that OnStart returns without blocking.
            new Thread(StartListener).Start();
        }
        protected override void OnStop()
        {
            this.keepServiceRunning = false;
            // The listener is not there yet when the stop comes before the listener thread made it.
            if (this.listener != null)
                this.listener.Close();
        }
        public void StartListener()
        {
            try
            {
                int port = GetAvailablePort();
                this.listener = new HttpListener();
                this.listener.Prefixes.Add("http://*:" + port + "/");
                this.listener.Start();
                // If the port file cannot be updated, the flag is cleared, the loop is skipped and
                // the service stops itself.
                bool canKeepRunning = WritePortOnFile(port);
                if (!canKeepRunning)
                {
                    this.keepServiceRunning = false;
                }
                while (this.keepServiceRunning)
                {
                    // GetContext blocks until a request arrives, so the flag is checked only
                    // between requests.
                    HttpListenerContext context = this.listener.GetContext();
                    new Thread(new HTTPWrapper(context).ProcessRequest).Start();
                }
                // Reached mostly after a failed port write; ServiceBase.Stop runs OnStop, which
                // closes the listener.
                Stop();
            }
            catch (Exception ex)
            {
                // Closing the listener in OnStop ends the loop here too; any other failure is
                // recorded and stops the service, which no longer serves requests.
                if (this.keepServiceRunning)
                {
                    ErrorHandler.getInstance().handle(ex);
                    Stop();
                }
            }
        }
        /// <summary>
        /// Binding to loopback port 0 lets the OS assign a free port, which is read back and
        /// released; any failure falls back to 55145.
        /// </summary>
        public int GetAvailablePort()
        {
            int port = 0;
            try
            {
                IPEndPoint portEndPoint = new IPEndPoint(IPAddress.Parse("127.0.0.1"), 0);
                System.Net.Sockets.TcpListener portListener = new System.Net.Sockets.TcpListener(portEndPoint);
                portListener.Start();
                port = ((IPEndPoint)portListener.LocalEndpoint).Port;
                portListener.Stop();
            }
            catch (Exception)
            {
                port = 55145;
            }
            return port;
        }
        /// <summary>
        /// Returns false if the file is missing, lacks PortSettings/ServicePort, or cannot be
        /// loaded or saved.
        /// </summary>
        public bool WritePortOnFile(int port)
        {
            bool success = false;
            try
            {
                string LORRILIAPath = Util.Util.GetLORRILIAPath();
                string portFile = Path.Combine(LORRILIAPath, "servicePort.xml");

                if (File.Exists(portFile))
                {
                    System.Xml.XmlDocument document = new System.Xml.XmlDocument();
                    document.Load(portFile);
                    document["PortSettings"]["ServicePort"].InnerText = port.ToString();
                    document.Save(portFile);
                    success = true;
                }
            }
            catch (Exception)
            {
                success = false;
            }
            return success;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "LORRILIAWinService";
        }

    }
}
