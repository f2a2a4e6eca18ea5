// Stand-in for the game engine's assets and web access (UnityEngine): Resources read from the
// game's Resources folder, textures sized from their PNG or JPEG header (no decoding), materials,
// sound, colliders and WWW over file:// and http://.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;

namespace UnityEngine {
	public static class Resources {
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path) {
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type type) {
			string dir = Path.GetDirectoryName(Path.Combine(root, path));
			if(!Directory.Exists(dir)) {
				return null;
			}
			foreach(string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*")) {
				Object asset = Read(file);
				if(asset != null && type.IsInstanceOfType(asset)) {
					asset.name = Path.GetFileName(path);
					return asset;
				}
			}
			return null;
		}

		static Object Read(string file) {
			switch(Path.GetExtension(file).ToLowerInvariant()) {
				case ".png":
				case ".jpg":
					return Texture2D.FromBytes(File.ReadAllBytes(file));
				case ".wav":
					return new AudioClip();
				default:
					return new TextAsset(File.ReadAllText(file));
			}
		}
	}

	public class TextAsset : Object {
		public string text;

		public TextAsset(string text) {
			this.text = text;
		}
	}

	public enum TextureFormat {
		DXT1
	}

	public class Texture2D : Object {
		public int width;
		public int height;

		/// <summary>
		/// The format and mipmap arguments are ignored here, while Unity's texture keeps its format
		/// and builds mipmaps when asked.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) {
			this.width = width;
			this.height = height;
		}

		// Takes the size of a PNG or JPEG image; anything else leaves the texture as it is.
		public bool LoadImage(byte[] data) {
			Texture2D image = FromBytes(data);
			if(image == null) {
				return false;
			}
			width = image.width;
			height = image.height;
			return true;
		}

		// Reads the size from a PNG's IHDR or a JPEG's start-of-frame; anything else gives null.
		internal static Texture2D FromBytes(byte[] b) {
			if(b.Length > 24 && b[0] == 0x89 && b[1] == 'P') {
				return new Texture2D(Int(b, 16, 4), Int(b, 20, 4), TextureFormat.DXT1, false);
			}
			for(int i = 2; b.Length > 1 && b[0] == 0xFF && b[1] == 0xD8 && i + 9 < b.Length;) {
				int marker = b[i + 1];
				if(marker >= 0xC0 && marker <= 0xC3) {
					return new Texture2D(Int(b, i + 7, 2), Int(b, i + 5, 2), TextureFormat.DXT1, false);
				}
				i += 2 + Int(b, i + 2, 2);
			}
			return null;
		}

		static int Int(byte[] b, int at, int length) {
			int v = 0;
			for(int i = 0; i < length; i++) {
				v = (v << 8) | b[at + i];
			}
			return v;
		}
	}

	public class Shader : Object {
		/// <summary>
		/// Always gives a new shader of that name, even for a name that matches no shader, where
		/// Unity gives null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) {
			Shader s = new Shader();
			s.name = name;
			return s;
		}
	}

	public class Material : Object {
		public Shader shader;
		public Texture2D mainTexture;

		public Material(Shader shader) {
			this.shader = shader;
		}
	}

	public class BoxCollider : Component {
		public Vector3 size;
		public Vector3 center;
	}

	public class AudioClip : Object {
	}

	public class AudioSource : Behaviour {
		/// <summary>
		/// Only logs the clip's name and plays nothing, unlike Unity, where the clip sounds once.
		/// </summary>
		public void PlayOneShot(AudioClip clip) {
			Debug.Log("[audio] " + (clip == null ? "none" : clip.name));
		}
	}

	public class WWWForm {
		StringBuilder fields = new StringBuilder();

		public void AddField(string fieldName, string value) {
			if(fields.Length > 0) {
				fields.Append('&');
			}
			fields.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value));
		}

		public byte[] data { get { return Encoding.UTF8.GetBytes(fields.ToString()); } }
	}

	// The request is made at once, so isDone is true as soon as the object exists.
	public class WWW : IDisposable {
		static HttpClient client = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.All });

		public byte[] bytes;
		public string error;
		public bool isDone = true;

		public WWW(string url) : this(url, null, null) {
		}

		public WWW(string url, WWWForm form) : this(url, form.data, new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }) {
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
			try {
				if(url.StartsWith("file://")) {
					bytes = File.ReadAllBytes(url.Substring(7));
					return;
				}
				HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if(postData != null) {
					request.Content = new ByteArrayContent(postData);
				}
				if(headers != null) {
					foreach(KeyValuePair<string, string> h in headers) {
						if(!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null) {
							request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
				}
				HttpResponseMessage response = client.Send(request);
				bytes = response.Content.ReadAsByteArrayAsync().Result;
				if(!response.IsSuccessStatusCode) {
					error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			} catch(Exception e) {
				error = e.GetBaseException().Message;
				bytes = new byte[0];
			}
		}

		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		/// <summary>
		/// Null when the bytes are not a PNG or JPEG, where Unity's WWW gives a small placeholder
		/// texture instead.
		/// </summary>
		public Texture2D texture { get { return Texture2D.FromBytes(bytes); } }

		public void Dispose() {
			bytes = null;
		}
	}
}
