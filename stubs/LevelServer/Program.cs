// Stands in for the game's level/score server: a small HTTP service on 127.0.0.1 that takes the
// form fields the game posts (any path), dispatches on field "m", answers JSON and keeps its data
// in one JSON file (see Store.cs for the methods).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace LevelServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port;
			if (args.Length < 2 || !int.TryParse(args[0], out port)) {
				Console.Error.WriteLine("usage: LevelServer <port> <datafile>");
				return 2;
			}
			LevelServerHost.Start(port, args[1]);
			Console.WriteLine("LevelServer listening on http://127.0.0.1:" + port + "/");
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}

	public static class LevelServerHost
	{
		// Serves until the returned handle is disposed.
		public static IDisposable Start(int port, string dataFile)
		{
			return new Host(port, new Store(dataFile));
		}
	}

	class Host : IDisposable
	{
		readonly HttpListener _listener = new HttpListener();
		readonly Store _store;
		readonly Thread _thread;

		public Host(int port, Store store)
		{
			_store = store;
			_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			_listener.Start();
			_thread = new Thread(Loop) { IsBackground = true, Name = "LevelServer" };
			_thread.Start();
		}

		void Loop()
		{
			while (true) {
				HttpListenerContext ctx;
				try {
					ctx = _listener.GetContext();
				} catch (Exception) {
					return; // listener closed
				}
				Serve(ctx);
			}
		}

		void Serve(HttpListenerContext ctx)
		{
			int status = 200;
			JsonNode reply;
			try {
				reply = _store.Handle(ReadForm(ctx.Request));
			} catch (Fail e) {
				status = e.Status;
				reply = new JsonObject { ["error"] = e.Message };
			} catch (Exception e) when (e is JsonException || e is FormatException || e is InvalidOperationException) {
				status = 400;
				reply = new JsonObject { ["error"] = e.Message };
			}
			byte[] body = Encoding.UTF8.GetBytes(reply.ToJsonString());
			try {
				ctx.Response.StatusCode = status;
				ctx.Response.ContentType = "application/json; charset=utf-8";
				ctx.Response.ContentLength64 = body.Length;
				ctx.Response.OutputStream.Write(body, 0, body.Length);
				ctx.Response.Close();
			} catch (Exception) {
				// client gone
			}
		}

		// Fields from the query string and the form-url-encoded body; the body wins.
		static Dictionary<string, string> ReadForm(HttpListenerRequest req)
		{
			var form = new Dictionary<string, string>();
			string body;
			using (var reader = new StreamReader(req.InputStream, Encoding.UTF8)) {
				body = reader.ReadToEnd();
			}
			foreach (string text in new[] { req.Url.Query.TrimStart('?'), body }) {
				foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
					int eq = pair.IndexOf('=');
					string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
					form[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
				}
			}
			return form;
		}

		public void Dispose()
		{
			_listener.Close();
			_thread.Join(2000);
		}
	}

	class Fail : Exception
	{
		public readonly int Status;

		public Fail(int status, string message) : base(message)
		{
			Status = status;
		}
	}
}
