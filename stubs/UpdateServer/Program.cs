// Stand-in for the update server that "Check for updates" asks, which can't be had here.
// Usage: mono UpdateServer.exe PORT DATES_FILE
// It listens on PORT for any Host, so that the program reaches it as its http_proxy, and
// answers GET /cgi-bin/update.cgi?cmd=GetUpdateDate&name=NAME with NAME's release date, read
// from DATES_FILE at each request (one "name date" a line): 404 for a name the file does not
// hold, 400 for another cmd.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace UpdateServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            HttpListener listener = new HttpListener();
            // A prefix for 127.0.0.1 would refuse the proxied requests, whose host is the
            // update server's name.
            listener.Prefixes.Add(string.Format("http://+:{0}/", args[0]));
            listener.Start();
            Console.WriteLine("Listening on port {0}", args[0]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string text = Answer(context.Request, args[1], out int status);
                context.Response.StatusCode = status;
                byte[] body = Encoding.UTF8.GetBytes(text);
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private static string Answer(HttpListenerRequest request, string datesFile, out int status)
        {
            status = 400;
            if (request.QueryString["cmd"] != "GetUpdateDate")
            {
                return "Unknown command";
            }
            status = 404;
            foreach (string line in File.ReadAllLines(datesFile))
            {
                string[] parts = line.Split(new[] { ' ' }, 2);
                if (parts.Length == 2 && parts[0] == request.QueryString["name"])
                {
                    status = 200;
                    return parts[1].Trim();
                }
            }
            return "Unknown name";
        }
    }
}
