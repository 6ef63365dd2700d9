// Stand-in for the Java.* bindings of Mono.Android: files on the real file system, HTTP through a default HttpClient.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Java.Lang
{
    public class Object { }

    public class Runnable
    {
        readonly Action action;
        public Runnable(Action action) { this.action = action; }
        public void Run() => action();
    }
}

namespace Java.IO
{
    public class IOException : Exception
    {
        public IOException(string message) : base(message) { }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message) { }
    }

    public class File
    {
        readonly string path;
        public File(string path) { this.path = path; }
        public static readonly string Separator = "/";
        public string AbsolutePath => Path.GetFullPath(path);
        public bool Exists() => System.IO.File.Exists(path) || Directory.Exists(path);
        public override string ToString() => path;
    }
}

namespace Java.Net
{
    public class URL
    {
        internal readonly string Spec;
        public URL(string spec) { Spec = spec; }
        public HttpURLConnection OpenConnection() => new HttpURLConnection(Spec);
    }

    public class HttpURLConnection
    {
        static readonly HttpClient client = new HttpClient();
        readonly string url;
        HttpResponseMessage response;
        Stream stream;
        internal HttpURLConnection(string url) { this.url = url; }
        public bool DoInput { get; set; }

        public async Task ConnectAsync()
        {
            response = await client.GetAsync(url);
            stream = new MemoryStream(await response.Content.ReadAsByteArrayAsync());
        }

        /// <summary>
        /// Read before ConnectAsync, response is still null and this throws NullReferenceException,
        /// while Java's getInputStream connects on its own; DoInput is never checked here.
        /// </summary>
        public Stream InputStream
        {
            get
            {
                var code = (int)response.StatusCode;
                if (code == 404 || code == 410) throw new Java.IO.FileNotFoundException(url);
                if (code >= 400) throw new Java.IO.IOException("Server returned HTTP response code: " + code + " for URL: " + url);
                return stream;
            }
        }
    }
}
