// Stands in for the outside servers WarrantyData and ProductRegistrationData ask (settings.xml keys
// WarrantyServerAdress and ProductRegistrationServerAdress). "StubServers.exe <port>" listens on
// http://127.0.0.1:<port>/ until it is stopped, answering from $STUBS_DATA:
// - GET /ibapp/POIRequest.jsp?xml=<wiInputForm>…<serial>S</serial>…: the warranty of machine S in
//   warranty.xml, <warranty><machine serial="S"><service sdf="…" desc="…" end="yyyy-MM-dd"/>
//   <upma sdf="…" desc="…" end="…"/><part fruCat="BA" barcode="…"/></machine></warranty>, as a
//   wiOutputForm; an unknown serial gets a wiOutputForm without warrantyInfo.
// - GET /registration?serial=S: the date of S in registration.xml, <registrations><machine serial="S"
//   date="…"/></registrations>; 404 for an unknown serial, 503 when there is no registration.xml.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace Servers
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("Listening on http://127.0.0.1:" + args[0] + "/");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string body;
                int status = 200;
                try
                {
                    body = context.Request.Url.AbsolutePath.EndsWith("/POIRequest.jsp")
                        ? Warranty(XElement.Parse(context.Request.QueryString["xml"]).Element("serial").Value)
                        : Registration(context.Request.QueryString["serial"], out status);
                }
                catch (Exception e)
                {
                    status = 400;
                    body = e.Message;
                }
                byte[] bytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        static XElement Load(string name)
        {
            string file = StubsData.PathOf(name);
            return File.Exists(file) ? XDocument.Load(file).Root : null;
        }

        static XElement Machine(XElement records, string serial)
        {
            return records == null ? null : records.Elements("machine")
                .FirstOrDefault(m => string.Equals((string)m.Attribute("serial"), serial.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        static string Warranty(string serial)
        {
            XElement machine = Machine(Load("warranty.xml"), serial);
            if (machine == null)
                return new XElement("wiOutputForm", new XElement("errorInfo", "Serial number " + serial + " not found")).ToString();
            return new XElement("wiOutputForm", new XElement("warrantyInfo",
                new XElement("serviceInfo", machine.Elements("service").Select(s => new object[] {
                    new XElement("sdf", (string)s.Attribute("sdf")), new XElement("wed", (string)s.Attribute("end")),
                    new XElement("sdfDesc", (string)s.Attribute("desc")) })),
                machine.Elements("upma").Any() ? new XElement("upmaList", machine.Elements("upma").Select(u => new XElement("upma",
                    new XElement("mSDF", (string)u.Attribute("sdf")), new XElement("mSDFDesc", (string)u.Attribute("desc")),
                    new XElement("mEndDate", (string)u.Attribute("end"))))) : null,
                machine.Elements("part").Any() ? new XElement("partInfoList", machine.Elements("part").Select(p => new XElement("partInfo",
                    new XElement("fruCat", (string)p.Attribute("fruCat")), new XElement("barcode", (string)p.Attribute("barcode"))))) : null)).ToString();
        }

        static string Registration(string serial, out int status)
        {
            XElement records = Load("registration.xml");
            XElement machine = Machine(records, serial ?? "");
            status = records == null ? 503 : machine == null ? 404 : 200;
            return status == 200 ? (string)machine.Attribute("date") : status == 404 ? "Not registered" : "Service unavailable";
        }
    }
}
