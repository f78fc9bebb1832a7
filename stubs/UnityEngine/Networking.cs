// Stand-in for the Unity engine: UnityWebRequest, doing real http(s) requests and reading file:// URLs, on a background task.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient s_Client = new HttpClient();
        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        readonly HttpRequestMessage m_Request;
        UnityWebRequestAsyncOperation m_Operation;
        long m_Length = -1;
        long m_Received;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            m_Request = new HttpRequestMessage(new HttpMethod(method), url);
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public string url { get; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public bool isDone { get { return m_Operation != null && m_Operation.isDone; } }
        public ulong downloadedBytes { get { return (ulong)Interlocked.Read(ref m_Received); } }
        public float downloadProgress
        {
            get
            {
                if (isDone) return 1f;
                long length = Interlocked.Read(ref m_Length);
                return length > 0 ? (float)downloadedBytes / length : 0f;
            }
        }

        /// <summary>
        /// .NET does not accept some headers on a request, such as Content-Type, which belongs to
        /// the content. Such headers are dropped here without any error. Unity sends such a header,
        /// and throws only for names or values it refuses.
        /// </summary>
        public void SetRequestHeader(string name, string value) { m_Request.Headers.TryAddWithoutValidation(name, value); }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its original purpose cannot be changed");
            m_Operation = new UnityWebRequestAsyncOperation();
            Task.Run(Run);
            return m_Operation;
        }

        async Task Run()
        {
            try
            {
                Uri uri = new Uri(url);
                if (uri.IsFile) await Receive(File.OpenRead(uri.LocalPath), new FileInfo(uri.LocalPath).Length);
                else
                {
                    using (HttpResponseMessage response = await s_Client.SendAsync(m_Request, HttpCompletionOption.ResponseHeadersRead, m_Cancel.Token))
                    {
                        await Receive(await response.Content.ReadAsStreamAsync(m_Cancel.Token), response.Content.Headers.ContentLength ?? -1);
                        if (!response.IsSuccessStatusCode)
                        {
                            result = Result.ProtocolError;
                            error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
                if (result == Result.InProgress) result = Result.Success;
            }
            catch (OperationCanceledException) { Fail(Result.ConnectionError, "Request aborted"); } // disposed while running
            catch (HttpRequestException e) { Fail(Result.ConnectionError, e.HttpRequestError == HttpRequestError.NameResolutionError ? "Cannot resolve destination host" : "Cannot connect to destination host"); }
            catch (IOException) { Fail(Result.ConnectionError, "Cannot connect to destination host"); }
            catch (UnauthorizedAccessException) { Fail(Result.ConnectionError, "Cannot connect to destination host"); }
            catch (UriFormatException) { Fail(Result.ConnectionError, "Cannot resolve destination host"); }
            catch (Exception e) { Fail(Result.DataProcessingError, e.Message); }
            finally
            {
                downloadHandler?.Complete();
                m_Operation.m_Done = true;
            }
        }

        async Task Receive(Stream stream, long length)
        {
            Interlocked.Exchange(ref m_Length, length);
            using (stream)
            {
                byte[] buffer = new byte[81920];
                int n;
                while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, m_Cancel.Token)) > 0)
                {
                    downloadHandler?.Receive(buffer, n);
                    Interlocked.Add(ref m_Received, n);
                }
            }
        }

        void Fail(Result r, string message)
        {
            result = r;
            error = message;
        }

        public void Dispose()
        {
            m_Cancel.Cancel();
            downloadHandler?.Dispose();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation() { }
    }

    public abstract class DownloadHandler : IDisposable
    {
        public virtual string text { get { return null; } }

        internal abstract void Receive(byte[] buffer, int count);
        internal virtual void Complete() { }
        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        readonly MemoryStream m_Data = new MemoryStream();

        /// <summary>
        /// Always decodes as UTF-8. Unity takes the encoding from the charset in the response's
        /// Content-Type and falls back to UTF-8 only when there is none.
        /// </summary>
        public override string text { get { lock (m_Data) return System.Text.Encoding.UTF8.GetString(m_Data.ToArray()); } }
        internal override void Receive(byte[] buffer, int count) { lock (m_Data) m_Data.Write(buffer, 0, count); }
    }

    /// <summary> Streams the download into a file. </summary>
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string m_Path;
        FileStream m_File;

        public DownloadHandlerFile(string path) { m_Path = path; }

        internal override void Receive(byte[] buffer, int count)
        {
            if (m_File == null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(m_Path)));
                m_File = File.Create(m_Path);
            }
            m_File.Write(buffer, 0, count);
        }

        internal override void Complete()
        {
            m_File?.Dispose();
        }

        public override void Dispose() { m_File?.Dispose(); }
    }
}
