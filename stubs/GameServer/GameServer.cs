// Stand-in for the game's server script DreamMachine.php: its LogOn command over HTTP on 127.0.0.1.
// It answers playerID=N (a new id for a uniqueID it has not seen, the same id for one it has),
// then, comma-separated, the reply fields the host queued for the next log on.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public class GameServer : IDisposable
{
	readonly HttpListener listener = new HttpListener();
	readonly Dictionary<string, int> players = new Dictionary<string, int>();
	readonly List<string> replies = new List<string>();

	// The query of the last log on
	public string LastQuery { get; private set; }
	public string Url { get; private set; }

	public GameServer()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Url = "http://127.0.0.1:" + port + "/php/DreamMachine.php";
		Task.Run(Serve);
	}

	// A field such as "message=Hello" for the next log on's reply
	public void QueueReply(string field)
	{
		lock (replies)
			replies.Add(field);
	}

	async Task Serve()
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
			int status = 200;
			string body;
			lock (replies)
			{
				if (context.Request.Url.AbsolutePath != "/php/DreamMachine.php" || context.Request.QueryString["command"] != "LogOn")
				{
					status = 404;
					body = "Unknown command";
				}
				else
				{
					LastQuery = context.Request.Url.Query;
					string uniqueID = context.Request.QueryString["uniqueID"] ?? "";
					if (!players.ContainsKey(uniqueID))
						players[uniqueID] = players.Count + 1;
					replies.Insert(0, "playerID=" + players[uniqueID]);
					body = string.Join(",", replies);
					replies.Clear();
				}
			}
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			context.Response.StatusCode = status;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}

	public void Dispose()
	{
		listener.Close();
	}
}
