// Stand-in for the suite's server, for runs and tests here: the one HTTP API of DalmeVel and the extraction
// service (api-dev.example) and the update server (update.example), which can't be had. Not the real service: it
// answers the endpoints the suite's code calls, in the shape its callers read, from a seed file and from what the
// programs upload to it (Api.cs). This file is the HTTP side.
//
// Start:  MONO_IOMAP=all mono Server.exe <port> <seed.json> <update folder> [extra listener prefix ...]
//         e.g. mono stubs/server/bin/Debug/net48/Server.exe 18080 stubs/server/seed.json stubs/server/update http://*:80/
//         (an extra prefix such as http://*:80/ lets it answer the http IP lookup host pointed here in /etc/hosts)
// Paths:
//   GET|POST /api/<relative path>   the API: clients' BaseUrl is http://127.0.0.1:<port>/api/. Form-urlencoded
//                                   fields (and query string), or multipart for sdp/wjxx/wjgl/upload. Every call
//                                   but the sign-in needs the "token" header of a sign-in, else errCode 00020000008.
//   GET /download/<file>            a file of the update folder (FtspWindowsClient_Init_Installer.xml / .zip).
//   GET /service/getIpInfo.php?ip=  the http IP lookup (taobao) for the caller's address (or ip=), with
//                                   the seed's "region"; answered on any host name pointed at this machine.
//   GET /stub/store/<relative path> JSON array of what was stored for that endpoint (JSON fields parsed), e.g.
//                                   /stub/store/sap/fpxx/xxfp/importFpXxFromKhd; the SMS codes issued are under
//                                   /stub/store/sdp/sms/vcode/getinitpwdvcode.
// Uploaded files are saved in <temp>/server-stub-<port>/; their stored record gives "path".
namespace ServerStub
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Web;
    using System.Web.Script.Serialization;

    internal static class Program
    {
        internal static readonly JavaScriptSerializer Json = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };

        private static Api api;

        private static string updateFolder;

        /// <summary>
        /// The http IP lookup of IpInfosApiService (host ip.taobao.com), called at each login: it answers the caller's
        /// address with the seed's "region".
        /// </summary>
        private static readonly string[] IpLookups = { "/service/getIpInfo.php" };

        private static Dictionary<string, object> region;

        private static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: Server.exe <port> <seed.json> <update folder> [extra listener prefix ...]");
                return 2;
            }

            var seed = (Dictionary<string, object>)Json.DeserializeObject(File.ReadAllText(args[1], Encoding.UTF8));
            updateFolder = args[2];
            region = (seed.ContainsKey("region") ? seed["region"] : null) as Dictionary<string, object> ?? new Dictionary<string, object>();
            var uploads = Path.Combine(Path.GetTempPath(), "server-stub-" + args[0]);
            Directory.CreateDirectory(uploads);
            api = new Api(seed, uploads);

            var listener = new HttpListener();
            listener.Prefixes.Add("http://*:" + args[0] + "/");
            for (int i = 3; i < args.Length; i++)
            {
                listener.Prefixes.Add(args[i]);
            }
            listener.Start();
            Console.WriteLine("listening on " + string.Join(" ", listener.Prefixes));
            while (true)
            {
                var context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private static void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath;
            var status = 200;
            var type = "application/json; charset=utf-8";
            byte[] body;
            try
            {
                if (path.StartsWith("/api/"))
                {
                    var form = new Dictionary<string, object>();
                    var files = new Dictionary<string, byte[]>();
                    foreach (string key in request.QueryString)
                    {
                        if (key != null) form[key] = Value(request.QueryString[key]);
                    }
                    var raw = ReadAll(request.InputStream);
                    if ((request.ContentType ?? string.Empty).StartsWith("multipart/form-data"))
                    {
                        ReadMultipart(raw, request.ContentType, form, files);
                    }
                    else
                    {
                        var fields = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(raw));
                        foreach (string key in fields)
                        {
                            if (key != null) form[key] = Value(fields[key]);
                        }
                    }
                    body = Encoding.UTF8.GetBytes(Json.Serialize(api.Call(path.Substring(5), form, files, request.Headers["token"])));
                }
                else if (path.StartsWith("/download/"))
                {
                    var file = Path.Combine(updateFolder, Path.GetFileName(path));
                    body = File.Exists(file) ? File.ReadAllBytes(file) : new byte[0];
                    status = File.Exists(file) ? 200 : 404;
                    type = file.EndsWith(".xml") ? "text/xml; charset=utf-8" : "application/octet-stream";
                }
                else if (path.StartsWith("/stub/store/"))
                {
                    body = Encoding.UTF8.GetBytes(api.Store(path.Substring(12)));
                }
                else if (IpLookups.Contains(path))
                {
                    var ip = request.QueryString["ip"];
                    if (string.IsNullOrEmpty(ip) || ip == "myip") ip = request.RemoteEndPoint.Address.ToString();
                    body = Encoding.UTF8.GetBytes(IpLookup(path, ip));
                    type = "text/plain; charset=utf-8";
                }
                else
                {
                    status = 404;
                    body = new byte[0];
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(path + ": " + ex);
                status = 500;
                body = Encoding.UTF8.GetBytes(Json.Serialize(Api.Reply(false, "00020000002", ex.Message, null)));
            }

            try
            {
                context.Response.StatusCode = status;
                context.Response.ContentType = type;
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(path + ": " + ex.Message);
            }
        }

        private static string IpLookup(string path, string ip)
        {
            Func<string, object> part = key => region.ContainsKey(key) ? region[key] : string.Empty;
            return Json.Serialize(new { code = 0, data = new { ip, country = part("country"), region = part("province"), city = part("city"), isp = part("isp") } });
        }

        /// <summary>
        /// A field holding JSON (the clients post lists and objects as JSON text) is kept parsed, so the store holds
        /// what was sent and the queries can read into it; anything else stays text.
        /// </summary>
        private static object Value(string text)
        {
            var trimmed = (text ?? string.Empty).TrimStart();
            if (trimmed.StartsWith("{") || trimmed.StartsWith("["))
            {
                try
                {
                    return Json.DeserializeObject(text);
                }
                catch (ArgumentException)
                {
                }
            }
            return text;
        }

        private static byte[] ReadAll(Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        /// <summary>
        /// multipart/form-data: a text part goes into the form, a file part's bytes into files and its file name into
        /// the form under the part's name.
        /// </summary>
        private static void ReadMultipart(byte[] raw, string contentType, Dictionary<string, object> form, Dictionary<string, byte[]> files)
        {
            var boundary = Encoding.ASCII.GetBytes("--" + contentType.Substring(contentType.IndexOf("boundary=") + 9).Trim('"'));
            var separator = Encoding.ASCII.GetBytes("\r\n\r\n");
            var at = IndexOf(raw, boundary, 0);
            while (at >= 0)
            {
                var start = at + boundary.Length + 2;
                var next = IndexOf(raw, boundary, start);
                var headEnd = next < 0 ? -1 : IndexOf(raw, separator, start);
                if (headEnd < 0 || headEnd > next) break;
                var head = Encoding.UTF8.GetString(raw, start, headEnd - start);
                var data = new byte[Math.Max(0, next - 2 - (headEnd + 4))];
                Buffer.BlockCopy(raw, headEnd + 4, data, 0, data.Length);
                var name = Regex.Match(head, "\\bname=\"([^\"]*)\"").Groups[1].Value;
                var fileName = Regex.Match(head, "filename=\"([^\"]*)\"");
                if (fileName.Success)
                {
                    files[name] = data;
                    form[name] = fileName.Groups[1].Value;
                }
                else
                {
                    form[name] = Value(Encoding.UTF8.GetString(data));
                }
                at = next;
            }
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = Math.Max(0, from); i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }
            return -1;
        }
    }
}
