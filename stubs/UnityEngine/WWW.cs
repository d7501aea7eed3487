// Stand-in for the Unity engine's WWW and WWWForm (real HTTP through HttpClient, file:// read from disk) and the Android bridge (calls return defaults).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }

		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	public class WWW : IDisposable
	{
		private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		private readonly Task task;
		private byte[] result = new byte[0];
		private string errorText;

		public string url { get; private set; }

		public WWW(string url) : this(url, (WWWForm)null) { }

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			task = Run(url, form);
		}

		private async Task Run(string address, WWWForm form)
		{
			try
			{
				if (address.StartsWith("file://"))
				{
					result = File.ReadAllBytes(new Uri(address).LocalPath);
					return;
				}
				HttpResponseMessage response = form == null
					? await client.GetAsync(address).ConfigureAwait(false)
					: await client.PostAsync(address, new FormUrlEncodedContent(form.fields)).ConfigureAwait(false);
				result = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				if (!response.IsSuccessStatusCode) errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				errorText = e.Message;
			}
		}

		public bool isDone { get { return task.IsCompleted; } }

		public string error { get { return isDone ? errorText : null; } }

		public byte[] bytes { get { return isDone ? result : new byte[0]; } }

		public string text { get { return isDone ? Encoding.UTF8.GetString(result) : ""; } }

		/// <summary>
		/// Progress is only 0 or 1 in this stub, while Unity's WWW reports fractional download
		/// progress in between.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }

		/// A bundle of the bytes fetched, when there are any.
		public AssetBundle assetBundle
		{
			get { return isDone && errorText == null && result.Length > 0 ? new AssetBundle { name = Path.GetFileName(url), data = result } : null; }
		}

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }

		/// <summary>
		/// The encoding argument is ignored here, unlike Unity, which escapes with the given
		/// encoding.
		/// </summary>
		public static string EscapeURL(string s, Encoding e) { return Uri.EscapeDataString(s); }

		public void Dispose() { }
	}

	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) { return default(T); }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
		public T GetStatic<T>(string fieldName) { return default(T); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public static class AndroidJNI
	{
		public static int AttachCurrentThread() { return 0; }
	}
}
