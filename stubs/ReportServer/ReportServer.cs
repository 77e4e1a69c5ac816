// Stand-in for the game's report server: accepts the game's POSTs to .../reportdata/,
// .../reportnewlevel/ and .../videofornewlevel/ on 127.0.0.1, prints one line per request with the
// path and the decoded form fields, and answers 200.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;

public class ReportServer
{
    readonly HttpListener listener = new HttpListener();

    /// <summary>Each request: its path and its form fields.</summary>
    public readonly List<(string path, Dictionary<string, string> fields)> requests = new List<(string, Dictionary<string, string>)>();

    public ReportServer(int port)
    {
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8085;
        new ReportServer(port);
        Console.WriteLine("report server on 127.0.0.1:" + port);
        Thread.Sleep(Timeout.Infinite);
    }

    void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (HttpListenerException)
            {
                return;
            }
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            var fields = body.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2))
                .ToDictionary(p => WebUtility.UrlDecode(p[0]), p => p.Length > 1 ? WebUtility.UrlDecode(p[1]) : "");
            lock (requests)
                requests.Add((context.Request.Url.AbsolutePath, fields));
            Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " "
                + string.Join(" ", fields.Select(f => f.Key + "=" + f.Value)));
            context.Response.StatusCode = 200;
            using (var writer = new StreamWriter(context.Response.OutputStream))
                writer.Write("ok");
        }
    }

    public void Stop() => listener.Stop();
}
