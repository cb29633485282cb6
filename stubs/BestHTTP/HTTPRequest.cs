// Replacement of the BestHTTP library (HTTPRequest, HTTPResponse, HTTPMethods, HTTPRequestStates),
// handing on to System.Net.Http: a request is sent in the background and its callbacks run on the
// engine's frame loop (UnityEngine.Engine.Post), never inside Send.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public enum HTTPMethods { Get, Head, Post, Put, Delete, Patch, Merge, Options }

    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPRequest : IDisposable
    {
        /// <summary>
        /// Every request here shares this one 20-second connect limit, keeps no cookies and asks
        /// for no compression. BestHTTP instead lets each request set its own ConnectTimeout (20
        /// seconds by default), keeps a cookie jar by default and asks for gzip, which it unpacks
        /// itself.
        /// </summary>
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler
        {
            AutomaticDecompression = DecompressionMethods.None,
            UseCookies = false,
            ConnectTimeout = TimeSpan.FromSeconds(20),
        })
        { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        // Engine.Reset (between tests) cancels every request in flight and drops its callbacks.
        static CancellationTokenSource resetCts = new CancellationTokenSource();
        static int generation;

        static HTTPRequest()
        {
            Engine.Resetting += () =>
            {
                Interlocked.Increment(ref generation);
                CancellationTokenSource old = Interlocked.Exchange(ref resetCts, new CancellationTokenSource());
                old.Cancel();
            };
        }

        readonly OnRequestFinishedDelegate callback;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly List<(string field, byte[] content, string fileName, string mimeType)> binaries =
            new List<(string, byte[], string, string)>();
        readonly CancellationTokenSource abortCts = new CancellationTokenSource();
        int sendGeneration;
        volatile bool aborted;
        bool sent, delivered;

        public Uri Uri { get; private set; }
        public HTTPMethods MethodType { get; private set; }
        public HTTPRequestStates State { get; private set; }
        public Exception Exception { get; private set; }
        public HTTPResponse Response { get; private set; }
        public bool DisableCache { get; set; }
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);
        public byte[] RawData { get; set; }
        public bool UseStreaming { get; set; }
        public int StreamFragmentSize { get; set; } = 4 * 1024;

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            this.callback = callback;
            headers["User-Agent"] = "BestHTTP";
        }

        public void SetHeader(string name, string value) { headers[name] = value; }

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

        public void AddBinaryData(string fieldName, byte[] content, string fileName = null, string mimeType = null)
        {
            binaries.Add((fieldName, content ?? new byte[0], fileName ?? fieldName, mimeType ?? "application/octet-stream"));
        }

        public HTTPRequest Send()
        {
            if (sent)
                return this;
            sent = true;
            sendGeneration = Volatile.Read(ref generation);
            if (aborted)
            {
                // Aborted before it went out: nothing is sent, the one callback still comes.
                Engine.Post(() => Deliver(HTTPRequestStates.Aborted, null, null, false));
                return this;
            }
            State = HTTPRequestStates.Queued;
            Engine.BeginWork();
            CancellationToken reset = Volatile.Read(ref resetCts).Token;
            Task.Run(() => Run(reset));
            return this;
        }

        /// <summary>Stops the request; its callback is still called once, with State Aborted and no response.</summary>
        public void Abort()
        {
            if (delivered || aborted)
                return;
            aborted = true;
            try { abortCts.Cancel(); } catch (ObjectDisposedException) { }
        }

        public void Dispose()
        {
            if (sent && !delivered)
                Abort();
        }

        async Task Run(CancellationToken reset)
        {
            HTTPRequestStates state = HTTPRequestStates.Finished;
            Exception error = null;
            HTTPResponse response = null;
            using var timeoutCts = Timeout > TimeSpan.Zero ? new CancellationTokenSource(Timeout) : new CancellationTokenSource();
            using var linked = CancellationTokenSource.CreateLinkedTokenSource(abortCts.Token, timeoutCts.Token, reset);
            CancellationToken token = linked.Token;
            try
            {
                using HttpRequestMessage message = BuildMessage();
                using HttpResponseMessage answer = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token);
                response = new HTTPResponse((int)answer.StatusCode, answer);
                Stream body = await answer.Content.ReadAsStreamAsync(token);
                if (UseStreaming && answer.IsSuccessStatusCode && MethodType != HTTPMethods.Head)
                    await ReadFragments(body, response, token);
                else if (MethodType != HTTPMethods.Head)
                {
                    var all = new MemoryStream();
                    await body.CopyToAsync(all, token);
                    response.Data = all.ToArray();
                }
            }
            catch (Exception e)
            {
                response = null;
                if (aborted || reset.IsCancellationRequested)
                    state = HTTPRequestStates.Aborted;
                else if (timeoutCts.IsCancellationRequested)
                    state = HTTPRequestStates.TimedOut;
                else if (e is OperationCanceledException && e.InnerException is TimeoutException)
                    state = HTTPRequestStates.ConnectionTimedOut;   // the handler's ConnectTimeout
                else
                {
                    state = HTTPRequestStates.Error;
                    error = e;
                }
            }
            Engine.Post(() => Deliver(state, response, error, true));
            Engine.EndWork();
        }

        async Task ReadFragments(Stream body, HTTPResponse response, CancellationToken token)
        {
            int size = StreamFragmentSize > 0 ? StreamFragmentSize : 4 * 1024;
            while (true)
            {
                byte[] buffer = new byte[size];
                int filled = 0, read;
                while (filled < size && (read = await body.ReadAsync(buffer, filled, size - filled, token)) > 0)
                    filled += read;
                if (filled == 0)
                    return;
                if (filled < size)
                    Array.Resize(ref buffer, filled);
                response.AddFragment(buffer);
                if (filled < size)
                    return;   // end of body: the rest goes with the Finished callback
                Engine.Post(() => Deliver(HTTPRequestStates.Processing, response, null, false));
            }
        }

        HttpRequestMessage BuildMessage()
        {
            var message = new HttpRequestMessage(ToHttpMethod(MethodType), Uri);
            if (RawData != null)
                message.Content = new ByteArrayContent(RawData);
            else if (binaries.Count > 0)
            {
                var form = new MultipartFormDataContent();
                foreach (var f in fields)
                    form.Add(Part(new ByteArrayContent(Encoding.UTF8.GetBytes(f.Value)), f.Key, null));
                foreach (var b in binaries)
                {
                    var part = Part(new ByteArrayContent(b.content), b.field, b.fileName);
                    part.Headers.ContentType = MediaTypeHeaderValue.Parse(b.mimeType);
                    form.Add(part);
                }
                message.Content = form;
            }
            else if (fields.Count > 0)
            {
                var text = new StringBuilder();
                foreach (var f in fields)
                    text.Append(text.Length > 0 ? "&" : "").Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
                message.Content = new ByteArrayContent(Encoding.UTF8.GetBytes(text.ToString()));
                message.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            }
            if (DisableCache)
                message.Headers.CacheControl = new CacheControlHeaderValue { NoCache = true };
            foreach (var h in headers)
            {
                if (message.Headers.TryAddWithoutValidation(h.Key, h.Value))
                    continue;
                if (message.Content != null)   // a content header such as Content-Type
                {
                    message.Content.Headers.Remove(h.Key);
                    message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            }
            return message;
        }

        static ByteArrayContent Part(ByteArrayContent part, string name, string fileName)
        {
            part.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
            {
                Name = "\"" + name + "\"",
                FileName = fileName == null ? null : "\"" + fileName + "\"",
            };
            return part;
        }

        static HttpMethod ToHttpMethod(HTTPMethods method)
        {
            switch (method)
            {
                case HTTPMethods.Head: return HttpMethod.Head;
                case HTTPMethods.Post: return HttpMethod.Post;
                case HTTPMethods.Put: return HttpMethod.Put;
                case HTTPMethods.Delete: return HttpMethod.Delete;
                case HTTPMethods.Patch: return HttpMethod.Patch;
                case HTTPMethods.Merge: return new HttpMethod("MERGE");
                case HTTPMethods.Options: return HttpMethod.Options;
                default: return HttpMethod.Get;
            }
        }

        // On the main thread: sets State (and Response, Exception) and calls the callback. An abort
        // turns whatever outcome was on its way into Aborted; nothing comes after the final call.
        void Deliver(HTTPRequestStates state, HTTPResponse response, Exception error, bool final)
        {
            if (delivered || sendGeneration != Volatile.Read(ref generation))
                return;
            if (!final && aborted)
                return;
            if (final)
            {
                delivered = true;
                abortCts.Dispose();
                if (aborted)
                {
                    state = HTTPRequestStates.Aborted;
                    response = null;
                    error = null;
                }
                if (response != null && UseStreaming)
                    response.IsStreamingFinished = true;
                if (state == HTTPRequestStates.Error)
                    Debug.Log("HTTPRequest " + MethodType + " " + Uri + " failed: " + error?.Message);
            }
            State = state;
            Exception = error;
            Response = response;
            callback?.Invoke(this, response);
        }
    }

    public class HTTPResponse
    {
        readonly Dictionary<string, List<string>> headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        readonly List<byte[]> fragments = new List<byte[]>();
        string text;

        public int StatusCode { get; private set; }
        /// <summary>2xx or 304 (Not Modified).</summary>
        public bool IsSuccess { get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; } }
        /// <summary>The whole body (not streamed requests); empty when there is none.</summary>
        public byte[] Data { get; internal set; } = new byte[0];
        public string DataAsText { get { return text ??= Encoding.UTF8.GetString(Data ?? new byte[0]); } }
        public bool IsStreamingFinished { get; internal set; }

        internal HTTPResponse(int statusCode, HttpResponseMessage answer)
        {
            StatusCode = statusCode;
            foreach (var h in answer.Headers)
                headers[h.Key] = new List<string>(h.Value);
            foreach (var h in answer.Content.Headers)
                headers[h.Key] = new List<string>(h.Value);
        }

        /// <summary>The header's first value (name case-insensitive), or null.</summary>
        public string GetFirstHeaderValue(string name)
        {
            return headers.TryGetValue(name, out List<string> values) && values.Count > 0 ? values[0] : null;
        }

        internal void AddFragment(byte[] fragment)
        {
            lock (fragments)
                fragments.Add(fragment);
        }

        /// <summary>The fragments received and not handed over yet; handed over, they are dropped here.</summary>
        public List<byte[]> GetStreamedFragments()
        {
            lock (fragments)
            {
                var pending = new List<byte[]>(fragments);
                fragments.Clear();
                return pending;
            }
        }
    }
}
