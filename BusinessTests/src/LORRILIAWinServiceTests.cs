/*
 * Runs the LORRILIA service as a separate mono-service process for the whole fixture and calls its
 * HTTP listener. StartService seeds servicePort.xml with an empty port, launches the service with
 * the Machine's folder and data, and polls until the file holds a port. StopService kills the
 * process and disposes the Machine. Before each test, Setup reads the port from the file under
 * Util.GetLORRILIAPath() until it has a non-zero value. MakeHttpRequest then sends a GET to
 * localhost on that port, with query arguments naming a SystemController method.
 */
using NUnit.Framework;
using System;
using System.IO;
using System.Xml;
using System.Net;
using System.Diagnostics;


namespace BusinessTests
{
    using Util;

    [TestFixture]
    public class LORRILIAWinServiceTests
    {
        private int lorriliaPort;
        private Machine machine;
        private Process service;

        /// <summary>
        /// Starts the service as the README does and waits for the port it writes.
        /// </summary>
        [OneTimeSetUp]
        public void StartService()
        {
            machine = new Machine();
            string portFile = Path.Combine(TestContext.CurrentContext.TestDirectory, "servicePort.xml");
            // Overwrites any port left by an earlier run, so the wait below can only end on a
            // value written by this service.
            File.WriteAllText(portFile, "<PortSettings><ServicePort></ServicePort></PortSettings>");
            // --no-daemon keeps the service in the started process, which StopService later kills;
            // the lock file is placed in the Machine's folder.
            ProcessStartInfo info = new ProcessStartInfo("mono-service", "--no-daemon -l:" + Path.Combine(machine.Folder, "service.lock") + " LORRILIAWinService.exe");
            info.WorkingDirectory = TestContext.CurrentContext.TestDirectory;
            info.UseShellExecute = false;
            // MONO_IOMAP=all has Mono map Windows-style paths, such as backslashes and mismatched
            // case, onto files that exist.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            // The service runs in its own process, so the Machine's StubsData value reaches it
            // only through this environment variable.
            info.EnvironmentVariables["STUBS_DATA"] = machine.StubsData;
            service = Process.Start(info);
            // Polls every 100 ms at most 100 times, about 10 seconds. If no port appears, the loop
            // simply ends, lorriliaPort stays 0 and the requests fail.
            for (int i = 0; i < 100 && File.ReadAllText(portFile).Contains("<ServicePort></ServicePort>"); i++)
                System.Threading.Thread.Sleep(100);
        }

        [OneTimeTearDown]
        public void StopService()
        {
            service.Kill();
            machine.Dispose();
        }

        [SetUp]
        public void Setup()
        {
            // Zero means no port has been read yet. NUnit keeps one fixture instance for all its
            // tests, so a port once read is reused, while a failed read is tried again before the
            // next test.
            if(lorriliaPort == 0)
            {
                // A missing file, a missing element or a non-numeric value all throw into the
                // empty catch and leave the port at 0.
                try
                {
                    string lorriliaPath = Util.GetLORRILIAPath();
                    string filePath= Path.Combine(lorriliaPath, "servicePort.xml"); 
                    XmlDocument xml = new XmlDocument();
                    xml.Load(filePath);
                    // The service writes its port into PortSettings/ServicePort.
                    string servicePort= xml["PortSettings"]["ServicePort"].InnerText;             
                    if (!string.IsNullOrEmpty(servicePort))
                    {
                        lorriliaPort = Convert.ToInt32(servicePort);
                    }
                }
                catch (Exception)
                {
                    
                }
            }
        }

        [Test]
        public void HttpListener_GetMemoryInfo_ReturnsValidInfo()
        {
            var response = MakeHttpRequest("args=SystemController|GetMemoryInfo", string.Format("appdata={0}", Util.GetAppDataFolder()));
            Assert.IsNotNullOrEmpty(response);
        }

        [Test]
        public void HttpListener_GetStorageDeviceInfo_ReturnsValidInfo()
        {
            var response = MakeHttpRequest("args=SystemController|GetStorageDeviceInfo", string.Format("appdata={0}", Util.GetAppDataFolder()));
            Assert.IsNotNullOrEmpty(response);
        }

        [Test]
        public void HttpListener_GetSoftwareUpdateInfo_ReturnsValidInfo()
        {
            var response = MakeHttpRequest("args=SystemController|GetSoftwareUpdateInfo", string.Format("appdata={0}", Util.GetAppDataFolder()));
            Assert.IsNotNullOrEmpty(response);
        }
        
        [Test]
        public void HttpListener_UnknownMethod_ReturnsError()
        {
            var response = MakeHttpRequest("args=SystemController|NoSuchMethod", string.Format("appdata={0}", Util.GetAppDataFolder()));
            // GetResponse throws on an error HTTP status, so this passes only if the service
            // answers an unknown method with a success status and reports the error in the body,
            // between "ERRO:::" and "RETURN".
            StringAssert.StartsWith("ERRO:::", response);
            StringAssert.EndsWith("RETURN" + Environment.NewLine, response);
        }

        private string MakeHttpRequest(params string[] arguments)
        {
            var uriBuilder = new UriBuilder("http", "localhost", lorriliaPort);
            // For GetMemoryInfo this gives a query such as
            // args=SystemController|GetMemoryInfo&appdata=<folder>; the values are joined as
            // given, without encoding.
            uriBuilder.Query = String.Join("&", arguments);
            var uri = uriBuilder.Uri;
            
            var request = WebRequest.Create(uri);

            // Get the response.
            var response = request.GetResponse();
            // Get the stream containing content returned by the server.
            var dataStream = response.GetResponseStream();
            // Open the stream using a StreamReader for easy access.
            var reader = new StreamReader (dataStream);
            // Read the content.
            string responseFromServer = reader.ReadToEnd();
            // Clean up the streams.
            reader.Close ();
            response.Close ();
            return responseFromServer;
        }
    }
}
