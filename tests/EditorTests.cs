using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// form3's editor part (form3.Editor.cs): editor commands, hand-offs, backups on close and the
/// event path, on a form made as the start makes it, with a tab panel in wb2 and the test's own
/// edit3b helper.
/// </summary>
public class EditorTests
{
	internal const string Edit3b = @"form3.globalScope.edit3b = {
		te: function (g) { var c = new ICSharpCode.TextEditor.TextEditorControl(); c.Tag = jjj.ScriptBridge.ExtractDelimited(g, 'ph'); return c; },
		read3: function (o) { o.Text = jjj.ScriptBridge.ReadText(o.Tag); },
		hs: function (o) { return AppHost.client.FileResolver.strhash(jjj.ScriptBridge.ReadText(o.Tag)); },
		save3: function (o) { jjj.ScriptBridge.WriteText(o.Tag, o.Text); return 1; },
		select3: function (s, e) { form3.globalScope.edit3b.tec.Select(s, e - s); },
		checkCode: function (i) { },
		E: function (n) { return 30; }
	};";

	string root;
	jjj.form3 form;
	jjj.TabPanel panel;

	public EditorTests()
	{
		form = new jjj.form3();
		root = TestApp.Install();
		jjj.TabPanel.tabs3 = "";
		jjj.TabPanel.TabWindows.Clear();
		panel = new jjj.TabPanel();
		form.wb2 = panel;
		form.Controls.Add(panel);
		form.eval3(Edit3b);
		File.WriteAllText(root + "app1/a.txt", string.Join("\n", new string[40]).Replace("\n", "line\n"));
	}

	TextBox Current()
	{
		return (TextBox)panel.getItem("");
	}

	[Fact]
	public void EditorCommandsWorkOnTheCurrentEditTab()
	{
		form.E("open`pha.txt");
		string id = (string)form.E("id");
		Assert.StartsWith("pP_", id);
		Assert.Equal(File.ReadAllText(root + "app1/a.txt"), Current().Text);
		form.E("select`ss1`se3");
		Assert.Equal(1, Current().SelectionStart);
		Assert.Equal(2, Current().SelectionLength);
		form.E("goto`vv30");
		Assert.Equal(410, ((ICSharpCode.TextEditor.TextEditorControl)Current()).ActiveTextAreaControl.vScrollBar.Value);
		form.E("getg^`cdX1");
		Assert.Equal("X1", jjj.ScriptBridge.ExtractDelimited(form.E("getg"), "cd"));
		form.E("phview");
		Assert.Equal("www.editor.example - " + Path.GetFullPath(root + "app1/a.txt") + " X1", form.Text);
		form.E("eval^form3.globalScope.ran = ty + i;");
		Assert.Equal("eval" + id, TestApp.Get("ran"));
		Current().Text = "changed text";
		form.E("save");
		Assert.Equal("changed text", File.ReadAllText(root + "app1/a.txt"));
		form.E("close");
		Assert.Equal("", jjj.TabPanel.tabs3);
		panel.HandleCommand("new`tyedit");
		Assert.Equal(5.0, Microsoft.JScript.Convert.ToNumber(form.E("close")));
		Assert.Equal("", jjj.TabPanel.tabs3);
	}

	[Fact]
	public void HandOffsOpenTheirFilesOnce()
	{
		Directory.CreateDirectory(root + "app1/5b");
		File.WriteAllText(root + "app1/5b/open3.txt", "`phsome/file.txt");
		Assert.Equal("`phsome/file.txt", form.E("open3.txt"));
		Assert.False(File.Exists(root + "app1/5b/open3.txt"));
		Assert.Equal("", form.E("open3.txt"));
		File.WriteAllText(root + "app1/b.txt", "bbb");
		form.eval3("new awin3().w('a.txt|b.txt');");
		Assert.Contains("`pha.txt", jjj.TabPanel.tabs3);
		Assert.Contains("`phb.txt", jjj.TabPanel.tabs3);
		Assert.Equal("bbb", Current().Text);
	}

	[Fact]
	public void CloseBacksUpChangedTextsAndKeepsASmallStateFile()
	{
		Directory.CreateDirectory(root + "app1/5b");
		File.WriteAllText(root + "app1/5b/tempclose.txt", "old");
		form.tempSaveAll();
		Assert.Equal("old", File.ReadAllText(root + "app1/5b/tempclose.txt"));
		Directory.CreateDirectory(root + "app1/docs");
		File.WriteAllText(root + "app1/docs/c.txt", "c");
		panel.HandleCommand("new`tyedit`phdocs\\c.txt");
		Current().Text = "a text that changed";
		jjj.TabPanel.tabs3 = jjj.TabPanel.tabs3.Replace("`et", "`et1`x");
		form.tempSaveAll();
		string state = File.ReadAllText(root + "app1/5b/tempclose.txt");
		Assert.StartsWith("|g", state);
		Assert.EndsWith("|t19|a text that changed", state);
		string[] copies = Directory.GetFiles(root + "app1/5b/tempfile");
		Assert.Single(copies);
		Assert.StartsWith("c", Path.GetFileName(copies[0]));
		Assert.Equal("a text that changed", File.ReadAllText(copies[0]));
	}

	[Fact]
	public void EventsRunTheHandlerStoredForTheControl()
	{
		File.WriteAllText(root + "app1/f.3js", "//[[--sec--]]\r\nform3.globalScope.hit = 'section ' + sender.Name;\r\n//[[--next--]]\r\n");
		TestApp.Set("okEventArgs", "form3.globalScope.hit = obj + s;");
		TestApp.Set("ffEventArgs", "form3.globalScope.hit = 'fallback ' + obj;");
		TestApp.Set("cjEventArgs", "csjs `11f`22sec");
		form.ff(new Button { Name = "ok" }, EventArgs.Empty);
		Assert.Equal("okEventArgs", TestApp.Get("hit"));
		form.ff(new Button { Name = "zz" }, EventArgs.Empty);
		Assert.Equal("fallback zz", TestApp.Get("hit"));
		form.ff2(new Button { Text = "Save file" }, EventArgs.Empty);
		Assert.Equal("fallback Save file", TestApp.Get("hit"));
		form.ff(new Button { Name = "cj" }, EventArgs.Empty);
		Assert.Equal("section cj", TestApp.Get("hit"));
	}

	[Fact]
	public void WindowHooksMarkActivationAndBackUpBeforeClosing()
	{
		form.Activated3fun(form, EventArgs.Empty);
		Assert.Equal(1.0, TestApp.Get("form3activate"));
		form.Deactivate3fun(form, EventArgs.Empty);
		Assert.Equal(0.0, TestApp.Get("form3activate"));
		TestApp.Set("form3FormClosingEventArgs", "form3.globalScope.closed = jjj.TabPanel.tabs3.length > 0;");
		form.E("open`pha.txt");
		Current().Text = "closing text";
		form.Show();
		form.Close();
		Assert.Equal(true, TestApp.Get("closed"));
		Assert.EndsWith("|t12|closing text", File.ReadAllText(root + "app1/5b/tempclose.txt"));
	}

	[Fact]
	public void TextFilesGoToTheAppFolderOrThe5sysFolder()
	{
		jjj.ScriptBridge.WriteText("5b\\x.txt", "in the app");
		Assert.Equal("in the app", File.ReadAllText(root + "app1/5b/x.txt"));
		Assert.Equal("in the app", jjj.ScriptBridge.ReadText(root + "app1\\5b\\x.txt"));
		Assert.Equal("", jjj.ScriptBridge.ReadText("5b\\none.txt"));
		AppHost.client.TextFileStore.WriteText("in 5sys", "5b\\y.txt");
		Assert.Equal("in 5sys", File.ReadAllText(root + "5sys/5b/y.txt"));
		Assert.Equal("in 5sys", AppHost.client.TextFileStore.ReadText(root + "5sys/5b/y.txt"));
	}
}
