// Stand-in for the DiningManager server, on localhost: only the REST APIs and the /dist/lgu/ files
// that DiningManagerLg and DiningManagerLgUpdater call. It prints each call it gets.
// Usage: mono DiningServer.exe PORT DIST_FOLDER
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace DiningServer
{
    class Program
    {
        // the kept accounts, by phone
        private static Dictionary<string, JObject> accounts = new Dictionary<string, JObject>();

        static void Main(string[] args)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://localhost:{0}/", args[0]));
            listener.Start();
            Console.WriteLine("Listening on port {0}, serving {1}", args[0], args[1]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Answer(context, args[1]);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Error: " + e.Message);
                    context.Response.Abort();
                }
            }
        }

        private static void Answer(HttpListenerContext context, string distFolder)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            byte[] answer = new byte[0];
            int status = 200;

            if (request.HttpMethod == "GET" && path == "/api/call/account")
            {
                string phone = request.QueryString["phone"] ?? "";
                JObject account;
                accounts.TryGetValue(phone, out account);
                if (request.QueryString["id"] != null)
                {
                    if (account == null)
                    {
                        account = new JObject { ["code"] = phone, ["no"] = (accounts.Count + 1).ToString() };
                        accounts[phone] = account;
                    }
                    account["id"] = request.QueryString["id"];
                    account["password"] = request.QueryString["pw"];
                }
                else if (account == null || (string)account["no"] != request.QueryString["no"])
                {
                    account = null;
                    status = 404;
                }
                Console.WriteLine("ACCOUNT {0} -> {1}", request.Url.Query, status);
                if (account != null)
                {
                    answer = Encoding.UTF8.GetBytes(account.ToString());
                }
            }
            else if (request.HttpMethod == "POST" && path == "/api/store/client/log.do")
            {
                Console.WriteLine("LOG {0} {1}: {2}", request.QueryString["phone"], request.QueryString["no"], body);
            }
            else if (request.HttpMethod == "POST" && path.StartsWith("/api/call/"))
            {
                Console.WriteLine("CALL {0} {1}", path, body);
            }
            else if (request.HttpMethod == "GET" && path.StartsWith("/dist/lgu/") && File.Exists(Path.Combine(distFolder, Path.GetFileName(path))))
            {
                answer = File.ReadAllBytes(Path.Combine(distFolder, Path.GetFileName(path)));
                Console.WriteLine("DIST {0}", path);
            }
            else
            {
                status = 404;
                Console.WriteLine("NOT FOUND {0} {1}", request.HttpMethod, path);
            }

            context.Response.StatusCode = status;
            context.Response.ContentLength64 = answer.Length;
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        }
    }
}
