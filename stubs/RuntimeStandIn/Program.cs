// Stand-in for the runtime's admin interface, a server that cannot be had. It listens on
// 127.0.0.1 only, checks the Base64 password header and answers the admin actions from what it
// was sent and from files under the configured base path.
// Usage: RuntimeStandIn.exe <admin port> <password>
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace RuntimeStandIn
{
	class Program
	{
		static int Main(string[] args)
		{
			if (args.Length != 2)
			{
				Console.Error.WriteLine("Usage: RuntimeStandIn.exe <admin port> <password>");
				return 2;
			}
			Thread.CurrentThread.Name = "main";
			string authentication = Convert.ToBase64String(Encoding.UTF8.GetBytes(args[1]));
			var runtime = new Runtime();
			var listener = new HttpListener();
			// Both names stand for the loopback address; the listener matches the Host header.
			listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]) + "/");
			listener.Prefixes.Add("http://localhost:" + int.Parse(args[0]) + "/");
			listener.Start();
			Console.WriteLine("Admin interface listening on http://127.0.0.1:{0}/", args[0]);
			while (!runtime.ShutdownRequested)
			{
				var context = listener.GetContext();
				if (context.Request.Headers["X-RALMETIX-Authentication"] != authentication)
				{
					Answer(context.Response, 401, new JObject { ["result"] = 1, ["message"] = "Wrong password." });
				}
				else if (context.Request.HttpMethod != "POST")
				{
					Answer(context.Response, 405, new JObject { ["result"] = 1, ["message"] = "Only POST is answered." });
				}
				else
				{
					JObject request;
					using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
						request = JObject.Parse(reader.ReadToEnd());
					Answer(context.Response, 200, runtime.Execute((string)request["action"], (JObject)request["params"] ?? new JObject()));
				}
			}
			// Connections that are still open must not keep the process alive.
			listener.Abort();
			Environment.Exit(0);
			return 0;
		}

		static void Answer(HttpListenerResponse response, int status, JObject body)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(body.ToString());
			response.StatusCode = status;
			response.ContentType = "application/json; charset=utf-8";
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
			response.Close();
		}
	}
}
