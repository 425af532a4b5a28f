/*
 * Hosts a set of tab windows (web pages and editor controls) inside one panel and drives them from
 * backtick-keyed command strings. Every tab's record is appended to the shared tabs3 string, and
 * its window is kept in the shared TabWindows table under the same id. HandleCommand parses a
 * command and dispatches to tabNew, tabWork3, tabFront or tabClose, which keep tabs3, TabWindows,
 * tabId and taborder consistent with each other. Members of the hosted windows are reached by name
 * through JScript late binding on a lazily created VsaEngine. The static closing() saves text
 * areas and disposes windows on shutdown.
 */
using AppHost.client;
using Microsoft.JScript;
using Microsoft.JScript.Vsa;
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace jjj
{
	/// <summary>
	/// Panel that shows one tab window at a time. It binds every member access on hosted windows
	/// late, so those windows only need the members named here, such as tx4, wb4, txph, Navigate
	/// and Visible.
	/// </summary>
	[Serializable()]
	public class TabPanel : Panel, INeedEngine
	{
		/// <summary>
		/// Id of the tab currently in front; "" means no tab is shown.
		/// </summary>
		public object tabId;

		/// <summary>
		/// Record store shared by all panels: each tab record is appended after a '^' separator.
		/// Lookups go through ClientData.m, and an empty result is treated as no record for that
		/// id.
		/// </summary>
		public static string tabs3 = "";

		/// <summary>
		/// Counter bumped by tabFront and tabChc on each change of front tab or of tabs3.
		/// </summary>
		public object tabCh;

		/// <summary>
		/// Windows keyed by tab id, static and shared by all panels. The code tests for a missing
		/// window by comparing the table's value with DBNull.Value under JScript equality.
		/// </summary>
		public static Hashtable TabWindows = new Hashtable();

		/// <summary>
		/// Counter for generated "pP_" ids. It starts at 1 and is incremented before use, so the
		/// first generated id is "pP_2".
		/// </summary>
		public object NextTabIndex;

		/// <summary>
		/// Most-recent-first list of tab ids, as '^'-separated text that starts and ends with '^'
		/// once tabFront has run.
		/// </summary>
		public object taborder;

		/// <summary>
		/// Snapshot of tabs3 from the last tabChc call, used to detect changes.
		/// </summary>
		public object oldtabs;

		/// <summary>
		/// Not serialized; GetEngine recreates the engine on first use after deserialization.
		/// </summary>
		[NonSerialized]
		private VsaEngine engine;

		public TabPanel()
		{
			InitializeState();
		}

		private VsaEngine Engine
		{
			get { return ((INeedEngine)this).GetEngine(); }
		}

		/// <summary>
		/// Creates the script engine on first request and caches it for every later late-bound
		/// call.
		/// </summary>
		VsaEngine INeedEngine.GetEngine()
		{
			if (engine == null)
			{
				engine = VsaEngine.CreateEngineWithType(typeof(TabPanel).TypeHandle);
			}
			return engine;
		}

		void INeedEngine.SetEngine(VsaEngine value)
		{
			engine = value;
		}

		/// <summary>
		/// Resolves a named member on any object through JScript late binding, after converting the
		/// target to a script object.
		/// </summary>
		private static object GetMember(object target, string name, VsaEngine scriptEngine)
		{
			LateBinding binding = new LateBinding(name);
			binding.obj = Microsoft.JScript.Convert.ToObject(target, scriptEngine);
			return binding.GetNonMissingValue();
		}

		private static void SetMember(object target, string name, object value, VsaEngine scriptEngine)
		{
			LateBinding binding = new LateBinding(name);
			binding.obj = Microsoft.JScript.Convert.ToObject(target, scriptEngine);
			binding.SetValue(value);
		}

		/// <summary>
		/// Invokes a named method late bound; args are passed as given and the result is returned.
		/// </summary>
		private static object CallMember(object target, string name, object[] args, VsaEngine scriptEngine)
		{
			LateBinding binding = new LateBinding(name);
			binding.obj = Microsoft.JScript.Convert.ToObject(target, scriptEngine);
			return binding.Call(args, false, false, scriptEngine);
		}

		/// <summary>
		/// Disposes a Component directly; any other object has its Dispose method called by name.
		/// </summary>
		private static void DisposeObject(object target, VsaEngine scriptEngine)
		{
			if (target is Component)
			{
				((Component)target).Dispose();
			}
			else
			{
				CallMember(target, "Dispose", new object[0], scriptEngine);
			}
		}

		/// <summary>
		/// Shutdown pass over all tab windows, using its own engine because it is static.
		/// </summary>
		public static void closing()
		{
			VsaEngine scriptEngine = VsaEngine.CreateEngineWithType(typeof(TabPanel).TypeHandle);
			foreach (DictionaryEntry entry in TabWindows)
			{
				object tab = entry.Value;
				// A DBNull entry ends the whole pass, not just this entry, so windows after it are
				// not saved or disposed.
				if (Microsoft.JScript.Equality.JScriptEquals(tab, DBNull.Value))
				{
					return;
				}
				if (Microsoft.JScript.Convert.ToBoolean(GetMember(tab, "IsDisposed", scriptEngine), true))
				{
					continue;
				}
				// Before disposal, a live text area's contents are written to the file path stored
				// in txph, so edits survive shutdown.
				if (!Microsoft.JScript.Equality.JScriptEquals(GetMember(tab, "tx4", scriptEngine), DBNull.Value))
				{
					if (!Microsoft.JScript.Convert.ToBoolean(GetMember(GetMember(tab, "tx4", scriptEngine), "IsDisposed", scriptEngine), true))
					{
						if (!string.IsNullOrEmpty(Microsoft.JScript.Convert.ToString(GetMember(tab, "txph", scriptEngine), true)))
						{
							string text = Microsoft.JScript.Convert.ToString(GetMember(GetMember(tab, "tx4", scriptEngine), "Text", scriptEngine), true);
							TextFileStore.WriteText(text, Microsoft.JScript.Convert.ToString(GetMember(tab, "txph", scriptEngine), true));
						}
						DisposeObject(GetMember(tab, "tx4", scriptEngine), scriptEngine);
					}
				}
				DisposeObject(tab, scriptEngine);
			}
		}

		/// <summary>
		/// Initial state: no front tab, counters at 1, and an order list holding only the
		/// separator.
		/// </summary>
		private void InitializeState()
		{
			tabId = "";
			tabCh = 1;
			NextTabIndex = 1;
			taborder = "^";
		}

		/// <summary>
		/// Entry point for command strings. A string not starting with '`' is treated as a bare
		/// verb under the "22" key. The string must be non-empty, because g[0] is read first.
		/// </summary>
		public virtual object HandleCommand(string g)
		{
			if (g[0] != '`')
			{
				g = "`22" + g;
			}
			string a = "";
			// Everything from the first '^' onward, caret included, becomes the payload a. For
			// "`22eval^1+1", g becomes "`22eval" and a becomes "^1+1".
			int c = g.IndexOf('^');
			if (c != -1)
			{
				a = g.Substring(c);
				g = g.Substring(0, c);
			}
			object e = ScriptBridge.ExtractDelimited(g, "22");
			object h = "";
			switch (e as string)
			{
			// Returns the stored record for the given id, or for the front tab when no id is
			// given.
			case "getg":
				h = ScriptBridge.ExtractDelimited(g, "id");
				if (Microsoft.JScript.Equality.JScriptEquals(h, ""))
				{
					h = tabId;
				}
				return ClientData.m("`ssid" + Microsoft.JScript.Convert.ToString(h, true), tabs3);
			// Modes 2, 1 and 4 choose how tabWork3 treats a missing or existing tab; see tabWork3.
			case "work":
				tabWork3(g, 2, a);
				break;
			case "ur":
				tabWork3(g, 1, a);
				break;
			case "go":
				tabWork3(g, 4, a);
				break;
			case "new":
				tabNew(g, a);
				break;
			case "id":
				return tabId;
			case "this":
				if (Microsoft.JScript.Equality.JScriptEquals(tabId, ""))
				{
					return DBNull.Value;
				}
				if (Microsoft.JScript.Equality.JScriptEquals(TabWindows[tabId], DBNull.Value))
				{
					return DBNull.Value;
				}
				return TabWindows[tabId];
			// Evaluates the payload without its leading caret as JScript in this panel's engine. A
			// thrown error is returned as its message text instead of being rethrown.
			case "eval":
				try
				{
					return Microsoft.JScript.Eval.JScriptEvaluate(a == "" ? a : a.Substring(1), null, Engine);
				}
				catch (Exception o)
				{
					object error = Microsoft.JScript.Try.JScriptExceptionValue(o, Engine);
					return GetMember(error, "message", Engine);
				}
			case "refresh":
				h = ScriptBridge.ExtractDelimited(g, "id");
				if (Microsoft.JScript.Equality.JScriptEquals(h, ""))
				{
					h = tabId;
				}
				// Repaints the window only for records with an empty type (web tabs) that already
				// have a window.
				g = ClientData.m("`ssid" + Microsoft.JScript.Convert.ToString(h, true), tabs3);
				if (g == "")
				{
					break;
				}
				if (Microsoft.JScript.Equality.JScriptEquals(ScriptBridge.ExtractDelimited(g, "ty"), "") && !Microsoft.JScript.Equality.JScriptEquals(TabWindows[h], DBNull.Value))
				{
					object window = TabWindows[h];
					if (window is Control)
					{
						((Control)window).Refresh();
					}
					else
					{
						CallMember(window, "Refresh", new object[0], Engine);
					}
				}
				break;
			case "close":
				tabClose(ScriptBridge.ExtractDelimited(g, "id"));
				break;
			case "textarea":
				h = textareaadd(g);
				break;
			case "gettextarea":
				return gettextarea(ScriptBridge.ExtractDelimited(g, "id"));
			case "getiframe":
				return getiframe(ScriptBridge.ExtractDelimited(g, "id"));
			case "item":
				return getItem(ScriptBridge.ExtractDelimited(g, "id"));
			case "iframe":
				h = iframeadd(g);
				break;
			case "rtab":
				h = restoreTab(g, a);
				break;
			case "state":
				object item = getItem(ScriptBridge.ExtractDelimited(g, "id"));
				// A tab with no window reports state 0.
				if (Microsoft.JScript.Equality.JScriptEquals(item, DBNull.Value))
				{
					return 0;
				}
				return GetMember(item, "state3", Engine);
			default:
				break;
			}
			return h;
		}

		/// <summary>
		/// With an id: mode 1 or 4 opens a new tab when no record exists, while an existing tab is
		/// brought to front, after navigating first in mode 4. Mode 2 only fronts existing tabs.
		/// </summary>
		public virtual void tabWork3(string command, object mode, object tx)
		{
			object id = ScriptBridge.ExtractDelimited(command, "id");
			string record = "";
			if (!Microsoft.JScript.Equality.JScriptEquals(id, ""))
			{
				record = ClientData.m("`ssid" + Microsoft.JScript.Convert.ToString(id, true), tabs3);
				if (record == "")
				{
					if (Microsoft.JScript.Equality.JScriptEquals(mode, 1) || Microsoft.JScript.Equality.JScriptEquals(mode, 4))
					{
						tabNew(command, "");
					}
				}
				else
				{
					if (Microsoft.JScript.Equality.JScriptEquals(mode, 4))
					{
						string url = WebPage.urlWork(Microsoft.JScript.Convert.ToString(ScriptBridge.ExtractDelimited(command, "ur"), true));
						if (url != "")
						{
							CallMember(TabWindows[id], "Navigate", new object[] { url }, Engine);
						}
					}
					tabFront(id);
				}
			}
			else
			{
				// Without an id, the command targets the front tab: editor tabs ignore it,
				// generated "pP_" tabs navigate in place, and any other tab opens a new one, but
				// only in mode 1.
				object type = ScriptBridge.ExtractDelimited(ClientData.m("`ssid" + Microsoft.JScript.Convert.ToString(tabId, true), tabs3), "ty");
				if (Microsoft.JScript.Equality.JScriptEquals(type, "edit"))
				{
					return;
				}
				// tabId is held as an object, so StartsWith is called late bound.
				if (Microsoft.JScript.Convert.ToBoolean(CallMember(tabId, "StartsWith", new object[] { "pP_" }, Engine), true))
				{
					string url = WebPage.urlWork(Microsoft.JScript.Convert.ToString(ScriptBridge.ExtractDelimited(command, "ur"), true));
					if (url != "")
					{
						CallMember(TabWindows[tabId], "Navigate", new object[] { url }, Engine);
					}
				}
				else if (Microsoft.JScript.Equality.JScriptEquals(mode, 1))
				{
					tabNew(command, "");
				}
			}
		}

		/// <summary>
		/// Creates a tab from a command record and returns "`id" plus its id. An existing id with a
		/// record is only fronted, and Empty is returned.
		/// </summary>
		public virtual object tabNew(object g, object tx)
		{
			object i = ScriptBridge.ExtractDelimited(g, "id");
			if (Microsoft.JScript.Equality.JScriptEquals(i, ""))
			{
				// Generates the next "pP_" id and prepends it to the record, so later key reads
				// find this id.
				NextTabIndex = Microsoft.JScript.Convert.ToNumber(NextTabIndex) + 1;
				i = "pP_" + Microsoft.JScript.Convert.ToString(NextTabIndex, true);
				g = "`id" + Microsoft.JScript.Convert.ToString(i, true) + Microsoft.JScript.Convert.ToString(g, true);
			}
			else
			{
				if (ClientData.m("gt`ssid" + Microsoft.JScript.Convert.ToString(i, true), tabs3) != "")
				{
					tabFront(i);
					return Microsoft.JScript.Empty.Value;
				}
			}
			object r = ScriptBridge.ExtractDelimited(g, "ty");
			if (Microsoft.JScript.Equality.JScriptEquals(r, "edit"))
			{
				try
				{
					object z = ScriptBridge.ExtractDelimited(g, "ph");
					string h = "";
					if (!Microsoft.JScript.Equality.JScriptEquals(z, ""))
					{
						// Editor tabs are deduplicated by the MD5 of the lower-cased path. If a
						// record already carries "`pm" with that hash, the existing tab is fronted
						// and its id returned instead of opening the file twice.
						h = FileResolver.GetMD5(Microsoft.JScript.Convert.ToString(z, true).ToLower());
						if (tabs3.IndexOf("`pm" + h, StringComparison.Ordinal) != -1)
						{
							i = ClientData.m("`zdid`sspm" + h, tabs3);
							tabFront(i);
							return "`id" + Microsoft.JScript.Convert.ToString(i, true);
						}
						g = ClientData.m("gt`22make^`pm" + h, Microsoft.JScript.Convert.ToString(g, true));
					}
					// The record is appended before the window exists, so tabFront can find it.
					tabs3 = tabs3 + "^" + Microsoft.JScript.Convert.ToString(g, true);

					object editor = GetMember(form3.globalScope, "edit3b", Engine);
					// The editor control is built by edit3b.te from the record and filled into
					// this panel.
					TabWindows[i] = CallMember(editor, "te", new object[] { g }, Engine);
					object control = TabWindows[i];
					SetMember(control, "Dock", DockStyle.Fill, Engine);

					this.Controls.Add((Control)control);

					SetMember(control, "ShowVRuler", false, Engine);
					// A payload longer than one character becomes the text, minus its leading
					// caret; otherwise edit3b.read3 loads the content.
					if (Microsoft.JScript.Convert.ToString(tx, true).Length > 1)
					{
						SetMember(control, "Text", Microsoft.JScript.Convert.ToString(tx, true).Substring(1), Engine);
					}
					else
					{
						CallMember(GetMember(form3.globalScope, "edit3b", Engine), "read3", new object[] { control }, Engine);
					}
				}
				catch (Exception o)
				{
					object error = Microsoft.JScript.Try.JScriptExceptionValue(o, Engine);
					MessageBox.Show("32433" + Microsoft.JScript.Convert.ToString(GetMember(error, "message", Engine), true));
				}
			}
			else
			{
				tabs3 = tabs3 + "^" + Microsoft.JScript.Convert.ToString(g, true);
				newWeb(g);
			}
			// When TextFileStore.Gt3 yields "ck" for "ba", the new tab is hidden and the current
			// tab is fronted instead, which opens it in the background.
			if (string.Equals(TextFileStore.Gt3(Microsoft.JScript.Convert.ToString(g, true), "ba"), "ck"))
			{
				SetMember(TabWindows[i], "Visible", false, Engine);
				i = tabId;
			}
			tabFront(i);
			tabChc();
			return "`id" + Microsoft.JScript.Convert.ToString(i, true);
		}

		/// <summary>
		/// Closes the given tab, or the front tab when none is given, and fronts the most recently
		/// used tab that still has a window. Returns "" in every case.
		/// </summary>
		public virtual string tabClose(object i)
		{
			if (Microsoft.JScript.Equality.JScriptEquals(i, "") || Microsoft.JScript.Equality.JScriptEquals(i, DBNull.Value))
			{
				i = tabId;
			}
			if (Microsoft.JScript.Equality.JScriptEquals(i, "") || Microsoft.JScript.Equality.JScriptEquals(i, DBNull.Value))
			{
				return "";
			}
			// The result of ClientData.m with a save command for this id replaces tabs3.
			tabs3 = ClientData.m("`22save`ssid" + Microsoft.JScript.Convert.ToString(i, true) + "^", tabs3);
			if (!Microsoft.JScript.Equality.JScriptEquals(TabWindows[i], DBNull.Value))
			{
				object a = TabWindows[i];
				// A text area is saved to its txph file and disposed before its parent window. The
				// web view in wb4 is disposed too.
				if (!Microsoft.JScript.Equality.JScriptEquals(GetMember(a, "tx4", Engine), DBNull.Value))
				{
					if (!Microsoft.JScript.Convert.ToBoolean(GetMember(GetMember(a, "tx4", Engine), "IsDisposed", Engine), true))
					{
						if (!string.IsNullOrEmpty(Microsoft.JScript.Convert.ToString(GetMember(a, "txph", Engine), true)))
						{
							string text = Microsoft.JScript.Convert.ToString(GetMember(GetMember(a, "tx4", Engine), "Text", Engine), true);
							TextFileStore.WriteText(text, Microsoft.JScript.Convert.ToString(GetMember(a, "txph", Engine), true));
						}
						DisposeObject(GetMember(a, "tx4", Engine), Engine);
					}
				}
				if (!Microsoft.JScript.Equality.JScriptEquals(GetMember(a, "wb4", Engine), DBNull.Value))
				{
					if (!Microsoft.JScript.Convert.ToBoolean(GetMember(GetMember(a, "wb4", Engine), "IsDisposed", Engine), true))
					{
						DisposeObject(GetMember(a, "wb4", Engine), Engine);
					}
				}
				DisposeObject(a, Engine);
				TabWindows.Remove(i);
			}
			// Removes the id from the order list. "^pP_3^pP_2^" becomes "^pP_2^" after closing
			// pP_3.
			taborder = Microsoft.JScript.Convert.ToString(taborder, true).Replace("^" + Microsoft.JScript.Convert.ToString(i, true) + "^", "^");
			string[] d = Microsoft.JScript.Convert.ToString(taborder, true).Split('^');
			tabId = "";
			// Split leaves an empty first element from the leading caret, so the scan starts at
			// index 1. The first id with a window becomes the front tab.
			int e = 1;
			while (e < d.Length)
			{
				if (!Microsoft.JScript.Equality.JScriptEquals(TabWindows[d[e]], DBNull.Value))
				{
					tabId = d[e];
					SetMember(TabWindows[tabId], "Visible", true, Engine);
					string g = ClientData.m("gt`ssid" + Microsoft.JScript.Convert.ToString(tabId, true), tabs3);
					if (Microsoft.JScript.Equality.JScriptEquals(ScriptBridge.ExtractDelimited(g, "ty"), "edit"))
					{
						// An editor becoming front is registered with edit3b as its current
						// editor.
						SetMember(GetMember(form3.globalScope, "edit3b", Engine), "thisTec", TabWindows[tabId], Engine);
					}
					break;
				}
				e++;
			}
			tabChc();
			return "";
		}

		/// <summary>
		/// Attaches a text area to an existing tab window, creating it only once, and applies
		/// optional integer geometry from t3, l3, w3 and h3. Returns "`er1" when the tab has no
		/// window and "`ok" otherwise.
		/// </summary>
		public virtual string textareaadd(object g)
		{
			object i = ScriptBridge.ExtractDelimited(g, "id");
			object j = TabWindows[i];
			if (Microsoft.JScript.Equality.JScriptEquals(j, DBNull.Value))
			{
				return "`er1";
			}
			if (Microsoft.JScript.Equality.JScriptEquals(GetMember(j, "tx4", Engine), DBNull.Value))
			{
				SetMember(j, "tx4", new textarea(), Engine);
			}
			CallMember(GetMember(j, "Controls", Engine), "Add", new object[] { GetMember(j, "tx4", Engine) }, Engine);
			object t = ScriptBridge.ExtractDelimited(g, "t3");
			if (!Microsoft.JScript.Equality.JScriptEquals(t, ""))
			{
				// int.Parse throws on a non-integer value, which aborts the remaining settings.
				SetMember(GetMember(j, "tx4", Engine), "Top", int.Parse(Microsoft.JScript.Convert.ToString(t, true)), Engine);
			}
			t = ScriptBridge.ExtractDelimited(g, "l3");
			if (!Microsoft.JScript.Equality.JScriptEquals(t, ""))
			{
				SetMember(GetMember(j, "tx4", Engine), "Left", int.Parse(Microsoft.JScript.Convert.ToString(t, true)), Engine);
			}
			t = ScriptBridge.ExtractDelimited(g, "w3");
			if (!Microsoft.JScript.Equality.JScriptEquals(t, ""))
			{
				SetMember(GetMember(j, "tx4", Engine), "Width", int.Parse(Microsoft.JScript.Convert.ToString(t, true)), Engine);
			}
			t = ScriptBridge.ExtractDelimited(g, "h3");
			if (!Microsoft.JScript.Equality.JScriptEquals(t, ""))
			{
				SetMember(GetMember(j, "tx4", Engine), "Height", int.Parse(Microsoft.JScript.Convert.ToString(t, true)), Engine);
			}
			t = ScriptBridge.ExtractDelimited(g, "ph");
			// A path loads the file into the text area and is stored as txph, which tabClose and
			// closing() use to write the text back.
			if (!Microsoft.JScript.Equality.JScriptEquals(t, ""))
			{
				SetMember(GetMember(j, "tx4", Engine), "Text", TextFileStore.ReadText(Microsoft.JScript.Convert.ToString(t, true)), Engine);
				SetMember(j, "txph", t, Engine);
			}
			return "`ok";
		}

		public virtual object gettextarea(object i)
		{
			object j = TabWindows[i];
			if (Microsoft.JScript.Equality.JScriptEquals(j, DBNull.Value))
			{
				return DBNull.Value;
			}
			return GetMember(j, "tx4", Engine);
		}

		public virtual object getiframe(object i)
		{
			object j = TabWindows[i];
			if (Microsoft.JScript.Equality.JScriptEquals(j, DBNull.Value))
			{
				return DBNull.Value;
			}
			return GetMember(j, "wb4", Engine);
		}

		/// <summary>
		/// An empty or DBNull id means the front tab. Returns DBNull when no window exists.
		/// </summary>
		public virtual object getItem(object i)
		{
			if (Microsoft.JScript.Equality.JScriptEquals(i, DBNull.Value) || Microsoft.JScript.Equality.JScriptEquals(i, ""))
			{
				i = tabId;
			}
			object j = TabWindows[i];
			if (Microsoft.JScript.Equality.JScriptEquals(j, DBNull.Value))
			{
				return DBNull.Value;
			}
			return j;
		}

		/// <summary>
		/// Same as textareaadd, but for the embedded web view in wb4, and an "ur" value is
		/// navigated to as given.
		/// </summary>
		public virtual string iframeadd(object g)
		{
			object i = ScriptBridge.ExtractDelimited(g, "id");
			object j = TabWindows[i];
			if (Microsoft.JScript.Equality.JScriptEquals(j, DBNull.Value))
			{
				return "`er1";
			}
			if (Microsoft.JScript.Equality.JScriptEquals(GetMember(j, "wb4", Engine), DBNull.Value))
			{
				SetMember(j, "wb4", new iframe(), Engine);
			}
			CallMember(GetMember(j, "Controls", Engine), "Add", new object[] { GetMember(j, "wb4", Engine) }, Engine);
			object t = ScriptBridge.ExtractDelimited(g, "t3");
			if (!Microsoft.JScript.Equality.JScriptEquals(t, ""))
			{
				SetMember(GetMember(j, "wb4", Engine), "Top", int.Parse(Microsoft.JScript.Convert.ToString(t, true)), Engine);
			}
			t = ScriptBridge.ExtractDelimited(g, "l3");
			if (!Microsoft.JScript.Equality.JScriptEquals(t, ""))
			{
				SetMember(GetMember(j, "wb4", Engine), "Left", int.Parse(Microsoft.JScript.Convert.ToString(t, true)), Engine);
			}
			t = ScriptBridge.ExtractDelimited(g, "w3");
			if (!Microsoft.JScript.Equality.JScriptEquals(t, ""))
			{
				SetMember(GetMember(j, "wb4", Engine), "Width", int.Parse(Microsoft.JScript.Convert.ToString(t, true)), Engine);
			}
			t = ScriptBridge.ExtractDelimited(g, "h3");
			if (!Microsoft.JScript.Equality.JScriptEquals(t, ""))
			{
				SetMember(GetMember(j, "wb4", Engine), "Height", int.Parse(Microsoft.JScript.Convert.ToString(t, true)), Engine);
			}
			t = ScriptBridge.ExtractDelimited(g, "ur");
			if (!Microsoft.JScript.Equality.JScriptEquals(t, ""))
			{
				object k = GetMember(j, "wb4", Engine);
				CallMember(k, "Navigate", new object[] { t }, Engine);
			}
			return "`ok";
		}

		/// <summary>
		/// Rebuilds web tab records from saved text: the first '^' part is the id to front, and
		/// each later part is one record. Only records are appended; windows are created lazily by
		/// tabFront. Returns the number of records added.
		/// </summary>
		public virtual double restoreTab(object g2, object tx)
		{
			string text = Microsoft.JScript.Convert.ToString(tx, true);
			if (text.Length > 0 && text[0] == '^')
			{
				text = text.Substring(1);
			}
			string[] a = text.Split('^');
			object i = a[0];
			double x = 0;
			if (Microsoft.JScript.Equality.JScriptEquals(i, ""))
			{
				return 0;
			}
			int m = 1;
			while (m < a.Length)
			{
				object c = ScriptBridge.ExtractDelimited(a[m], "id");
				if (Microsoft.JScript.Equality.JScriptEquals(c, ""))
				{
					m++;
					continue;
				}
				// Saved "pP_" ids are renumbered to avoid clashing with current ones. If the saved
				// id matched the front id, the front id follows the new number; with NextTabIndex
				// at 3, "pP_5" becomes "pP_4". Clearing a[0] stops a second match.
				if (Microsoft.JScript.Convert.ToString(c, true).StartsWith("pP_", StringComparison.Ordinal))
				{
					// The counter advances even for records skipped further down.
					NextTabIndex = Microsoft.JScript.Convert.ToNumber(NextTabIndex) + 1;
					if (Microsoft.JScript.Equality.JScriptEquals(c, a[0]))
					{
						c = "pP_" + Microsoft.JScript.Convert.ToString(NextTabIndex, true);
						i = c;
						a[0] = "";
					}
					else
					{
						c = "pP_" + Microsoft.JScript.Convert.ToString(NextTabIndex, true);
					}
				}
				else
				{
					// Other ids are skipped when a record with that id already exists.
					if (ClientData.m("gt`ssid" + Microsoft.JScript.Convert.ToString(c, true), tabs3) != "")
					{
						m++;
						continue;
					}
				}
				object n = ScriptBridge.ExtractDelimited(a[m], "ty");
				string g = "";
				// Editor records are never restored.
				if (Microsoft.JScript.Equality.JScriptEquals(n, "edit"))
				{
					m++;
					continue;
				}
				g = "`id" + Microsoft.JScript.Convert.ToString(c, true);
				object e = ScriptBridge.ExtractDelimited(a[m], "01");
				if (!Microsoft.JScript.Equality.JScriptEquals(e, ""))
				{
					g = g + "`01" + Microsoft.JScript.Convert.ToString(e, true);
				}
				e = ScriptBridge.ExtractDelimited(a[m], "02");
				if (!Microsoft.JScript.Equality.JScriptEquals(e, ""))
				{
					g = g + "`02" + Microsoft.JScript.Convert.ToString(e, true);
				}
				// u2 is preferred over ur, and records with neither are dropped.
				e = ScriptBridge.ExtractDelimited(a[m], "u2");
				if (Microsoft.JScript.Equality.JScriptEquals(e, ""))
				{
					e = ScriptBridge.ExtractDelimited(a[m], "ur");
				}
				if (Microsoft.JScript.Equality.JScriptEquals(e, ""))
				{
					m++;
					continue;
				}
				g = g + "`ur" + Microsoft.JScript.Convert.ToString(e, true);
				tabs3 = tabs3 + "^" + g;
				x++;
				m++;
			}
			tabFront(i);
			tabChc();
			return x;
		}

		/// <summary>
		/// Makes a tab visible and hides the previous one, creating a missing web window from its
		/// record on demand. Unknown ids, and the tab already in front, return without change.
		/// </summary>
		public virtual string tabFront(object i)
		{
			string h = ClientData.m("`ssid" + Microsoft.JScript.Convert.ToString(i, true), tabs3);
			if (h == "")
			{
				return "";
			}
			if (Microsoft.JScript.Equality.JScriptEquals(TabWindows[i], DBNull.Value) && Microsoft.JScript.Equality.JScriptEquals(ScriptBridge.ExtractDelimited(h, "ty"), ""))
			{
				newWeb(h);
			}
			if (Microsoft.JScript.Equality.JScriptEquals(i, tabId))
			{
				return "";
			}
			if (!Microsoft.JScript.Equality.JScriptEquals(tabId, DBNull.Value) && !Microsoft.JScript.Equality.JScriptEquals(tabId, ""))
			{
				SetMember(TabWindows[tabId], "Visible", false, Engine);
			}
			// Runs before tabId changes so that hschang snapshots the outgoing tab.
			hschang(tabId);
			tabId = i;
			SetMember(TabWindows[i], "Visible", true, Engine);
			h = ClientData.m("gt`ssid" + Microsoft.JScript.Convert.ToString(i, true), tabs3);
			if (Microsoft.JScript.Equality.JScriptEquals(ScriptBridge.ExtractDelimited(h, "ty"), "edit"))
			{
				// For editor tabs, edit3b is told the new current editor and asked to check its
				// code for this id.
				SetMember(GetMember(form3.globalScope, "edit3b", Engine), "thisTec", TabWindows[i], Engine);
				CallMember(GetMember(form3.globalScope, "edit3b", Engine), "checkCode", new object[] { i }, Engine);
			}
			// Moves the id to the front of the order list. From "^" fronting pP_2 gives "^pP_2^",
			// and then fronting pP_3 gives "^pP_3^pP_2^".
			taborder = "^" + Microsoft.JScript.Convert.ToString(i, true) + Microsoft.JScript.Convert.ToString(taborder, true).Replace("^" + Microsoft.JScript.Convert.ToString(i, true) + "^", "^");
			tabCh = Microsoft.JScript.Convert.ToNumber(tabCh) + 1;
			return "";
		}

		/// <summary>
		/// Bumps tabCh only when tabs3 differs from the last snapshot, then takes a new snapshot.
		/// </summary>
		public virtual void tabChc()
		{
			if (Microsoft.JScript.Equality.JScriptEquals(oldtabs, tabs3))
			{
				return;
			}
			tabCh = Microsoft.JScript.Convert.ToNumber(tabCh) + 1;
			oldtabs = tabs3;
		}

		/// <summary>
		/// Creates and docks a web page window for the record's id, unless one already exists, so
		/// repeated calls are harmless.
		/// </summary>
		public virtual void newWeb(object g)
		{
			object i = ScriptBridge.ExtractDelimited(g, "id");
			if (!Microsoft.JScript.Equality.JScriptEquals(TabWindows[i], DBNull.Value))
			{
				return;
			}
			TabWindows[i] = new WebPage();
			object j = TabWindows[i];
			SetMember(j, "Dock", DockStyle.Fill, Engine);
			if (!Microsoft.JScript.Equality.JScriptEquals(AppSettings.fm1, DBNull.Value))
			{
				SetMember(j, "ObjectForScripting", AppSettings.fm1, Engine);
			}
			this.Controls.Add((Control)j);
			string key = "`22make`vvid" + Microsoft.JScript.Convert.ToString(i, true);
			// The page's own g value is passed through ClientData.m with this id, and the result
			// is stored back.
			SetMember(j, "g", ClientData.m(key, Microsoft.JScript.Convert.ToString(GetMember(j, "g", Engine), true)), Engine);
			// Title changes and new-window requests from the page call back into
			// web5_DocumentTitleChanged3 and OpenUrlInNewTab on this panel.
			SetMember(j, "documentTitle", new LateBinding("web5_DocumentTitleChanged3", this).GetValue2(), Engine);
			SetMember(j, "newWindow", new LateBinding("OpenUrlInNewTab", this).GetValue2(), Engine);
			string k = WebPage.urlWork(Microsoft.JScript.Convert.ToString(ScriptBridge.ExtractDelimited(g, "ur"), true));
			if (k != "")
			{
				CallMember(j, "Navigate", new object[] { k }, Engine);
			}
		}

		public virtual void Navigate(object ur)
		{
			OpenUrlInNewTab(Microsoft.JScript.Convert.ToString(ur, true));
		}

		/// <summary>
		/// For editor tabs only, computes a hash of the editor text and edit3b's hs value and
		/// stores both, with the id, into tabs3 through ClientData.m.
		/// </summary>
		public virtual void hschang(object i)
		{
			string a = ClientData.m("`ssid" + Microsoft.JScript.Convert.ToString(i, true), tabs3);
			object c = ScriptBridge.ExtractDelimited(a, "ty");
			if (!Microsoft.JScript.Equality.JScriptEquals(c, "edit"))
			{
				return;
			}
			object d = GetMember(TabWindows[i], "Text", Engine);
			string e = FileResolver.strhash(Microsoft.JScript.Convert.ToString(d, true));
			string hs = Microsoft.JScript.Convert.ToString(CallMember(GetMember(form3.globalScope, "edit3b", Engine), "hs", new object[] { TabWindows[i] }, Engine), true);
			tabs3 = ClientData.m("`22make^`ssid" + Microsoft.JScript.Convert.ToString(i, true) + "`h2" + e + "`hs" + hs, tabs3);
		}

		/// <summary>
		/// A bare URL is wrapped as the "ur" value, and tabNew then gives it a generated id. The
		/// string must be non-empty.
		/// </summary>
		public virtual void OpenUrlInNewTab(string g)
		{
			if (g[0] != '`')
			{
				g = "`ur" + g;
			}
			tabNew(g, "");
		}

		public virtual void web5_DocumentTitleChanged3(string t)
		{
			if (t == "")
			{
				return;
			}
			object i = ScriptBridge.ExtractDelimited(t, "@i");
			if (Microsoft.JScript.Equality.JScriptEquals(i, ""))
			{
				return;
			}
			tabs3 = ClientData.m("`22make`ssid" + Microsoft.JScript.Convert.ToString(i, true) + "`vv02" + Microsoft.JScript.Convert.ToString(ScriptBridge.ExtractDelimited(t, "01"), true), tabs3);
			tabChc();
		}
	}
}
