using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Microsoft.JScript;
using Microsoft.JScript.Vsa;

[Serializable]
public class form3 : System.Windows.Forms.Form, INeedEngine
{
	
	public System.ComponentModel.IContainer components;
	public object h = new Hashtable();
	public object splitter1;
	public object splitter2;
	public object button2;
	public object wb1;
	public object wb2;
	public static object A = VsaEngine.CreateEngine().GetOriginalObjectConstructor().ConstructObject();
	public object f1;
	public object f2;
	public object f3;
	public static object fm3;
	public static object ss;
	[NonSerialized]
	private VsaEngine k;
	
	public static string eval6(string n)
	{
		VsaEngine scriptEngine = VsaEngine.CreateEngine();
		// This uses its own new engine, not the form's engine. Local n is slot 0 and t is slot 1;
		// the script returns its result by assigning t.
		Microsoft.JScript.StackFrame.PushStackFrameForStaticMethod(typeof(form3).TypeHandle, new JSLocalField[] { new JSLocalField("n", typeof(string).TypeHandle, 0), new JSLocalField("t", typeof(string).TypeHandle, 1) }, scriptEngine);
		try
		{
			object[] locals = ((Microsoft.JScript.StackFrame)scriptEngine.ScriptObjectStackTop()).localVars;
			locals[0] = n;
			locals[1] = "";
			Eval.JScriptEvaluate(n, scriptEngine);
			// The locals are read from the stack top again after evaluation, and slot 1 holds the
			// value the script left in t.
			locals = ((Microsoft.JScript.StackFrame)scriptEngine.ScriptObjectStackTop()).localVars;
			return str(locals[1]);
		}
		finally
		{
			scriptEngine.PopScriptObject();
		}
	}
	
	public static void riMenu23(string g)
	{
		System.Windows.Forms.MessageBox.Show("asdf");
	}
	
