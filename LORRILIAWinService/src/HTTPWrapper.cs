/*
 * Serves one HttpListener request by running a named method through Lib.InvokeMethod and writing
 * the returned dictionaries back as plain text. Each entry's value is UTF-8 encoded and then
 * base64 encoded, so values containing newlines or ":::" cannot break the line framing. An
 * exception becomes a single ERRO line, and RETURN always ends the body; this is the same framing
 * Util.RunCmd32 decodes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using RenvoVel;

namespace LORRILIAWinService
{
    /// <summary>
    /// Answers one request /?args=Class|Method[|arg...]&amp;appdata=folder with the controller's result,
    /// one key:::base64(value) line per entry, then RETURN.
    /// </summary>
    public class HTTPWrapper
    {
        private HttpListenerContext context;

        public HTTPWrapper(HttpListenerContext context)
        {
            this.context = context;
        }

        public void ProcessRequest()
        {
            StringBuilder output = new StringBuilder();
            try
            {
                // This request's thread reads and writes the calling user's settings.
                Util.Util.AppDataFolder = context.Request.QueryString["appdata"];
                // A missing args parameter becomes "", which splits into one element and is
                // rejected below. "A|B|x|y" gives class A, method B and the string arguments "x"
                // and "y".
                string[] args = (context.Request.QueryString["args"] ?? "").Split('|');
                if (args.Length < 2)
                    throw new ArgumentException("args must be Class|Method[|argument...]");

                // A null result appends nothing, so the reply is just RETURN.
                List<Dictionary<string, string>> result = Lib.InvokeMethod("RenvoVel", args[0], args[1], args.Skip(2).ToArray<object>());
                if (result != null)
                    foreach (Dictionary<string, string> part in result)
                        foreach (KeyValuePair<string, string> entry in part)
                            output.AppendLine(entry.Key + ":::" + Util.Util.ConvertToBase64(Util.Util.GetStringEncode(entry.Value)));
            }
            catch (Exception ex)
            {
                ErrorHandler.getInstance().handle(ex);
                // The message is base64 encoded like any other value, so the caller decodes it the
                // same way.
                output.AppendLine("ERRO:::" + Util.Util.ConvertToBase64(Util.Util.GetStringEncode(ex.Message)));
            }
            output.AppendLine("RETURN");

            byte[] body = Encoding.UTF8.GetBytes(output.ToString());
            context.Response.ContentType = "text/plain; charset=utf-8";
            // The length is set before anything is written so the body goes out with a fixed
            // Content-Length. Close then sends the response and releases the context.
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
