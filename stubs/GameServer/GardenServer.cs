// Stand-in of the game's HTTP server: listens on 127.0.0.1, deciphers each request's parameters with
// the game's own EncryptDecipherTool, logs and records them, and answers the JSON kept for the path in
// answers.json (read again at each request), encrypted and URL-encoded as APIRequest reads it.
// Files of the files folder (placeholder pictures) are served as they are under /files/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using LSCommon.Machine;

namespace GameServer
{
    /// <summary>One request the server received: its method, path (no leading '/') and deciphered parameters.</summary>
    public class ServerRequest
    {
        public string Method { get; }
        public string Path { get; }
        public Dictionary<string, string> Params { get; }

        public ServerRequest(string method, string path, Dictionary<string, string> parameters)
        {
            Method = method;
            Path = path;
            Params = parameters;
        }

        public override string ToString()
        {
            var sb = new StringBuilder(Method + " " + Path);
            foreach (var kv in Params)
                sb.Append(' ').Append(kv.Key).Append('=').Append(kv.Value);
            return sb.ToString();
        }
    }

    public class GardenServer : IDisposable
    {
        private static readonly JsonSerializerOptions jsonOut = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        private readonly string answersPath;
        private readonly string filesDir;
        private readonly HttpListener listener = new HttpListener();
        private readonly List<ServerRequest> requests = new List<ServerRequest>();

        /// <summary>"http://127.0.0.1:PORT/"</summary>
        public string BaseUrl { get; }

        /// <summary>A copy of the requests received so far, oldest first.</summary>
        public IReadOnlyList<ServerRequest> Requests
        {
            get { lock (requests) return requests.ToArray(); }
        }

        public GardenServer(string answersPath, string filesDir, int port = 0)
        {
            this.answersPath = answersPath;
            this.filesDir = filesDir;
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseUrl);
        }

