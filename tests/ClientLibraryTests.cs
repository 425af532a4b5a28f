using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AppHost.client;
using jjj;
using Xunit;

/// <summary>
/// The client library through its callers (TabPanel, open23, form3, ScriptBridge), on a form made
/// as the start makes it and an install folder of the test's.
/// </summary>
public class ClientLibraryTests
{
	public class Worker
	{
		public object got;
		public Thread ran;

		public void Run(object state)
		{
			got = state;
			ran = Thread.CurrentThread;
		}
	}

	string root;
	form3 form;

	public ClientLibraryTests()
	{
		form = new form3();
		root = TestApp.Install();
	}

	TabPanel NewPanel()
	{
		TabPanel.tabs3 = "";
		TabPanel.TabWindows.Clear();
		TabPanel panel = new TabPanel();
		form.Controls.Add(panel);
		return panel;
	}

	[Fact]
	public void TabsOpenGoCloseRestoreAndSaveTheirTextAreas()
	{
		TabPanel panel = NewPanel();
		panel.HandleCommand("new`idw1`urhttp://x.example/a");
		panel.HandleCommand("new`idw2`urhttp://x.example/b");
		WebPage page = (WebPage)panel.HandleCommand("this");
		Assert.Equal("`idw2", page.g);
		Assert.Equal("`22new`idw2`urhttp://x.example/b", panel.HandleCommand("getg"));
		panel.HandleCommand("go`idw1");
		Assert.Equal("w1", panel.HandleCommand("id"));
		panel.HandleCommand("close`idw1");
		Assert.Equal("^`22new`idw2`urhttp://x.example/b", TabPanel.tabs3);
		Assert.Equal("w2", panel.HandleCommand("id"));
		Assert.Equal(3.0, panel.HandleCommand("eval^1 + 2"));

		// The page's title change hands "`@iw2`01<title>" to the panel; here the title is "".
		panel.web5_DocumentTitleChanged3("`@iw2`01Title");
		Assert.Equal("Title", ScriptBridge.ExtractDelimited(panel.HandleCommand("getg"), "02"));
		typeof(WebBrowser).GetMethod("OnDocumentTitleChanged", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { EventArgs.Empty });
		Assert.Equal("", ScriptBridge.ExtractDelimited(panel.HandleCommand("getg"), "02"));

		Assert.Equal(1.0, panel.HandleCommand("rtab^r1^`idr1`01Old`urhttp://x.example/r"));
		Assert.Equal("r1", panel.HandleCommand("id"));
		Assert.IsType<WebPage>(panel.HandleCommand("this"));
		Assert.Equal("`idr1`01Old`urhttp://x.example/r", panel.HandleCommand("getg"));

		TextFileStore.WriteText("before", "5b\\note.txt");
		Assert.Equal("`ok", panel.HandleCommand("textarea`idr1`ph5b\\note.txt"));
		TextBox text = (TextBox)panel.HandleCommand("gettextarea`idr1");
		Assert.Equal("before", text.Text);
		text.Text = "after";
		TabPanel.closing();
		Assert.Equal("after", File.ReadAllText(root + "5sys/5b/note.txt"));
	}

	[Fact]
	public void GoWithNoIdOnAnEditTabDoesNothing()
	{
		TabPanel panel = NewPanel();
		form.eval3(EditorTests.Edit3b);
		panel.HandleCommand("new`tyedit");
		object id = panel.HandleCommand("id");
		panel.HandleCommand("go`urhttp://x.example/a");
		Assert.Equal(id, panel.HandleCommand("id"));
		Assert.IsType<ICSharpCode.TextEditor.TextEditorControl>(TabPanel.TabWindows[id]);
	}

	[Fact]
	public void ABackgroundTabStaysHiddenUntilFronted()
	{
		TabPanel panel = NewPanel();
		form.Show();
		panel.HandleCommand("new`idw1`urhttp://x.example/a");
		panel.HandleCommand("new`idw8`back`urhttp://x.example/b");
		Assert.Equal("w1", panel.HandleCommand("id"));
		Assert.True(((Control)TabPanel.TabWindows["w1"]).Visible);
		Assert.False(((Control)TabPanel.TabWindows["w8"]).Visible);
		panel.HandleCommand("go`idw8");
		Assert.True(((Control)TabPanel.TabWindows["w8"]).Visible);
		Assert.False(((Control)TabPanel.TabWindows["w1"]).Visible);
		form.Close();
	}

	[Fact]
	public void PopUpsOpenGoGetAndCloseById()
	{
		AppSettings.fm1 = form;
		open23.HandleOpenRequest("new`idp1`w3300`h3200`01Hello`urhttp://x.example/");
		open23 pop = (open23)open23.HandleOpenRequest("get`idp1");
		Assert.Equal(new Size(300, 200), pop.ClientSize);
		Assert.Equal("Hello", pop.Text);
		Assert.True(pop.Visible);
		open23.HandleOpenRequest("go`idp1`urhttp://x.example/b");
		Assert.Same(pop, open23.HandleOpenRequest("get`idp1"));
		open23.HandleOpenRequest("close`idp1");
		Assert.DoesNotContain("`p1`", (string)open23.openstr);
		open23.HandleOpenRequest("new`idp1");
		Assert.NotSame(pop, open23.HandleOpenRequest("get`idp1"));
		open23.HandleOpenRequest("close`idp1");
	}

