/*
 * Runs the editor window's command layer on JScript late binding. E and E2 split backtick-keyed
 * command strings, read fields with Gt3, and route them to the tab host wb2, the shared editor
 * object edit3b held in A, or file handling. Tab records are "^"-separated entries in
 * TabPanel.tabs3, which tempSaveAll walks to back up changed edit tabs through tempSaveFile and to
 * write one combined state file. open3 opens files into new edit tabs, and fileCheck watches a
 * hand-off file that the "open3.txt" command later reads and deletes. Scripts run through
 * evalInFrame, which exposes chosen C# values as named JScript locals.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Microsoft.JScript;
using Microsoft.JScript.Vsa;

namespace jjj {
public partial class form3
{
	
	public object h { get { return variableCache; } set { variableCache = value; } }
	public object splitter1;
	public object splitter2;
	public object button2;
	public object wb1;
	public object wb2;
	/// <summary>
	/// A is static, so every form3 instance reads and writes the same global scope; "path",
	/// "edit3b", "fileopen", "fsw3", "mmm" and "open3a" are all stored on it by late binding.
	/// </summary>
	public static object A { get { return globalScope; } set { globalScope = value; } }
	public object f1 { get { return pendingOne; } set { pendingOne = value; } }
	public object f2 { get { return pendingTwo; } set { pendingTwo = value; } }
	public object f3 { get { return pendingThree; } set { pendingThree = value; } }
	/// <summary>
	/// The setter casts to form3, so assigning any other non-null type throws InvalidCastException.
	/// </summary>
	public static object fm3 { get { return currentForm; } set { currentForm = (form3)value; } }
	public static object ss { get { return sessionState; } set { sessionState = value; } }
	
	/// <summary>
	/// The argument g is ignored; the same fixed text is shown on every call.
	/// </summary>
	public static void riMenu23(string g)
	{
		System.Windows.Forms.MessageBox.Show("asdf");
	}
	
	public virtual string w(object  n)
	{
		return AppHost.client.interface3.w(str(n));
	}
	
	/// <summary>
	/// Builds one state string from every edit tab and backs up changed text along the way. A tab's
	/// text is copied to a backup only when its last recorded edit time "et" is more than 10
	/// seconds older than now and its hash differs from the saved hash edit3b.hs reports.
	/// </summary>
	public virtual void tempSaveAll()
	{
		ArrayObject pieces = Globals.ConstructArrayLiteral(new object[0]);
		
		double now = AppHost.client.TextFileStore.IntTime();
		
		// Each "^"-separated piece is one tab record of backtick-keyed fields, such as
		// "`id..`tyedit`et..".
		ArrayObject records = StringPrototype.split(jjj.TabPanel.tabs3, engine, "^", Microsoft.JScript.Missing.Value);
		double i = 0;
		
		while (i < num(records.length))
		{
			object id = Gt3(records[i], "id");
			// Records with no id are skipped entirely.
			if (Equality.JScriptEquals(id, ""))
			{}
			else
			{
				if (Equality.JScriptEquals(Gt3(records[i], "ty"), "edit"))
				{
					object item = callMember(wb2, "getItem", id);
					if (!isNullValue(item))
					{
						object record = records[i];
						
						object text = getMember(item, "Text");
						
						if (!Equality.JScriptEquals(text, ""))
						{
							string hash = AppHost.client.FileResolver.strhash(str(text));
							object editTime = AppHost.client.TextFileStore.Gt3(str(record), "et");
							// A record with no "et" counts as time 0, so it always passes the
							// 10-second age check.
							if (Equality.JScriptEquals(editTime, ""))
							{
								editTime = 0;
							}
							else
							{
								editTime = num(editTime);
							}
							
							object savedHash = callMember(getMember(A, "edit3b"), "hs", item);
							if (num(editTime) < now - 10 && !Equality.JScriptEquals(savedHash, hash))
							{
								// Merges a fresh "et" and "h2" into the tab's record before
								// backing up the text, so the same tab is not copied again until
								// 10 more seconds have passed.
								jjj.TabPanel.tabs3 = AppHost.client.ClientData.m("`22make^`ssid" + str(id) + "`et" + Microsoft.JScript.Convert.ToString(now) + "`h2" + hash, jjj.TabPanel.tabs3);
								
								tempSaveFile(id);
							}
							
							// Uses the record as read at the start of the loop, not the updated
							// one. The length prefix lets a reader split entries without escaping;
							// record "`id3" becomes "|g4|`id3".
							pieces[pieces.length] = "|g" + str(getMember(record, "length")) + "|" + str(record);
							
							// The text is stored only while it differs from the saved file, so
							// unchanged tabs contribute just their record.
							if (!Equality.JScriptEquals(savedHash, hash))
							{
								pieces[pieces.length] = "|t" + str(getMember(text, "length")) + "|" + str(text);
							}
						}
					}
				}
			}
			
			i = i + 1;
		}
		
		string state = ArrayPrototype.join(pieces, "");
		
		// With no edit tabs, state is empty. An existing state file of 10 or more bytes is then
		// overwritten with the empty text so stale state is cleared. A missing or tiny file is
		// left alone.
		if (state.Length < 3)
		{
			//看是否有状态文件
			FileInfo stateFile = new FileInfo((str(getMember(A, "path")) + "5b\\tempclose.txt").Replace('\\', Path.DirectorySeparatorChar));
			if (!stateFile.Exists || stateFile.Length < 10)
			{
				return;
			}
		}
		
		jjj.ScriptBridge.WriteText("5b\\tempclose.txt", state);
	}
	
	/// <summary>
	/// Returns the field value after "`"+n up to the next backtick, or "" when a is null or the key
	/// is absent. The fixed +3 skips the backtick and a two-character key, so keys are read as two
	/// characters. For example, Gt3("`id7`tyedit", "ty") finds index 4, takes "edit" from index 7,
	/// finds no further backtick and returns "edit".
	/// </summary>
	public virtual object Gt3(object  a, object  n)
	{
		if (isNullValue(a))
		{
			return "";
		}
		object b = callMember(a, "indexOf", "`" + str(n));
		if (Equality.JScriptEquals(b, -1))
		{
			return "";
		}
		a = callMember(a, "substring", num(b) + 3);
		b = callMember(a, "indexOf", "`");
		if (Equality.JScriptEquals(b, -1))
		{
			return a;
		}
		return callMember(a, "substring", 0, b);
	}
	
	
	/// <summary>
	/// Every ff and ff2 overload forwards to action3 with the sender's Name (ff) or Text (ff2) as
	/// the action key and a label naming the event-args type.
	/// </summary>
	public virtual void ff(object  sender, System.EventArgs  e)
	{
		this.action3(getMember(sender, "Name"), "EventArgs", e, sender);
	}
	
	public virtual void ff2(object  sender, System.EventArgs  e)
	{
		this.action3(getMember(sender, "Text"), "EventArgs", e, sender);
	}
	
	public virtual void ff(object  sender, System.Windows.Forms.FormClosingEventArgs  e)
	{
		this.action3(getMember(sender, "Name"), "FormClosingEventArgs", e, sender);
	}
	
	public virtual void ff(object  sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs  e)
	{
		this.action3(getMember(sender, "Name"), "WebBrowserDocumentCompletedEventArgs", e, sender);
	}
	
	public virtual void ff(object  sender, System.Windows.Forms.MouseEventArgs  e)
	{
		this.action3(getMember(sender, "Name"), "MouseEventArgs", e, sender);
	}
	
	public virtual void ff2(object  sender, System.Windows.Forms.MouseEventArgs  e)
	{
		this.action3(getMember(sender, "Text"), "MouseEventArgs", e, sender);
	}
	
	public virtual void ff(object  sender, System.Windows.Forms.DragEventArgs  e)
	{
		this.action3(getMember(sender, "Name"), "DragEventArgs", e, sender);
	}
	/// <summary>
	/// Uses the label "3DragEventArgs" so action3 can tell this handler apart from the plain
	/// DragEventArgs one.
	/// </summary>
	public virtual void ff3(object  sender, System.Windows.Forms.DragEventArgs  e)
	{
		this.action3(getMember(sender, "Name"), "3DragEventArgs", e, sender);
	}
	
	
	/// <summary>
	/// Resolves m to script text and runs it, returning the final value of the local t. When m
	/// carries a non-empty "re" field, the resolved text is returned without running it.
	/// </summary>
	public virtual object csjs(object  m)
	{
		object g = m;
		object t2 = jjj.ScriptBridge.ResolvePath(m);
		if (!Equality.JScriptEquals(jjj.ScriptBridge.ExtractDelimited(m, "re"), ""))
		{
			return t2;
		}
		
		object t = "";
		try
		{
			// Index 3 in the returned locals is t, matching its position in the names array.
			object[] locals = evalInFrame(t2, new string[] { "m", "g", "t2", "t" }, new object[] { m, g, t2, t }, false);
			t = locals[3];
		}
		catch (Exception er)
		{
			// Errors come back as a string starting with an "`--er" field, followed by the
			// message, a newline and the failing script.
			t = "`--er`08csjs " + str(errorMessage(er)) + "\n" + str(t2);
		}
		
		return str(t);
	}
	
	
	
	
	
	public virtual string jd3(object  ph)
	{
		
		return AppHost.client.FileResolver.jdFile(str(ph));
	}
	/// <summary>
	/// When E2 throws, the message is shown and null is returned.
	/// </summary>
	public virtual object E(object  m)
	{
		object t = null;
		try
		{
			t = E2(m);
		}
		catch (Exception e)
		{
			
			this.alert(errorMessage(e));
		}
		return t;
		
	}
	
	
	/// <summary>
	/// Command dispatcher. Text after the first "^" becomes the payload tx, and the part before it
	/// is the header g. The command name is the "22" field, and a bare header such as "save"
	/// becomes "`22save". The target tab is the "id" field, or wb2's current tabId when absent.
	/// </summary>
	public virtual object E2(object  n)
	{
		// tx stays DBNull.Value when there is no "^", which isNullValue treats as "no payload".
		object tx = System.DBNull.Value;
		object g;
		object a1 = null;
		object c1;
		object ty;
		object i;
		object o;
		object g2;
		
		c1 = callMember(n, "indexOf", "^");
		if (!Equality.JScriptEquals(c1, -1))
		{
			tx = callMember(n, "substring", num(c1) + 1);
			g = callMember(n, "substr", 0, c1);
		}
		else
		{
			g = n;
		}
		if (!str(g).StartsWith("`", StringComparison.Ordinal))
		{
			g = "`22" + str(g);
		}
		
		ty = Gt3(g, "22");
		
		i = Gt3(g, "id");
		if (Equality.JScriptEquals(i, ""))
		{
			i = getMember(wb2, "tabId");
		}
		
		string command = str(ty);
		if (command == "getg")
		{
			if (!isNullValue(tx))
			{
				// A payload longer than 2 characters is merged into the tab's record in tabs3, and
				// tabCh is bumped; otherwise the tab's record is returned instead.
				if (num(getMember(tx, "length")) > 2)
				{
					jjj.TabPanel.tabs3 = AppHost.client.ClientData.m("`22make`^`ssid" + str(i) + str(tx), jjj.TabPanel.tabs3);
					setMember(wb2, "tabCh", num(getMember(wb2, "tabCh")) + 1);
					return Microsoft.JScript.Empty.Value;
				}
			}
			return callW(wb2, "getg`id" + str(i));
		}
		if (command == "phview")
		{
			a1 = callW(wb2, "getg");
			this.Text = "www.editor.example - " + str(Gt3(a1, "ph")) + " " + str(Gt3(a1, "cd"));
			return Microsoft.JScript.Empty.Value;
		}
		if (command == "open3.txt")
		{
			FileInfo handOff = new FileInfo((str(getMember(A, "path")) + "5b\\open3.txt").Replace('\\', Path.DirectorySeparatorChar));
			if (!handOff.Exists)
			{
				return "";
			}
			// A hand-off file under 10 bytes is treated as empty and left in place.
			if (handOff.Length < 10)
			{
				return "";
			}
			a1 = jjj.ScriptBridge.ReadText(handOff.FullName);
			// Deleting after reading lets each hand-off be consumed only once.
			handOff.Delete();
			
			return a1;
		}
		if (command == "tabFront")
		{
			if (Equality.JScriptEquals(i, ""))
			{
				return "";
			}
			callMember(wb2, "tabFront", i);
			return "";
		}
		if (command == "open")
		{
			open3(g);
			
			return "";
		}
		// Tabs whose record has no "ty" close at once. Other tabs fall through to the edit-tab
		// checks and reach the second "close" branch below.
		if (command == "close")
		{
			if (Equality.JScriptEquals(i, ""))
			{
				return Microsoft.JScript.Empty.Value;
			}
			a1 = callW(wb2, "getg`id" + str(i));
			if (Equality.JScriptEquals(Gt3(a1, "ty"), ""))
			{
				callW(wb2, "close`id" + str(i));
				return Microsoft.JScript.Empty.Value;
			}
		}
		if (command == "msg")
		{
			// The message window is created lazily and recreated once disposed, so a closed window
			// is never reused.
			if (isNullValue(getMember(A, "mmm")))
			{
				setMember(A, "mmm", new AppHost.client.msg3());
			}
			else if (Microsoft.JScript.Convert.ToBoolean(getMember(getMember(A, "mmm"), "IsDisposed"), true))
			{
				setMember(A, "mmm", new AppHost.client.msg3());
			}
			
			callW(getMember(A, "mmm"), Gt3(g, "08"));
			this.Focus();
			return Microsoft.JScript.Empty.Value;
		}
		
		// Every command from here on needs an existing item for the tab id, and the current tab
		// from wb2's "getg" must be an edit tab.
		if (Equality.JScriptEquals(i, ""))
		{
			return "";
		}
		o = callMember(wb2, "getItem", i);
		if (isNullValue(o))
		{
			return "";
		}
		g2 = callW(wb2, "getg");
		if (!Equality.JScriptEquals(Gt3(g2, "ty"), "edit"))
		{
			return "";
		}
		
		// Points edit3b at this tab's item before any editor operation runs.
		setMember(getMember(A, "edit3b"), "tec", o);
		
		if (command == "select")
		{
			object start = num(AppHost.client.ClientData.Gt3(str(g), "ss"));
			object end = num(AppHost.client.ClientData.Gt3(str(g), "se"));
			// A missing or non-numeric "ss" or "se" field makes num return NaN, so the selection
			// is skipped.
			if (GlobalObject.isNaN(start))
			{
				return "";
			}
			if (GlobalObject.isNaN(end))
			{
				return "";
			}
			
			callMember(getMember(A, "edit3b"), "select3", start, end);
			
			return "";
		}
		if (command == "this")
		{
			return o;
		}
		if (command == "focus")
		{
			System.Windows.Forms.Control control = o as System.Windows.Forms.Control;
			if (control != null)
			{
				control.Focus();
			}
			else
			{
				callMember(o, "Focus");
			}
			return "";
		}
		if (command == "id")
		{
			return i;
		}
		if (command == "selectText" || command == "selectStart" || command == "selectEnd" || command == "insert" || command == "replace" || command == "text" || command == "delete" || command == "tab" || command == "shiftTab" || command == "backspace" || command == "gotoline" || command == "lineinfo")
		{
			// Passes the whole original command n, payload included, on to edit3b's own E.
			return callE(n);
		}
		if (command == "goto")
		{
			double line = num(Gt3(g, "vv"));
			// Keeps 4 lines of context above the target. If "line" answers 10, top is 6 and the
			// scrollbar is set to 6*15+20 = 110, and a negative top is clamped to 0.
			double top = num(callE("line`vv" + Microsoft.JScript.Convert.ToString(line))) - 4;
			if (top < 0)
			{
				top = 0;
			}
			setMember(getMember(getMember(o, "ActiveTextAreaControl"), "vScrollBar"), "Value", top * 15 + 20);
			callMember(getMember(A, "edit3b"), "select3", line, line);
			return "";
		}
		if (command == "save")
		{
			return callMember(getMember(A, "edit3b"), "save3", o);
		}
		if (command == "eval")
		{
			try
			{
				// The script sees these names as locals with the current values; a2, a3, c2, c3
				// and f1 start as null and dr as 0.
				evalInFrame(tx, new string[] { "n", "tx", "g", "a1", "a2", "a3", "c1", "c2", "c3", "ty", "i", "f1", "o", "g2", "dr" }, new object[] { n, tx, g, a1, null, null, c1, null, null, ty, i, null, o, g2, 0 }, false);
			}
			catch (Exception e)
			{
				alert("出错w432 " + str(errorMessage(e)));
				
			}
			
			return "";
		}
		if (command == "close")
		{
			// Records shorter than 4 characters are treated as no open tab, and nothing is closed.
			if (num(getMember(g2, "length")) < 4)
			{
				return "";
			}
			a1 = Gt3(g2, "ph");
			object a2 = getMember(o, "Text");
			// An untitled, empty tab closes without asking and returns 5.
			if (Equality.JScriptEquals(a1, "") && Equality.JScriptEquals(a2, ""))
			{
				callW(wb2, "close`id" + str(i));
				return 5;
			}
			if (!Equality.JScriptEquals(a1, ""))
			{
				// A saved file whose text hash still matches edit3b's stored hash closes without
				// asking. An untitled tab with text always reaches the prompt.
				if (Equality.JScriptEquals(AppHost.client.FileResolver.strhash(str(a2)), callMember(getMember(A, "edit3b"), "hs", o)))
				{
					callW(wb2, "close`id" + str(i));
					return Microsoft.JScript.Empty.Value;
				}
			}
			
			DialogResult dr = MessageBox.Show("文件有修改，保存到“" + str(a1) + "”吗？", "保存文件", MessageBoxButtons.YesNoCancel);
			
			if (dr == DialogResult.No)
			{
				callW(wb2, "close`id" + str(i));
				return Microsoft.JScript.Empty.Value;
			}
			else if (dr == DialogResult.Yes)
			{
				// Yes closes the tab only when save3 returns 1. Cancel, or a failed save, leaves
				// the tab open and returns "".
				c1 = callMember(getMember(A, "edit3b"), "save3", o);
				if (Equality.JScriptEquals(c1, 1))
				{
					callW(wb2, "close`id" + str(i));
				}
			}
			return "";
		}
		
		return "";
	}
	
	/// <summary>
	/// With no path, the shared dialog is shown; cancelling it opens nothing. A path with no ":"
	/// that does not start with "\\" is taken as relative to the app folder (path). A new edit
	/// tab is created with the current time as "et" and the extension without its dot.
	/// </summary>
	public virtual string open3(object  g)
	{
		object a = Gt3(g, "ph");
		if (Equality.JScriptEquals(a, ""))
		{
			// One OpenFileDialog is created once and kept on A, so its folder is reused between
			// calls.
			if (isNullValue(getMember(A, "fileopen")))
			{
				setMember(A, "fileopen", new System.Windows.Forms.OpenFileDialog());
			}
			
			if (!string.IsNullOrEmpty(str(getMember(getMember(A, "fileopen"), "InitialDirectory"))))
			{
				DirectoryInfo folder = new DirectoryInfo(str(getMember(getMember(A, "fileopen"), "InitialDirectory")));
				// A remembered folder that no longer exists is cleared before the dialog opens.
				if (folder.Exists == false)
				{
					setMember(getMember(A, "fileopen"), "InitialDirectory", System.DBNull.Value);
				}
			}
			
			object dialog = getMember(A, "fileopen");
			// FileName is cleared first, so a cancelled dialog leaves it empty and the method
			// returns "".
			setMember(dialog, "FileName", "");
			System.Windows.Forms.Form dialogForm = dialog as System.Windows.Forms.Form;
			if (dialogForm != null)
			{
				dialogForm.ShowDialog();
			}
			else
			{
				callMember(dialog, "ShowDialog");
			}
			a = getMember(getMember(A, "fileopen"), "FileName");
			if (string.IsNullOrEmpty(str(a)))
			{
				return "";
			}
		}
		else
		{
			if (Equality.JScriptEquals(callMember(a, "IndexOf", ":"), -1))
			{
				if (!Microsoft.JScript.Convert.ToBoolean(callMember(a, "StartsWith", "\\\\"), true) && !str(a).StartsWith("/"))
				{
					a = str(getMember(A, "path")) + str(a);
				}
			}
		}
		FileInfo n = new FileInfo(str(a).Replace('\\', Path.DirectorySeparatorChar));
		a = n.FullName;
		
		// ".txt" gives "txt", and a name with no extension gives "".
		string extension = n.Extension.Length > 0 ? n.Extension.Substring(1) : "";
		callW(wb2, "new`tyedit`et" + AppHost.client.TextFileStore.IntTime().ToString() + "`ph" + str(a) + "`ex" + extension);
		
		return null;
		
	}
	
	/// <summary>
	/// Sets up the shared watcher on A.fsw3 for writes to 5b/open3.txt under the app path, creating
	/// the folder if needed. Each change only sets A.open3a to 1; the "open3.txt" command in E2
	/// reads the file. Errors are shown through alert, and "11" is returned either way.
	/// </summary>
	public virtual string fileCheck()
	{
		if (isNullValue(getMember(A, "fsw3")))
		{
			setMember(A, "fsw3", new System.IO.FileSystemWatcher());
		}
		try
		{
			object m = getMember(A, "fsw3");
			FileInfo n = new FileInfo((str(getMember(A, "path")) + "5b/open3.txt").Replace('\\', Path.DirectorySeparatorChar));
			if (!n.Directory.Exists)
			{
				n.Directory.Create();
			}
			setMember(m, "Path", (str(getMember(A, "path")) + "5b/").Replace('\\', Path.DirectorySeparatorChar));
			setMember(m, "Filter", "open3.txt");
			setMember(m, "IncludeSubdirectories", false);
			setMember(m, "NotifyFilter", System.IO.NotifyFilters.LastWrite);
			callMember(m, "add_Changed", new System.IO.FileSystemEventHandler(this.fsw31_Changed));
			setMember(m, "EnableRaisingEvents", true);
		}
		catch (Exception e)
		{
			
			this.alert(errorMessage(e));
		}
		return "11";
	}
	
	public virtual void fsw31_Changed(object  sender, System.IO.FileSystemEventArgs  e)
	{
		setMember(A, "open3a", 1);
	}
	
	/// <summary>
	/// Writes a timestamped copy of a tab's text into 5b/tempfile under the app path. The name is
	/// the tab's file name without its extension, or "temp&lt;id&gt;file" with the record's "ex"
	/// (default "txt") for untitled tabs, followed by year, month, day, hour and minute.
	/// </summary>
	internal virtual void tempSaveFile(object  i)
	{
		FileInfo file;
		int q;
		object item = callMember(wb2, "getItem", i);
		
		if (isNullValue(item))
		{
			return;
		}
		
		string record = AppHost.client.ClientData.m("`ssid" + str(i), jjj.TabPanel.tabs3);
		string backup = str(Gt3(record, "ph"));
		System.DateTime time = System.DateTime.Now;
		
		// Texts shorter than 10 characters are not backed up.
		if (num(getMember(getMember(item, "Text"), "length")) < 10)
		{
			return;
		}
		
		string extension;
		if (backup == "")
		{
			
			backup = str(getMember(A, "path")) + "5b\\tempfile\\" + "temp" + str(i) + "file";
			extension = "." + jjj.ScriptBridge.OrDefault(str(Gt3(record, "ex")), "txt");
		}
		else
		{
			file = new FileInfo(backup.Replace('\\', Path.DirectorySeparatorChar));
			extension = file.Extension;
			backup = str(getMember(A, "path")) + "5b\\tempfile\\" + file.Name.Substring(0, file.Name.Length - extension.Length);
		}
		backup = backup.Replace('\\', Path.DirectorySeparatorChar);
		backup = backup + time.Year + mm(time.Month) + mm(time.Day) + mm(time.Hour) + mm(time.Minute);
		file = new FileInfo(backup + extension);
		// When that minute's name is taken, the first free letter suffix a to z is added, so saves
		// in the same minute keep separate copies.
		if (file.Exists)
		{
			
			string letters = "abcdefghijklmnopqrstuvwxyz";
			q = 0;
			
			while(true)
			{
				if (!(q < letters.Length))
				{
					break;
				}
				file = new FileInfo(backup + letters[q] + extension);
				if (file.Exists)
				{}
				else
				{
					backup = backup + letters[q];
					break;
				}
				q = q + 1;
			}
			
		}
		
		jjj.ScriptBridge.WriteText(backup + extension, getMember(item, "Text"));
		
		//超过1000个时移除7天前的
		DirectoryInfo folder = new DirectoryInfo((str(getMember(A, "path")) + "5b\\tempfile\\").Replace('\\', Path.DirectorySeparatorChar));
		FileInfo[] files = folder.GetFiles();
		// Pruning runs only when the folder holds 1000 or more files, this copy included.
		// Only files older than 7 days are deleted.
		if (files.Length < 1000)
		{
			return;
		}
		
		time = System.DateTime.Now.AddDays(-7);
		
		q = 0;
		while (q < files.Length)
		{
			if (files[q].LastWriteTime < time)
			{
				files[q].Delete();
			}
			q = q + 1;
		}
	}
	
	/// <summary>
	/// Pads values below 10 to two digits: 7 gives "07" and 12 gives "12", so the timestamp parts
	/// keep a fixed width.
	/// </summary>
	public virtual object mm(object  n)
	{
		if (num(n) < 10)
		{
			return "0" + str(n);
		}
		
		return callMember(n, "ToString");
	}
	
	/// <summary>
	/// The three late-binding helpers convert the target to a JScript object with this form's
	/// engine and resolve the member by name at run time, so they work on both CLR objects and
	/// script objects.
	/// </summary>
	private object getMember(object target, string name)
	{
		LateBinding binding = new LateBinding(name);
		binding.obj = Microsoft.JScript.Convert.ToObject(target, engine);
		return binding.GetNonMissingValue();
	}
	
	private void setMember(object target, string name, object value)
	{
		LateBinding binding = new LateBinding(name);
		binding.obj = Microsoft.JScript.Convert.ToObject(target, engine);
		binding.SetValue(value);
	}
	
	private object callMember(object target, string name, params object[] args)
	{
		LateBinding binding = new LateBinding(name);
		binding.obj = Microsoft.JScript.Convert.ToObject(target, engine);
		return binding.Call(args, false, false, engine);
	}
	
	/// <summary>
	/// Calls the known w implementations directly and falls back to a late-bound "w" call for any
	/// other target.
	/// </summary>
	private object callW(object target, object command)
	{
		form3 form = target as form3;
		if (form != null)
		{
			return form.w(command);
		}
		awin3 window = target as awin3;
		if (window != null)
		{
			return window.w(str(command));
		}
		TabPanel panel = target as TabPanel;
		if (panel != null)
		{
			return panel.HandleCommand(str(command));
		}
		return callMember(target, "w", command);
	}
	
	/// <summary>
	/// Sends a command to edit3b's E, directly when it is a form3 and by late binding otherwise.
	/// </summary>
	private object callE(object command)
	{
		object editor = getMember(A, "edit3b");
		form3 form = editor as form3;
		if (form != null)
		{
			return form.E(command);
		}
		return callMember(editor, "E", command);
	}
	
	/// <summary>
	/// Pushes a stack frame whose locals are the given names, fills them with the values in order,
	/// and evaluates the code. It returns a copy of the locals after the run so callers can read
	/// values the script assigned. The frame is popped in finally, even when evaluation throws.
	/// </summary>
	private object[] evalInFrame(object code, string[] names, object[] values, bool restricted)
	{
		VsaEngine scriptEngine = engine;
		JSLocalField[] fields = new JSLocalField[names.Length];
		for (int x = 0; x < names.Length; x++)
		{
			fields[x] = new JSLocalField(names[x], typeof(object).TypeHandle, x);
		}
		Microsoft.JScript.StackFrame.PushStackFrameForMethod(this, fields, scriptEngine);
		try
		{
			values.CopyTo(((Microsoft.JScript.StackFrame)scriptEngine.ScriptObjectStackTop()).localVars, 0);
			if (restricted)
			{
				Eval.JScriptEvaluate(code, null, scriptEngine);
			}
			else
			{
				Eval.JScriptEvaluate(code, scriptEngine);
			}
			return (object[])((Microsoft.JScript.StackFrame)scriptEngine.ScriptObjectStackTop()).localVars.Clone();
		}
		finally
		{
			scriptEngine.PopScriptObject();
		}
	}
	
	/// <summary>
	/// Converts the exception to its JScript error value and reads that value's "message" member.
	/// </summary>
	private object errorMessage(Exception error)
	{
		return getMember(Try.JScriptExceptionValue(error, engine), "message");
	}
	
	/// <summary>
	/// Uses JScript loose equality against DBNull.Value rather than a reference check.
	/// </summary>
	private static bool isNullValue(object value)
	{
		return Equality.JScriptEquals(value, System.DBNull.Value);
	}
	
	private static string str(object value)
	{
		return Microsoft.JScript.Convert.ToString(value, true);
	}
	
	/// <summary>
	/// Uses JScript number conversion, so non-numeric text gives NaN instead of throwing.
	/// </summary>
	private static double num(object value)
	{
		return Microsoft.JScript.Convert.ToNumber(value);
	}
	
}
}
