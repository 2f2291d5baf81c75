// Stand-in for Google's ClientLogin sign-in service, which no longer exists. It is not that
// service: it only answers a ClientLogin form for the accounts it is started with, so that the
// program's sign-in can be run and tested. Usage:
//   ClientLogin.exe http://127.0.0.1:8085/accounts/ClientLogin/ user:password [user:password ...]
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace ClientLogin
{
    /// <summary>
    /// Answers 200 with SID, LSID and Auth lines (fresh random tokens) for a known account and
    /// password, and 403 with Error=BadAuthentication for anything else.
    /// </summary>
    public class ClientLoginServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, string> _accounts;

        public ClientLoginServer(string prefix, IEnumerable<string> accounts)
        {
            _accounts = accounts.Select(a => a.Split(new[] { ':' }, 2)).ToDictionary(a => a[0], a => a[1]);
            _listener.Prefixes.Add(prefix);
            _listener.Start();
            Task.Run(Serve);
        }

        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: ClientLogin <loopback prefix, e.g. http://127.0.0.1:8085/accounts/ClientLogin/> user:password ...");
                return 1;
            }
            using (new ClientLoginServer(args[0], args.Skip(1)))
            {
                Console.WriteLine("ClientLogin stand-in on " + args[0] + "; press Enter to stop.");
                Console.ReadLine();
            }
            return 0;
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return; // the listener was closed
                }
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            NameValueCollection form;
            using (var reader = new StreamReader(context.Request.InputStream))
                form = HttpUtility.ParseQueryString(reader.ReadToEnd());

            string password;
            bool known = form["Email"] != null && _accounts.TryGetValue(form["Email"], out password)
                         && password == form["Passwd"];
            string answer = known
                                ? "SID=" + NewToken() + "\nLSID=" + NewToken() + "\nAuth=" + NewToken() + "\n"
                                : "Error=BadAuthentication\n";

            byte[] body = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = known ? 200 : 403;
            context.Response.ContentType = "text/plain";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private static string NewToken()
        {
            return Guid.NewGuid().ToString("N");
        }
    }
}
