using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Microsoft.JScript;
using Microsoft.JScript.Vsa;

namespace AppHost.client
{
	/// <summary>
	/// The client's settings; webaddress, erlog and the folders are AppState's.
	/// </summary>
	public class AppSettings : Updater.AppState
	{
		public static Form fm1;

		public static bool test;

		public static string sMyWebServerRoot;

		private static HttpListener web;

		private static Thread serving;

		/// <summary>
		/// Starts the one-shot Timer3 of globalScope; its tick runs the main form's bwork, which
		/// stops and disposes it.
		/// </summary>
		public static void time1()
		{
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 500;
			timer.Tick += delegate(object sender, EventArgs e) { ((jjj.form3)fm1).bwork(sender, e); };
			LateBinding timerBinding = new LateBinding("Timer3");
			timerBinding.obj = jjj.form3.globalScope;
			timerBinding.SetValue(timer);
			timer.Start();
		}

		/// <summary>
		/// Serves the files under sMyWebServerRoot on 127.0.0.1 at a free port and sets webaddress to it.
		/// </summary>
		public static void webserver()
		{
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			web = new HttpListener();
			web.Prefixes.Add("http://127.0.0.1:" + port + "/");
			web.Start();
			webaddress = "http://127.0.0.1:" + port + "/";
			serving = new Thread(serve);
			serving.IsBackground = true;
			serving.Start(web);
		}

		private static void serve(object listener)
		{
			HttpListener server = (HttpListener)listener;
			while (true)
			{
				try
				{
					HttpListenerContext context = server.GetContext();
					string fn = (sMyWebServerRoot + Uri.UnescapeDataString(context.Request.Url.AbsolutePath.Substring(1)).Replace('/', '\\')).Replace('\\', Path.DirectorySeparatorChar);
					if (File.Exists(fn))
					{
						byte[] data = File.ReadAllBytes(fn);
						context.Response.ContentLength64 = data.Length;
						context.Response.OutputStream.Write(data, 0, data.Length);
					}
					else
					{
						context.Response.StatusCode = 404;
					}
					context.Response.Close();
				}
				catch (Exception)
				{
					if (!server.IsListening) return;
				}
			}
		}

		/// <summary>
		/// The close hook: saves the table store and stops the web server, waiting for its thread to end
		/// (Mono's Close alone leaves IsListening true, so the thread would spin until the program's end
		/// aborts it, and Mono can crash on that).
		/// </summary>
		public static void thisClose3()
		{
			ClientData.w("`22dbsave`^");
			if (web != null)
			{
				web.Stop();
				web.Close();
				serving.Join();
				web = null;
				webaddress = "";
			}
		}
	}

	/// <summary>
	/// Tagged records, the in-memory tables of the tab records and the table store on disk (w).
	/// </summary>
	public class ClientData : Updater.TableDatabase
	{
		public static string Gt3(string a, string n)
		{
			return GetTagValue(a, n);
		}

		public static string w(string m)
		{
			return ExecuteRequest(m);
		}

		/// <summary>
		/// The part of command before its first "^" is the head, the rest the tail. "`ss&lt;tag&gt;&lt;value&gt;"
		/// selects the row; "`22make" sets in it the head's vv field or else the tail's fields (with
		/// no ss, in the whole record) and gives the table; "`22save" replaces the row by the tail
		/// ("" removes it); otherwise the row is given, or with "`zd&lt;tag&gt;" that field of it.
		/// </summary>
		public static string m(string command, string table)
		{
			string tail = CutTail(ref command);
			string ss = Gt3(command, "ss");
			switch (Gt3(command, "22"))
			{
			case "make":
				if (ss == "")
				{
					ss = Gt3(tail, "ss");
				}
				string[] fields = command.IndexOf("`vv", StringComparison.Ordinal) != -1 ? new string[] { Gt3(command, "vv") } : tail.Split('`');
				// Without a selector the whole record is the row: it is marked for the change.
				bool whole = ss == "";
				if (whole)
				{
					ss = "~~";
					table = "`~~" + table;
				}
				foreach (string v in fields)
				{
					if (v != "" && !v.StartsWith("ss", StringComparison.Ordinal))
					{
						table = str(jjj.ScriptBridge.gt3tablemake(table, ss, v));
					}
				}
				return whole ? table.Substring(3) : table;
			case "save":
				return str(jjj.ScriptBridge.gt3trsave(table, ss, tail));
			}
			string row = str(jjj.ScriptBridge.FindLastSegment(table, ss));
			string zd = Gt3(command, "zd");
			return zd == "" ? row : Gt3(row, zd);
		}