        /// <summary>The repository root: the first folder above AppContext.BaseDirectory that holds Garden.sln.</summary>
        public static string FindRoot()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                if (File.Exists(System.IO.Path.Combine(dir.FullName, "Garden.sln")))
                    return dir.FullName;
            }
            throw new InvalidOperationException("Garden.sln not found above " + AppContext.BaseDirectory);
        }

        /// <summary>Starts a server on the repository's stubs/GameServer/answers.json and stubs/GameServer/files.</summary>
        public static GardenServer StartDefault(int port = 0)
        {
            string dir = System.IO.Path.Combine(FindRoot(), "stubs", "GameServer");
            var server = new GardenServer(System.IO.Path.Combine(dir, "answers.json"), System.IO.Path.Combine(dir, "files"), port);
            server.Start();
            return server;
        }

        public void Start()
        {
            listener.Start();
            Console.WriteLine("[server] listening on " + BaseUrl);
            var thread = new Thread(Loop) { IsBackground = true, Name = "GardenServer" };
            thread.Start();
        }

        public void Dispose()
        {
            if (listener.IsListening)
                listener.Stop();
            listener.Close();
        }

        private void Loop()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var request = context.Request;
                string path = Uri.UnescapeDataString(request.Url.AbsolutePath).Substring(1);
                if (path.StartsWith("files/"))
                {
                    Record(new ServerRequest(request.HttpMethod, path, new Dictionary<string, string>()));
                    ServeFile(request, response, path.Substring("files/".Length));
                    return;
                }

                Record(new ServerRequest(request.HttpMethod, path, ReadParams(request)));
                JsonNode answer = ReadAnswers()[path];
                if (answer == null)
                {
                    WriteText(response, 404, "no answer for " + path);
                    return;
                }
                string json = answer.ToJsonString(jsonOut).Replace("{base}", BaseUrl);
                WriteText(response, 200, HttpUtility.UrlEncode(EncryptDecipherTool.Encrypt(json)));
            }
            catch (Exception e)
            {
                Console.WriteLine("[server] error: " + e.Message);
                try { WriteText(response, 500, e.Message); } catch (Exception) { }
            }
        }

        private void Record(ServerRequest request)
        {
            Console.WriteLine("[server] " + request);
            lock (requests) requests.Add(request);
        }

        private JsonObject ReadAnswers()
        {
            // Read at each request, so the file can be edited while the game runs.
            string text;
            using (var stream = new FileStream(answersPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (var reader = new StreamReader(stream, Encoding.UTF8))
                text = reader.ReadToEnd();
            return (JsonObject)JsonNode.Parse(text);
        }

        /// <summary>
        /// GET: the "code" query value. POST: the form field "data" (url-encoded or multipart, where a file
        /// part is recorded by its name and size), or else the raw body, deciphered when it is a cipher.
        /// </summary>
        private static Dictionary<string, string> ReadParams(HttpListenerRequest request)
        {
            var result = new Dictionary<string, string>();
            string code = request.QueryString["code"];
            if (code != null)
                AddParams(result, EncryptDecipherTool.Decipher(code));
            if (!request.HasEntityBody)
                return result;

            byte[] body;
            using (var memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                body = memory.ToArray();
            }
            string type = request.ContentType ?? "";
            if (type.StartsWith("multipart/form-data"))
            {
                string boundary = "--" + type.Substring(type.IndexOf("boundary=") + "boundary=".Length).Trim('"');
                // Latin-1 keeps one char per byte, so file sizes stay right.
                string text = Encoding.Latin1.GetString(body);
                foreach (string part in text.Split(boundary))
                {
                    int split = part.IndexOf("\r\n\r\n");
                    if (split < 0)
                        continue;
                    string head = part.Substring(0, split);
                    string value = part.Substring(split + 4);
                    if (value.EndsWith("\r\n"))
                        value = value.Substring(0, value.Length - 2);
                    string name = HeaderValue(head, "name");
                    string file = HeaderValue(head, "filename");
                    if (file != null)
                        result[name] = file + " (" + value.Length + " bytes)";
                    else if (name == "data")
                        AddParams(result, Uncipher(Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(value))));
                    else if (name != null)
                        result[name] = value;
                }
            }
            else
            {
                string text = Encoding.UTF8.GetString(body);
                string data = type.StartsWith("application/x-www-form-urlencoded") ? HttpUtility.ParseQueryString(text)["data"] : null;
                AddParams(result, data != null ? Uncipher(data) : EncryptDecipherTool.Decipher(text));
            }
            return result;
        }

        /// <summary>The value of key=value or key="value" in a part's headers.</summary>
        private static string HeaderValue(string head, string key)
        {
            Match match = Regex.Match(head, "[ ;]" + key + "=(\"([^\"]*)\"|[^;\\r\\n]*)");
            if (!match.Success)
                return null;
            return match.Groups[2].Success ? match.Groups[2].Value : match.Groups[1].Value.Trim();
        }

        /// <summary>The "data" field as the form delivers it: APIRequest URL-encoded the cipher before the
        /// form carried it, so it is URL-decoded once more, then deciphered.</summary>
        private static string Uncipher(string data)
        {
            return EncryptDecipherTool.Decipher(HttpUtility.UrlDecode(data));
        }

        /// <summary>Adds the pairs of "?a=1&amp;b=2" (values are not encoded); other text goes under "body".</summary>
        private static void AddParams(Dictionary<string, string> result, string text)
        {
            if (string.IsNullOrEmpty(text))
                return;
            if (!text.StartsWith("?"))
            {
                result["body"] = text;
                return;
            }
            foreach (string pair in text.Substring(1).Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0)
                    result[pair.Substring(0, eq)] = pair.Substring(eq + 1);
            }
        }

        private void ServeFile(HttpListenerRequest request, HttpListenerResponse response, string name)
        {
            string file = System.IO.Path.Combine(filesDir, name);
            if (name.Contains('/') || name.Contains('\\') || name.Contains("..") || !File.Exists(file))
            {
                WriteText(response, 404, "no file " + name);
                return;
            }
            byte[] bytes = File.ReadAllBytes(file);
            response.StatusCode = 200;
            response.ContentType = name.EndsWith(".png") ? "image/png" : "application/octet-stream";
            response.ContentLength64 = bytes.Length;
            if (request.HttpMethod != "HEAD")
                response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        private static void WriteText(HttpListenerResponse response, int status, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            response.StatusCode = status;
            response.ContentType = "text/plain; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