	[Fact]
	public void TableCommandsWorkOnRecordsAndOnDisk()
	{
		string t = "^`idA`tyedit`pmH1^`idB`urU";
		Assert.Equal("`idB`urU", ClientData.m("`ssidB", t));
		Assert.Equal("`idA`tyedit`pmH1", ClientData.m("gt`ssidA", t));
		Assert.Equal("A", ClientData.m("`zdid`sspmH1", t));
		Assert.Equal("^`idA`tyedit`pmH1`et5`h2x^`idB`urU", ClientData.m("`22make^`ssidA`et5`h2x", t));
		Assert.Equal("^`idA`tyedit`pmH1^`idB`ur/c`02T", ClientData.m("`22make`^`ssidB`ur/c`02T", t));
		Assert.Equal("^`idA`tyedit`pmH1^`idB`urU`02Title", ClientData.m("`22make`ssidB`vv02Title", t));
		Assert.Equal("`id7", ClientData.m("`22make`vvid7", ""));
		Assert.Equal("`idx`tyedit`pmH", ClientData.m("gt`22make^`pmH", "`idx`tyedit"));
		Assert.Equal("^`idB`urU", ClientData.m("`22save`ssidA^", t));
		Assert.Equal("^`idA`new^`idB`urU", ClientData.m("`22save`ssidA^`idA`new", t));

		ClientData.w("`22trmake`dbclienttest`tbver^`ss@i=9`@i9`nw2`vr3");
		ClientData.w("`22trmake`dbclienttest`tbver^`ss@i=8`@i8`vr1");
		ClientData.w("`22trmake`dbclienttest`tbver^`ss@i=9`@i9`vr4");
		ClientData.w("`22dbsave`^");
		// Kept in the table's file, so a new start reads the same rows.
		Assert.Equal("`nw2`@i9`vr4^`@i8`vr1", File.ReadAllText(root + "5sys/db/clienttest/ver.txt"));
		Assert.Equal("`nw2`@i9`vr4", ClientData.w("`22tr`dbclienttest`tbver`ss@i=9"));
		Assert.Equal("", ClientData.w("`22tr`dbclienttest`tbver`ss@i=7"));
	}

	[Fact]
	public void SectionsResolveRunAndReportErrors()
	{
		File.WriteAllText(root + "app1/5/s.3js", "//[[--one--]]\r\nt = 'A' + 1;\r\n//[[--bad--]]\r\nt = nosuch();\r\n");
		Assert.Equal("\r\nt = 'A' + 1;\r\n", ScriptBridge.ResolvePath("`115\\s`22one"));
		Assert.Equal("\r\nt = 'A' + 1;\r\n", ScriptBridge.ResolvePath("`11.s.one"));
		Assert.Equal("A1", form.RunScriptWithRecovery("`115\\s`22one"));
		Assert.StartsWith("`--er`08csjs ", (string)form.RunScriptWithRecovery("`115\\s`22bad"));
		Assert.Equal("A1", ScriptBridge.eval7("`115\\s`22one"));
		Assert.Equal("A1", form.ResolvePath("`115\\s`22one"));
		Assert.Equal("B", form3.eval6("t = 'B';"));
	}

	[Fact]
	public void Path5ServesTheAppFolderAndTheTimerRunsBworkOnce()
	{
		AppSettings.thisClose3();
		AppSettings.fm1 = form;
		TestApp.Set("bw", 0);
		File.WriteAllText(root + "5sys/1t.3js", "//[[--bwork--]]\r\nform3.globalScope.bw = form3.globalScope.bw + 1;\r\n");
		File.WriteAllText(root + "app1/page.htm", "hello");
		string web = form3.path5;
		Assert.StartsWith("http://127.0.0.1:", web);
		Assert.Equal(web, form3.path5);
		Assert.Equal(web + "page.htm", WebPage.urlWork("/page.htm"));
		Assert.Equal("about:blank", WebPage.urlWork("about:blank"));
		Assert.Equal("", WebPage.urlWork(""));
		WebClient client = new WebClient { Proxy = null };
		Assert.Equal("hello", client.DownloadString(WebPage.urlWork("page.htm")));
		for (int i = 0; i < 40; i++)
		{
			Application.DoEvents();
			Thread.Sleep(50);
		}
		Assert.Equal("1", Microsoft.JScript.Convert.ToString(TestApp.Get("bw"), true));
		AppSettings.thisClose3();
		Assert.Throws<WebException>(() => client.DownloadString(web + "page.htm"));
	}

	[Fact]
	public void FailingHandlerIsLogged()
	{
		TestApp.Set("badEventArgs", "nosuch();");
		form.action3("bad", "EventArgs", EventArgs.Empty, form);
		Assert.Contains("w432 ", File.ReadAllText(root + "5sys/5b/erlog.txt"));
		Assert.Contains("nosuch", File.ReadAllText(root + "5sys/5b/erlog.txt"));
	}

	[Fact]
	public void TRunRunsTheMethodWithItsStateOnAnotherThread()
	{
		Worker worker = new Worker();
		Thread thread = (Thread)form.tRun(worker, "Run", "state1");
		Assert.True(thread.Join(5000));
		Assert.Equal("state1", worker.got);
		Assert.Same(thread, worker.ran);
	}
}
