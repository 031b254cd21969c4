// Stands in for the game's server: answers the game's GET paths from data/data.json on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

namespace ApiServer
{
	public class Server
	{
		static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		readonly string dataDir;
		readonly Dictionary<string, string> smsCodes = new Dictionary<string, string>();
		HttpListener listener;
		JsonObject data; // data.json with "{server}" replaced; purchases unlock in it
		public string LastSmsCode;
		public int Points;

		public Server(string dataDir, int port)
		{
			this.dataDir = Path.GetFullPath(dataDir);
			Port = port;
		}

		public int Port { get; private set; }
		public string Prefix { get { return "http://127.0.0.1:" + Port; } }

		public void Start()
		{
			if (Port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				Port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			string text = File.ReadAllText(Path.Combine(dataDir, "data.json")).Replace("{server}", Prefix);
			data = JsonNode.Parse(text, null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }).AsObject();
			Points = (int)data["Basics"]["Points"];
			listener = new HttpListener();
			listener.Prefixes.Add(Prefix + "/");
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			listener?.Close();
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
				catch (Exception)
				{
					return;
				}
				int status = 200;
				string type = "text/plain; charset=utf-8";
				byte[] body;
				try
				{
					body = Answer(context.Request.RawUrl, ref status, ref type);
				}
				catch (Exception e)
				{
					status = 400;
					body = Encoding.UTF8.GetBytes(e.Message);
				}
				try
				{
					context.Response.StatusCode = status;
					context.Response.ContentType = type;
					context.Response.ContentLength64 = body.Length;
					context.Response.OutputStream.Write(body, 0, body.Length);
					context.Response.Close();
				}
				catch (Exception)
				{
				}
			}
		}

		byte[] Answer(string rawUrl, ref int status, ref string type)
		{
			int mark = rawUrl.IndexOf('?');
			string path = Uri.UnescapeDataString(mark < 0 ? rawUrl : rawUrl.Substring(0, mark));
			var q = HttpUtility.ParseQueryString(mark < 0 ? "" : rawUrl.Substring(mark + 1), Encoding.UTF8);
			string text;
			switch (path)
			{
				case "/info":
					var info = (JsonObject)data.DeepClone();
					info.Remove("Songs");
					info["Basics"]["Points"] = Points;
					text = info.ToJsonString(Json);
					break;
				case "/award":
					Points += int.Parse(q["points"]);
					text = Points.ToString();
					break;
				case "/purchase":
				case "/purchasebyphone":
					string list = q["type"] == "2" ? "Games" : "Chapters";
					var items = data[list].AsArray().Where(m => q["ids"].Split('_').Contains(m["Id"].ToString())).ToList();
					int cost = items.Count * int.Parse((string)data["Basics"][list == "Games" ? "GamePrice" : "ChapterPrice"]);
					string code;
					if (path == "/purchasebyphone" && (q["phone"] == null || !smsCodes.TryGetValue(q["phone"], out code) || code != q["code"]))
						return Fail(403, "验证码错误！\nWrong verification code!", ref status);
					if (path == "/purchase")
					{
						if (Points < cost)
							return Fail(402, "积分余额不够！\nPoints balance is not enough!", ref status);
						Points -= cost;
					}
					foreach (var item in items)
						item["Auth"] = 0;
					text = JsonSerializer.Serialize(items.Select(m => m["Id"].ToString()));
					break;
				case "/sms":
					code = Random.Shared.Next(1000, 10000).ToString();
					smsCodes[q["phone"] ?? ""] = LastSmsCode = code;
					Console.WriteLine("SMS " + q["phone"] + ": " + code);
					text = "验证码已发送！\nThe verification code has been sent!";
					break;
				case "/music":
				case "/musicbyname":
					var songs = data["Songs"].AsArray().Where(m => m["CategoryId"].ToString() == q["categoryId"]);
					if (path == "/music")
						songs = songs.Skip(int.Parse(q["page"]) * 16).Take(17);
					else
						songs = songs.Where(m => m["Name"].ToString().Contains(q["where"] ?? ""));
					text = new JsonArray(songs.Select(m => m.DeepClone()).ToArray()).ToJsonString(Json);
					break;
				case "/realurl":
					text = new JsonObject { ["url"] = Prefix + "/files/movies/" + Path.GetFileName((q["path"] ?? "").Split('?')[0]) }.ToJsonString(Json);
					break;
				case "/feedback":
					Console.WriteLine("Feedback: " + q["text"]);
					text = "谢谢您的反馈！\nThank you for your feedback!";
					break;
				default:
					return Files(path, ref status, ref type);
			}
			if (text.StartsWith("[") || text.StartsWith("{"))
				type = "application/json; charset=utf-8";
			return Encoding.UTF8.GetBytes(text);
		}

		// /files/... from data/files (any song is songs/song.wav); /bundles/NAME zipped from data/bundles/NAME.
		byte[] Files(string path, ref int status, ref string type)
		{
			if (!path.Contains("..") && path.StartsWith("/files/"))
			{
				string file = path.StartsWith("/files/songs/") ? "files/songs/song.wav" : path.Substring(1);
				file = Path.Combine(dataDir, file);
				if (File.Exists(file))
				{
					string ext = Path.GetExtension(file);
					type = ext == ".png" ? "image/png" : ext == ".wav" ? "audio/wav" : ext == ".mp4" ? "video/mp4" : "application/octet-stream";
					return File.ReadAllBytes(file);
				}
			}
			string name = path.StartsWith("/bundles/") ? path.Substring(9) : "";
			string folder = Path.Combine(dataDir, "bundles", name);
			if (name.Length > 0 && !name.Contains("..") && !name.Contains('/') && Directory.Exists(folder))
			{
				var zip = new MemoryStream();
				ZipFile.CreateFromDirectory(folder, zip);
				type = "application/zip";
				return zip.ToArray();
			}
			return Fail(404, "Not found: " + path, ref status);
		}

		static byte[] Fail(int code, string message, ref int status)
		{
			status = code;
			return Encoding.UTF8.GetBytes(message);
		}
	}
}
