// Stand-in for the game's server (not rebuilt): a small HTTP server on 127.0.0.1 at the port it is
// given. It answers the AMF calls the map makes (LiveService.getLives from the state the run sets,
// StoreService.claimArea with the claimed area's levels, 13 an area), serves the map's background
// slices as the one blank slice it is given, and echoes any other request as plain text.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Amf;

public class GameServer {
	public double lives = 5;
	public int lifeSlots = 5;
	public int freeLives;
	public string slicePath;
	public readonly string url;

	HttpListener listener = new HttpListener();

	public GameServer(int port) {
		url = "http://127.0.0.1:" + port + "/";
		listener.Prefixes.Add(url);
	}

	public void Start() {
		listener.Start();
		Thread thread = new Thread(Serve);
		thread.IsBackground = true;
		thread.Start();
	}

	public void Stop() {
		listener.Close();
	}

	void Serve() {
		while(listener.IsListening) {
			HttpListenerContext ctx;
			try {
				ctx = listener.GetContext();
			} catch(Exception) {
				return;
			}
			try {
				Answer(ctx);
			} catch(Exception e) {
				ctx.Response.StatusCode = 500;
				Write(ctx, Encoding.UTF8.GetBytes(e.Message));
			}
		}
	}

	void Answer(HttpListenerContext ctx) {
		HttpListenerRequest req = ctx.Request;
		byte[] body = new BinaryReader(req.InputStream).ReadBytes((int)Math.Max(0, req.ContentLength64));
		if(req.ContentType == "application/x-amf") {
			Amf3Object call = (Amf3Object)AmfCodec.Decode(body);
			string name = call.Properties["service"] + "." + call.Properties["method"];
			Amf3Array args = (Amf3Array)call.Properties["params"];
			Write(ctx, AmfCodec.Encode(Call(name, args)));
		} else if(req.Url.AbsolutePath.Contains("/MapBackgrounds_2015_04/") && slicePath != null) {
			Write(ctx, File.ReadAllBytes(slicePath));
		} else {
			Write(ctx, Encoding.UTF8.GetBytes(req.HttpMethod + " " + req.Url.PathAndQuery + " " + Encoding.UTF8.GetString(body)));
		}
	}

	Amf3Object Call(string name, Amf3Array args) {
		Amf3Object result = new Amf3Object();
		if(name == "LiveService.getLives") {
			result.Properties["lives"] = lives;
			result.Properties["lifeSlots"] = lifeSlots;
			result.Properties["freeLives"] = freeLives;
		} else if(name == "StoreService.claimArea") {
			int area = (int)args.DenseArray[0];
			Amf3Array levels = new Amf3Array();
			for(int number = area * 13 - 12; number <= area * 13; number++) {
				Amf3Object level = new Amf3Object();
				level.Properties["number"] = number;
				level.Properties["area"] = area;
				levels.DenseArray.Add(level);
			}
			result.Properties["nextAreaLevels"] = levels;
		} else {
			throw new InvalidOperationException("unknown call " + name);
		}
		return result;
	}

	static void Write(HttpListenerContext ctx, byte[] data) {
		ctx.Response.ContentLength64 = data.Length;
		ctx.Response.OutputStream.Write(data, 0, data.Length);
		ctx.Response.Close();
	}
}
