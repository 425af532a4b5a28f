using System;
using System.Threading;
using System.Windows.Forms;
using Microsoft.JScript;
using Microsoft.JScript.Vsa;

namespace jjj
{
	/// <summary>
	/// The multiline text box that TabPanel lays over a web tab.
	/// </summary>
	public class textarea : TextBox
	{
		public textarea()
		{
			Multiline = true;
		}
	}

	/// <summary>
	/// The browser that TabPanel lays over a web tab.
	/// </summary>
	public class iframe : WebBrowser
	{
	}

	public class jjthread
	{
		/// <summary>
		/// Calls method name of target with state on a new background thread and returns the thread.
		/// </summary>
		public static object tRun(object target, object name, object state)
		{
			Thread thread = new Thread(delegate()
			{
				VsaEngine engine = VsaEngine.CreateEngine();
				LateBinding method = new LateBinding(Microsoft.JScript.Convert.ToString(name, true));
				method.obj = Microsoft.JScript.Convert.ToObject(target, engine);
				method.Call(new object[] { state }, false, false, engine);
			});
			thread.IsBackground = true;
			thread.Start();
			return thread;
		}
	}
}
