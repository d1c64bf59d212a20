// Small replacement for the studio's web server: on 127.0.0.1 it answers an HTTP GET for the news
// feed (any address ending in games.xml) with the sample feed, and any other GET with 404. The
// game's fixed feed address reaches it when the http_proxy setting points here, since a proxied
// request names the full address.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public static class FeedServer
{
	public static void Main(string[] args)
	{
		int nPort = args.Length > 0 ? int.Parse(args[0]) : 8089;
		Console.WriteLine("Feed server on 127.0.0.1:" + nPort);
		Start(nPort, Path.Combine(AppContext.BaseDirectory, "games.xml")).Wait();
	}

	public static Task Start(int _nPort, string _szFeedFile)
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, _nPort);
		listener.Start();
		return Task.Run(async () =>
		{
			while (true)
			{
				TcpClient client = await listener.AcceptTcpClientAsync();
				_ = Task.Run(() => Answer(client, _szFeedFile));
			}
		});
	}

	private static void Answer(TcpClient _Client, string _szFeedFile)
	{
		using (_Client)
		using (NetworkStream stream = _Client.GetStream())
		{
			StreamReader reader = new StreamReader(stream, Encoding.ASCII);
			string szRequest = reader.ReadLine() ?? string.Empty;
			while (!string.IsNullOrEmpty(reader.ReadLine()))
			{
			}
			bool bFeed = szRequest.Split(' ').Length > 1 && szRequest.Split(' ')[1].EndsWith("games.xml");
			byte[] arrBody = bFeed ? File.ReadAllBytes(_szFeedFile) : new byte[0];
			byte[] arrHead = Encoding.ASCII.GetBytes((bFeed ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") + "\r\nContent-Type: application/rss+xml\r\nContent-Length: " + arrBody.Length + "\r\nConnection: close\r\n\r\n");
			stream.Write(arrHead, 0, arrHead.Length);
			stream.Write(arrBody, 0, arrBody.Length);
		}
	}
}
