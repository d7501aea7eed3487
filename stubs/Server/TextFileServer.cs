// Stand-in for the game's text-file server: the two pages ServerUtils calls, on 127.0.0.1, files kept in memory.
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;

public sealed class TextFileServer : IDisposable
{
	private readonly HttpListener listener = new HttpListener();
	private readonly ConcurrentDictionary<string, string> files = new ConcurrentDictionary<string, string>();

	/// The server's address, such as http://127.0.0.1:5123.
	public string Url { get; }

	/// Starts on a free port of 127.0.0.1.
	public TextFileServer()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		Url = "http://127.0.0.1:" + port;
		listener.Prefixes.Add(Url + "/");
		listener.Start();
		Task.Run(Serve);
	}

	/// The text stored under the file name, or null.
	public string this[string fileName] { get { return files.TryGetValue(fileName, out string text) ? text : null; } }

	private async Task Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = await listener.GetContextAsync();
			}
			catch (Exception)
			{
				return;
			}
			Answer(context);
		}
	}

	private void Answer(HttpListenerContext context)
	{
		string reply = "";
		int status = 200;
		switch (context.Request.Url.AbsolutePath)
		{
			case "/_process/textfile_save.php":
				string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
				NameValueCollection form = HttpUtility.ParseQueryString(body);
				files[form["xFileName"] ?? ""] = form["xData"] ?? "";
				break;
			case "/_process/textfile_get.php":
				reply = this[context.Request.QueryString["xFileName"] ?? ""] ?? "";
				break;
			default:
				status = 404;
				break;
		}
		byte[] bytes = Encoding.UTF8.GetBytes(reply);
		context.Response.StatusCode = status;
		context.Response.OutputStream.Write(bytes, 0, bytes.Length);
		context.Response.Close();
	}

	public void Dispose()
	{
		listener.Close();
	}
}
