// Replacement for the BestHTTP library, over HttpClient: only what the project's files call. Not
// BestHTTP's code. The body is read on a background thread; progress and the finished callback reach
// the request on the main thread, from the player loop, and every received byte reaches an OnProgress
// call before State turns Finished.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    /// <summary>The running states come before Finished, the failures after it.</summary>
    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, long downloaded, long downloadLength);

    public class HTTPRequest
    {
        private static readonly HttpClient http = new HttpClient();
        private readonly OnRequestFinishedDelegate callback;
        private readonly object sync = new object();
        private long received, reported, length;
        private volatile bool ended;
        private HTTPResponse pending;

        public HTTPRequest(Uri uri) : this(uri, null) { }

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            this.callback = callback;
        }

        public Uri Uri { get; }
        public bool UseStreaming { get; set; }
        public bool EnableTimoutForStreaming { get; set; }
        public bool IsKeepAlive { get; set; }
        public OnDownloadProgressDelegate OnProgress { get; set; }
        public HTTPRequestStates State { get; private set; }
        public HTTPResponse Response { get; private set; }

        public HTTPRequest Send()
        {
            State = HTTPRequestStates.Processing;
            HTTPManager.Add(this);
            Task.Run(Download);
            return this;
        }

        private async Task Download()
        {
            try
            {
                using HttpResponseMessage message = await http.GetAsync(Uri, HttpCompletionOption.ResponseHeadersRead);
                HTTPResponse response = new HTTPResponse((int)message.StatusCode) { request = this };
                length = message.Content.Headers.ContentLength ?? 0;
                lock (sync)
                    Response = response;
                MemoryStream whole = new MemoryStream();
                using Stream body = await message.Content.ReadAsStreamAsync();
                byte[] buffer = new byte[16384];
                for (int n; (n = await body.ReadAsync(buffer)) > 0;)
                    lock (sync)
                    {
                        if (UseStreaming)
                            response.fragments.Add(buffer[..n]);
                        else
                            whole.Write(buffer, 0, n);
                        received += n;
                    }
                response.Data = UseStreaming ? null : whole.ToArray();
                pending = response;
            }
            catch (Exception e)
            {
                Debug.LogError("HTTPRequest " + Uri + ": " + e.Message);
            }
            ended = true;
        }

        /// <summary>On the main thread: progress for what arrived, then the end once all was reported.</summary>
        internal bool Update()
        {
            bool end = ended;
            long now;
            lock (sync)
                now = received;
            if (now > reported)
            {
                reported = now;
                OnProgress?.Invoke(this, now, length);
            }
            if (!end)
                return false;
            State = pending != null ? HTTPRequestStates.Finished : HTTPRequestStates.Error;
            // What the callback throws is logged, and the request ends all the same.
            try
            {
                callback?.Invoke(this, Response);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        internal List<byte[]> TakeFragments(HTTPResponse response)
        {
            lock (sync)
            {
                if (response.fragments.Count == 0)
                    return null;
                List<byte[]> taken = new List<byte[]>(response.fragments);
                response.fragments.Clear();
                return taken;
            }
        }
    }

    public class HTTPResponse
    {
        internal readonly List<byte[]> fragments = new List<byte[]>();
        internal HTTPRequest request;

        internal HTTPResponse(int statusCode) { StatusCode = statusCode; }

        public int StatusCode { get; }
        public bool IsSuccess => StatusCode >= 200 && StatusCode < 300;
        public byte[] Data { get; internal set; }

        /// <summary>The bytes received since the last call, or null.</summary>
        public List<byte[]> GetStreamedFragments() => request.TakeFragments(this);
    }

    public static class HTTPManager
    {
        private static readonly List<HTTPRequest> running = new List<HTTPRequest>();
        private static Updater updater;

        public static HTTPRequest SendRequest(string url, OnRequestFinishedDelegate callback) => new HTTPRequest(new Uri(url), callback).Send();

        internal static void Add(HTTPRequest request)
        {
            if (updater == null)
                updater = new GameObject("HTTP Update Delegator").AddComponent<Updater>();
            running.Add(request);
        }

        /// <summary>Drives the requests from the player loop, as BestHTTP's own behaviour does.</summary>
        private class Updater : MonoBehaviour
        {
            private void Update()
            {
                foreach (HTTPRequest request in running.ToArray())
                    if (request.Update())
                        running.Remove(request);
            }
        }
    }
}