		private static string str(object value)
		{
			return Microsoft.JScript.Convert.ToString(value, true);
		}
	}

	public class FileResolver : Updater.HashUtil
	{
		/// <summary>
		/// The text of the script file ph (relative to the install folder path3); "" when there is none.
		/// </summary>
		public static string jdFile(string ph)
		{
			LateBinding path3Binding = new LateBinding("path3");
			path3Binding.obj = jjj.form3.globalScope;
			return Microsoft.JScript.Convert.ToString(jjj.ScriptBridge.ReadText(Microsoft.JScript.Convert.ToString(path3Binding.GetNonMissingValue(), true) + ph), true);
		}

		public static string GetMD5(string t)
		{
			using (MD5 md5 = MD5.Create())
			{
				return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(t))).Replace("-", "").ToLower();
			}
		}
	}

	public class TextFileStore : Updater.FileHelper
	{
		public static string Gt3(string a, string n)
		{
			return Updater.TableDatabase.GetTagValue(a, n);
		}
	}

	/// <summary>
	/// The web tab. Its title changes and new windows go to the documentTitle and newWindow
	/// functions that TabPanel stores.
	/// </summary>
	public class WebPage : WebBrowser
	{
		public string g = "";
		public object documentTitle;
		public object newWindow;
		public object tx4;
		public object txph = "";
		public object wb4;
		public object state3;

		public WebPage()
		{
			DocumentTitleChanged += new EventHandler(titleChanged);
			NewWindow += new CancelEventHandler(windowOpening);
		}

		private void titleChanged(object sender, EventArgs e)
		{
			callValue(documentTitle, "`@i" + ClientData.Gt3(g, "id") + "`01" + DocumentTitle);
		}

		/// <summary>
		/// The event gives no address: the link's address is the status text at that moment.
		/// </summary>
		private void windowOpening(object sender, CancelEventArgs e)
		{
			e.Cancel = true;
			callValue(newWindow, StatusText);
		}

		private static void callValue(object function, string argument)
		{
			LateBinding.CallValue(null, function, new object[] { argument }, false, false, VsaEngine.CreateEngine());
		}

		/// <summary>
		/// "" stays "", an address with a scheme stays, anything else is made absolute on form3.path5.
		/// </summary>
		public static string urlWork(string url)
		{
			if (url == "" || Regex.IsMatch(url, "^[A-Za-z][A-Za-z0-9+.-]*:"))
			{
				return url;
			}
			return jjj.form3.path5 + url.TrimStart('/', '\\');
		}
	}

	public class interface3
	{
		/// <summary>
		/// Runs the script section that the command record names and gives the t it leaves.
		/// </summary>
		public static string w(string m)
		{
			return jjj.ScriptBridge.eval7(m);
		}
	}

	public interface if3
	{
		string w(string m);
	}

	/// <summary>
	/// The message window of E("msg").
	/// </summary>
	public class msg3 : Form
	{
		private TextBox text3 = new TextBox();

		public msg3()
		{
			text3.Multiline = true;
			text3.ScrollBars = ScrollBars.Vertical;
			text3.Dock = DockStyle.Fill;
			Controls.Add(text3);
		}

		public void w(string m)
		{
			text3.Text = m;
			Show();
		}
	}
}
