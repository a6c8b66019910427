// Stand-in for UnityEngine.WWW / WWWForm (real HTTP through System.Net.Http: a form POST)
// and AndroidJavaObject (calls are recorded in Engine.JavaCalls as "class.method(args)"; nothing runs);
// AndroidJNI.AttachCurrentThread has no thread to attach.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
	}

	// A coroutine that yields a WWW resumes when it is done.
	public sealed class WWW
	{
		static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task<Tuple<string, string>> m_Task;

		public WWW(string url, WWWForm form)
		{
			m_Task = Fetch(url, form);
		}

		static async Task<Tuple<string, string>> Fetch(string url, WWWForm form)
		{
			try
			{
				HttpResponseMessage r = await s_Client.PostAsync(url, new FormUrlEncodedContent(form.m_Fields)).ConfigureAwait(false);
				string body = Encoding.UTF8.GetString(await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
				return Tuple.Create(r.IsSuccessStatusCode ? null : (int)r.StatusCode + " " + r.ReasonPhrase, body);
			}
			catch (Exception e)
			{
				return Tuple.Create(e.GetBaseException().Message, "");
			}
		}

		public bool isDone { get { return m_Task.IsCompleted; } }
		public string error { get { return isDone ? m_Task.Result.Item1 : null; } }
		public string text { get { return isDone ? m_Task.Result.Item2 : ""; } }
	}

	public static class AndroidJNI
	{
		public static int AttachCurrentThread() { return 0; }
	}

	public class AndroidJavaObject
	{
		readonly string m_ClassName;
		/// <summary>
		/// The constructor arguments are ignored and no Java object is created. Unity's
		/// AndroidJavaObject constructs an instance of the Java class with them.
		/// </summary>
		public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; }
		public void Call(string methodName, params object[] args)
		{
			Engine.JavaCalls.Add(m_ClassName + "." + methodName + "(" + string.Join(", ", Array.ConvertAll(args ?? new object[0], a => Convert.ToString(a))) + ")");
		}
	}
}