	/// <summary>
	/// A is shared static script state. "path3" is the start-up folder cut just after the last
	/// backslash before "\5sys". If that text is absent, LastIndexOf gives -1 and b becomes "".
	/// </summary>
	public form3()
	{
		components = new System.ComponentModel.Container();
		setMember(A, "test", false);
		string b = System.Windows.Forms.Application.StartupPath;
		double c = b.LastIndexOf("\\5sys", StringComparison.Ordinal);
		b = b.Substring(0, (int)c + 1);
		setMember(A, "path3", b);
		setMember(A, "thisid", "edit");
		this.Name = "form3";
		fm3 = this;
		dw.client.sss.fm1 = this;
		
		string[] a = System.Environment.GetCommandLineArgs();
		setMember(A, "Args", string.Join("|", a));
		setMember(A, "path", str(getMember(A, "path3")) + str(getMember(A, "thisid")) + "\\");
		
		object t = str(getMember(A, "thisid")) + "\\5\\1.3js";
		try
		{
			// b, c, a and t are exposed to the start-up script under the same names. c is the
			// index found above.
			evalInFrame(jd3(t), new string[] { "b", "c", "a", "t" }, new object[] { b, c, a, t }, false);
		}
		catch (Exception e)
		{
			// Start-up script errors are shown only while A.test is true. The constructor then
			// returns early, so the FormClosing handler is never attached.
			if (!Microsoft.JScript.Convert.ToBoolean(getMember(A, "test"), true))
			{
				return;
			}
			alert("432d " + str(errorMessage(e)) + "\n" + jd3(t));
		}
		
		this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.thisclose);
	}
	
	public virtual void alert(object  m)
	{
		System.Windows.Forms.MessageBox.Show(str(m));
	}
	
	/// <summary>
	/// Pending backups are written before the shared close hooks run and before the components are
	/// disposed.
	/// </summary>
	public virtual void thisclose(object  sender, System.Windows.Forms.FormClosingEventArgs  e)
	{
		tempSaveAll();
		
		dw.client.sss.thisClose3();
		jjj.tab5.closing();
		if (components != null)
		{
			components.Dispose();
		}
	}
	
	public virtual string w(object  n)
	{
		return dw.client.interface3.w(str(n));
	}
	
	/// <summary>
	/// On close, each edit tab whose text changed is backed up at most once per 10 time units. The
	/// tab record and any changed text are collected into a state file.
	/// </summary>
	public virtual void tempSaveAll()
	{
		ArrayObject c = Globals.ConstructArrayLiteral(new object[0]);
		
		double g = dw.client.fff.IntTime();
		
		ArrayObject d = StringPrototype.split(jjj.tab5.tabs3, engine, "^", Microsoft.JScript.Missing.Value);
		double i = 0;
		
		while (i < num(d.length))
		{
			object e = Gt3(d[i], "id");
			// Entries with no id, including the empty piece after a trailing "^", are skipped.
			if (Equality.JScriptEquals(e, ""))
			{}
			else
			{
				if (Equality.JScriptEquals(Gt3(d[i], "ty"), "edit"))
				{
					object g1 = callMember(wb2, "getItem", e);
					if (!isNullValue(g1))
					{
						object m = d[i];
						
						object n = getMember(g1, "Text");
						
						if (!Equality.JScriptEquals(n, ""))
						{
							string q = dw.client.pass.strhash(str(n));
							object r = dw.client.fff.Gt3(str(m), "et");
							// A tab with no "et" field counts as time 0, so its first change is
							// always old enough to back up.
							if (Equality.JScriptEquals(r, ""))
							{
								r = 0;
							}
							else
							{
								r = num(r);
							}
							
							object s = callMember(getMember(A, "edit3b"), "hs", g1);
							// A backup is taken only when the last one is more than 10 old and the
							// text hash differs from the saved hash. The tab record is then
							// stamped with the current time and hash.
							if (num(r) < g - 10 && !Equality.JScriptEquals(s, q))
							{
								jjj.tab5.tabs3 = dw.client.data.m("`22make^`ssid" + str(e) + "`et" + Microsoft.JScript.Convert.ToString(g) + "`h2" + q, jjj.tab5.tabs3);
								
								tempSaveFile(e);
							}
							
							// Each piece is length-prefixed, so "|g5|abcde" is followed directly
							// by the next piece. This way the joined text can be split without
							// escaping the "|" or "^" inside records.
							c[c.length] = "|g" + str(getMember(m, "length")) + "|" + str(m);
							
							if (!Equality.JScriptEquals(s, q))
							{
								c[c.length] = "|t" + str(getMember(n, "length")) + "|" + str(n);
							}
						}
					}
				}
			}
			
			i = i + 1;
		}
		
		string t = ArrayPrototype.join(c, "");
		
		// With no edit tabs, t is empty. An existing state file of 10 or more bytes is then
		// overwritten with the empty text so stale state is cleared. A missing or tiny file is
		// left alone.
		if (t.Length < 3)
		{
			//看是否有状态文件
			FileInfo f1 = new FileInfo(str(getMember(A, "path")) + "5b\\tempclose.txt");
			if (!f1.Exists || f1.Length < 10)
			{
				return;
			}
		}
		
		jjj.jj.WriteText("5b\\tempclose.txt", t);
	}
	
	public virtual object eval3(string  n)
	{
		object t = System.DBNull.Value;
		
		object[] locals = evalInFrame(n, new string[] { "n", "t" }, new object[] { n, t }, false);
		return locals[1];
	}
	
	/// <summary>
	/// Reads a field from a backtick-tagged record such as "`22open`idx1`phC:\a.txt". The tag is
	/// assumed to be two characters, so the value starts 3 characters after the backtick (one
	/// backtick plus two tag characters). It runs to the next backtick or to the end of the string.
	/// Null input or a missing tag gives "".
	/// </summary>
	public virtual object Gt3(object  a, object  n)
	{
		if (isNullValue(a))
		{
			return "";
		}
		// The match is found by indexOf, so the first occurrence wins. A value that happens to
		// contain "`id" would also match.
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
	
	public virtual string eval5(string  n, object  m)
	{
		string t = "";
		
		object[] locals = evalInFrame(n, new string[] { "n", "m", "t" }, new object[] { n, m, t }, false);
		
		return str(locals[2]);
	}
	
	/// <summary>
	/// n is in seconds. The loop runs in 0.1 s steps of 100 ms and pumps messages around each sleep
	/// so the UI stays responsive. Any n of 0 or less returns at once.
	/// </summary>
	public virtual void sleep(object  n)
	{
		double i=0;
		while (i < num(n))
		{
			
			System.Windows.Forms.Application.DoEvents();
			
			System.Threading.Thread.Sleep(100);
			System.Windows.Forms.Application.DoEvents();

			i += 0.1;
		}
	}
	
	
	public virtual void ff(object  sender, System.EventArgs  e)
	{
		this.action3(getMember(sender, "Name"), "EventArgs", e, sender);
	}
	
	/// <summary>
	/// The handler is looked up as the script member A.&lt;obj&gt;&lt;s&gt;, with A.ff&lt;s&gt; as
	/// the fallback. Text starting with "csjs " goes through csjs with "`re1" appended. Other text
	/// is run with the same locals, and its errors are logged only when A.test is false.
	/// </summary>
	public virtual void action3(object obj, object s, object e, object sender)
	{
		string[] names = new string[] { "obj", "s", "e", "sender", "t" };
		object t = System.DBNull.Value;
		
		// obj comes from the control's Name or Text and is joined into the script text.
		object[] locals = evalInFrame("t=jjj.jj.v(form3.A." + str(obj) + str(s) + ",form3.A.ff" + str(s) + ")", names, new object[] { obj, s, e, sender, t }, true);
		t = locals[4];
		if (isNullValue(t))
		{
			return;
		}
		if (Equality.JScriptEquals(callMember(t, "substring", 0, 5), "csjs "))
		{
			evalInFrame(csjs(str(callMember(t, "substring", 5)) + "`re1"), names, locals, false);
		}
		else
		{
			try
			{
				evalInFrame(t, names, locals, false);
			}
			catch (Exception error)
			{
				if (!Microsoft.JScript.Convert.ToBoolean(getMember(A, "test"), true))
				{
					dw.client.sss.erlog("w432 " + str(errorMessage(error)));
				}
			}
		}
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
	public virtual void ff3(object  sender, System.Windows.Forms.DragEventArgs  e)
	{
		this.action3(getMember(sender, "Name"), "3DragEventArgs", e, sender);
	}
	
	
	/// <summary>
	/// When m has a "re" field, the converted code is returned without being run. Otherwise it is
	/// run and the t it leaves is returned. On failure the result is a "`--er" record holding the
	/// message and the code.
	/// </summary>
	public virtual object csjs(object  m)
	{
		object g = m;
		object t2 = jjj.jj.csjs(m);
		if (!Equality.JScriptEquals(jjj.jj.Gt3(m, "re"), ""))
		{
			return t2;
		}
		
		object t = "";
		try
		{
			object[] locals = evalInFrame(t2, new string[] { "m", "g", "t2", "t" }, new object[] { m, g, t2, t }, false);
			t = locals[3];
		}
		catch (Exception er)
		{
			t = "`--er`08csjs " + str(errorMessage(er)) + "\n" + str(t2);
		}
		
		return str(t);
	}
	
	
	
	public virtual void openProgram(object  m, object  n)
	{
		if (isNullValue(n) || Equality.JScriptEquals(n, ""))
		{
			Process.Start(str(m));
			
		}
		else
		{
			Process.Start(str(m), str(n));
		}
	}
	
	
	public virtual string jd3(object  ph)
	{
		
		return dw.client.pass.jdFile(str(ph));
	}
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
	/// n is "record^payload". The part before the first "^" is the command record and the rest is
	/// tx. A record without a leading backtick is given the "22" tag, so a plain "open" works as a
	/// command. With no id, the current tab is used.
	/// </summary>
	public virtual object E2(object  n)
	{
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
				// A getg payload longer than 2 characters is merged into that tab's record and
				// tabCh is bumped, instead of reading the record.
				if (num(getMember(tx, "length")) > 2)
				{
					jjj.tab5.tabs3 = dw.client.data.m("`22make`^`ssid" + str(i) + str(tx), jjj.tab5.tabs3);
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
			FileInfo f1 = new FileInfo(str(getMember(A, "path")) + "5b\\open3.txt");
			if (!f1.Exists)
			{
				return "";
			}
			if (f1.Length < 10)
			{
				return "";
			}
			a1 = jjj.jj.ReadText(f1.FullName);
			// open3.txt is read once and then deleted, so each request is handled only once. Files
			// under 10 bytes are ignored.
			f1.Delete();
			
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
		if (command == "close")
		{
			if (Equality.JScriptEquals(i, ""))
			{
				return Microsoft.JScript.Empty.Value;
			}
			a1 = callW(wb2, "getg`id" + str(i));
			// Tabs with no type close at once. Typed tabs fall through to the full close check
			// below.
			if (Equality.JScriptEquals(Gt3(a1, "ty"), ""))
			{
				callW(wb2, "close`id" + str(i));
				return Microsoft.JScript.Empty.Value;
			}
		}
		if (command == "msg")
		{
			if (isNullValue(getMember(A, "mmm")))
			{
				setMember(A, "mmm", new dw.client.msg3());
			}
			else if (Microsoft.JScript.Convert.ToBoolean(getMember(getMember(A, "mmm"), "IsDisposed"), true))
			{
				setMember(A, "mmm", new dw.client.msg3());
			}
			
			callW(getMember(A, "mmm"), Gt3(g, "08"));
			this.Focus();
			return Microsoft.JScript.Empty.Value;
		}
		
		// Every command below needs a live item and an active tab of type "edit". edit3b.tec is
		// then pointed at that item.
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
		
		setMember(getMember(A, "edit3b"), "tec", o);
		
		if (command == "select")
		{
			object start = num(dw.client.data.Gt3(str(g), "ss"));
			object end = num(dw.client.data.Gt3(str(g), "se"));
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
			return callE(n);
		}
		if (command == "goto")
		{
			double line = num(Gt3(g, "vv"));
			// The target line is scrolled to 4 lines from the top. For example, if line info gives
			// 30, top is 26 and the scroll value is 26*15+20 = 410.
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
			if (num(getMember(g2, "length")) < 4)
			{
				return "";
			}
			a1 = Gt3(g2, "ph");
			object a2 = getMember(o, "Text");
			// A tab with no path and no text is closed and 5 is returned. A saved file whose hash
			// still matches closes without asking. Otherwise the user chooses. Cancel keeps the
			// tab open, and Yes closes it only when save3 returns 1.
			if (Equality.JScriptEquals(a1, "") && Equality.JScriptEquals(a2, ""))
			{
				callW(wb2, "close`id" + str(i));
				return 5;
			}
			if (!Equality.JScriptEquals(a1, ""))
			{
				if (Equality.JScriptEquals(dw.client.pass.strhash(str(a2)), callMember(getMember(A, "edit3b"), "hs", o)))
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
	/// that does not start with "\\" is taken as relative to sss.path. A new edit tab is created
	/// with the current time as "et" and the extension without its dot.
	/// </summary>
	public virtual string open3(object  g)
	{
		object a = Gt3(g, "ph");
		if (Equality.JScriptEquals(a, ""))
		{
			if (isNullValue(getMember(A, "fileopen")))
			{
				setMember(A, "fileopen", new System.Windows.Forms.OpenFileDialog());
			}
			
			if (!string.IsNullOrEmpty(str(getMember(getMember(A, "fileopen"), "InitialDirectory"))))
			{
				DirectoryInfo aa = new DirectoryInfo(str(getMember(getMember(A, "fileopen"), "InitialDirectory")));
				if (aa.Exists == false)
				{
					setMember(getMember(A, "fileopen"), "InitialDirectory", System.DBNull.Value);
				}
			}
			
			object ii = getMember(A, "fileopen");
			setMember(ii, "FileName", "");
			System.Windows.Forms.Form dialogForm = ii as System.Windows.Forms.Form;
			if (dialogForm != null)
			{
				dialogForm.ShowDialog();
			}
			else
			{
				callMember(ii, "ShowDialog");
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
				if (!Microsoft.JScript.Convert.ToBoolean(callMember(a, "StartsWith", "\\\\"), true))
				{
					a = dw.client.sss.path + str(a);
				}
			}
		}
		FileInfo n = new FileInfo(str(a));
		a = n.FullName;
		
		string extension = n.Extension.Length > 0 ? n.Extension.Substring(1) : "";
		callW(wb2, "new`tyedit`et" + dw.client.fff.IntTime().ToString() + "`ph" + str(a) + "`ex" + extension);
		
		return null;
		
	}
	
	public virtual object tRun(object  g, object  n, object  s)
	{
		
		return jjj.jjthread.tRun(g, n, s);
	}
	
	public virtual string fileCheck()
	{
		if (isNullValue(getMember(A, "fsw3")))
		{
			setMember(A, "fsw3", new System.IO.FileSystemWatcher());
		}
		try
		{
			object m = getMember(A, "fsw3");
			FileInfo n = new FileInfo(str(getMember(A, "path")) + "5b/open3.txt");
			if (!n.Directory.Exists)
			{
				n.Directory.Create();
			}
			setMember(m, "Path", str(getMember(A, "path")) + "5b/");
			setMember(m, "Filter", "open3.txt");
			setMember(m, "IncludeSubdirectories", false);
			setMember(m, "NotifyFilter", System.IO.NotifyFilters.LastWrite);
			// Each call attaches another Changed handler to the same watcher.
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
	/// Texts of 10 or more characters are copied to 5b\tempfile as name plus yyyyMMddHHmm plus
	/// extension. Untitled tabs are named temp&lt;id&gt;file. On a name clash a letter a to z is
	/// added; if all are taken, the bare name is overwritten.
	/// </summary>
	internal virtual void tempSaveFile(object  i)
	{
		FileInfo e;
		int q;
		object a = callMember(wb2, "getItem", i);
		
		if (isNullValue(a))
		{
			return;
		}
		
		string c = dw.client.data.m("`ssid" + str(i), str(getMember(wb2, "tabs")));
		string d = str(Gt3(c, "ph"));
		System.DateTime m = System.DateTime.Now;
		
		if (num(getMember(getMember(a, "Text"), "length")) < 10)
		{
			return;
		}
		
		string g;
		if (d == "")
		{
			
			d = str(getMember(A, "path")) + "5b\\tempfile\\" + "temp" + str(i) + "file";
			g = "." + dw.client.fff.v(str(Gt3(c, "ex")), "txt");
		}
		else
		{
			e = new FileInfo(d);
			g = e.Extension;
			d = str(getMember(A, "path")) + "5b\\tempfile\\" + e.Name.Substring(0, e.Name.Length - g.Length);
		}
		d = d + m.Year + mm(m.Month) + mm(m.Day) + mm(m.Hour) + mm(m.Minute);
		e = new FileInfo(d + g);
		if (e.Exists)
		{
			
			string n = "abcdefghijklmnopqrstuvwxyz";
			q = 0;
			
			while(true)
			{
				if (!(q < n.Length))
				{
					break;
				}
				e = new FileInfo(d + n[q] + g);
				if (e.Exists)
				{}
				else
				{
					d = d + n[q];
					break;
				}
				q = q + 1;
			}
			
		}
		
		jjj.jj.WriteText(d + g, getMember(a, "Text"));
		
		//超过1000个时移除7天前的
		DirectoryInfo r = new DirectoryInfo(str(getMember(A, "path")) + "5b\\tempfile\\");
		FileInfo[] s = r.GetFiles();
		// Pruning runs only when the folder held 1000 or more files, counted before this write.
		// Only files older than 7 days are deleted.
		if (s.Length < 1000)
		{
			return;
		}
		
		m = System.DateTime.Now.AddDays(-7);
		
		q = 0;
		while (q < s.Length)
		{
			if (s[q].LastWriteTime < m)
			{
				s[q].Delete();
			}
			q = q + 1;
		}
	}
	
	/// <summary>
	/// Pads to two digits, so 7 becomes "07" and 12 stays "12".
	/// </summary>
	public virtual object mm(object  n)
	{
		if (num(n) < 10)
		{
			return "0" + str(n);
		}
		
		return callMember(n, "ToString");
	}
	
	private VsaEngine engine
	{
		get { return ((INeedEngine)this).GetEngine(); }
	}
	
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
		return callMember(target, "w", command);
	}
	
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
	/// Runs script code in a fresh stack frame whose locals are named by names and seeded from
	/// values, in the same order. It returns a copy of the locals after the run, so callers read
	/// script results by index (for example index 4 is t in action3). The frame is always popped,
	/// even when the script throws.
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
			// When restricted is true, the code is evaluated with a null context argument. Only
			// action3's handler lookup uses this.
			if (restricted)
			{
				Eval.JScriptEvaluate(code, null, scriptEngine);
			}
			else
			{
				Eval.JScriptEvaluate(code, scriptEngine);
			}
			// The frame is popped in finally, so the array is cloned before that happens.
			return (object[])((Microsoft.JScript.StackFrame)scriptEngine.ScriptObjectStackTop()).localVars.Clone();
		}
		finally
		{
			scriptEngine.PopScriptObject();
		}
	}
	
	private object errorMessage(Exception error)
	{
		return getMember(Try.JScriptExceptionValue(error, engine), "message");
	}
	
	/// <summary>
	/// Equality.JScriptEquals treats null, undefined and DBNull as equal, so all three count as
	/// empty here.
	/// </summary>
	private static bool isNullValue(object value)
	{
		return Equality.JScriptEquals(value, System.DBNull.Value);
	}
	
	private static string str(object value)
	{
		return Microsoft.JScript.Convert.ToString(value, true);
	}
	
	private static double num(object value)
	{
		return Microsoft.JScript.Convert.ToNumber(value);
	}
	
	VsaEngine INeedEngine.GetEngine()
	{
		if (k == null)
		{
			k = VsaEngine.CreateEngine();
		}
		return k;
	}
	
	void INeedEngine.SetEngine(VsaEngine engine)
	{
		k = engine;
	}
	
}
