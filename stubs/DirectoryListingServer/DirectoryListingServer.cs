// Stand-in for the PHP directory-listing script that Landenor.Helpers.Resources.GetDistantDirectoryContentList posts to.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public class DirectoryListingServer : IDisposable
{
    readonly HttpListener _listener = new HttpListener();
    readonly string _rootFolder;

    public readonly string url;

    public DirectoryListingServer(string rootFolder, int port = 0)
    {
        _rootFolder = rootFolder;
        if (port == 0)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        url = "http://127.0.0.1:" + port + "/listing.php";
        _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        _listener.Start();
        Task.Run(Serve);
    }

    async Task Serve()
    {
        while (_listener.IsListening)
        {
            try
            {
                Answer(await _listener.GetContextAsync());
            }
            catch (Exception)
            {
            }
        }
    }

    void Answer(HttpListenerContext context)
    {
        string directory = "";
        using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
        {
            foreach (string field in reader.ReadToEnd().Split('&'))
            {
                string[] pair = field.Split('=', 2);
                if (pair.Length == 2 && WebUtility.UrlDecode(pair[0]) == "directory")
                {
                    directory = WebUtility.UrlDecode(pair[1]);
                }
            }
        }
        string folder = Path.Combine(_rootFolder, directory);
        string answer;
        if (Directory.Exists(folder))
        {
            answer = string.Join("\n", Directory.GetDirectories(folder).Select(d => Path.GetFileName(d) + "/")
                .Concat(Directory.GetFiles(folder).Select(Path.GetFileName)).OrderBy(n => n, StringComparer.Ordinal));
        }
        else
        {
            context.Response.StatusCode = 404;
            answer = "No such directory: " + directory;
        }
        byte[] body = Encoding.UTF8.GetBytes(answer);
        context.Response.ContentType = "text/plain; charset=utf-8";
        context.Response.ContentLength64 = body.Length;
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }

    public void Stop()
    {
        if (_listener.IsListening)
        {
            _listener.Stop();
        }
        _listener.Close();
    }

    public void Dispose()
    {
        Stop();
    }
}
