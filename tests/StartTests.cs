using System;
using System.Diagnostics;
using System.IO;
using Xunit;

/// <summary>
/// The client's start as the README gives it: mono 5sys/jjj.exe [id], in an install folder of the test's.
/// </summary>
public class StartTests
{
	const string AppScript = "var b = form3.globalScope.opt + '|' + form3.globalScope.thisid + '|' + form3.globalScope.path3;";

	// The timer's function runs after the form is made and still sees the script's b.
	const string Closer = "var t = new System.Windows.Forms.Timer(); t.add_Tick(function (s, e) { form3.currentForm.Close(); jjj.ScriptBridge.WriteText('mark.txt', b); }); t.Start();";

	static string Install(string id, string script = AppScript)
	{
		string root = Path.GetTempPath() + "Start" + Guid.NewGuid().ToString("N").Substring(0, 8) + "/";
		string built = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(StartTests).Assembly.Location), "../../../../5sys"));
		Directory.CreateDirectory(root + "5sys/5b");
		foreach (string file in Directory.GetFiles(built))
		{
			File.Copy(file, root + "5sys/" + Path.GetFileName(file));
		}
		File.WriteAllText(root + "5sys/1option.3js", "form3.globalScope.opt = 'option';");
		Directory.CreateDirectory(root + id + "/5");
		File.WriteAllText(root + id + "/5/1.3js", script + Closer);
		return root;
	}

	static string Run(string root, string id, string args, string exe = "jjj.exe")
	{
		Process process = Process.Start(new ProcessStartInfo("mono", "\"" + root + "5sys/" + exe + "\" " + args) { UseShellExecute = false });
		bool ended = process.WaitForExit(60000);
		if (!ended)
		{
			process.Kill();
		}
		Assert.True(ended, "the window did not close");
		Assert.Equal(0, process.ExitCode);
		return File.ReadAllText(root + id + "/mark.txt");
	}

	[Fact]
	public void RunsTheOptionScriptThenTheAppNamedOnTheCommandLine()
	{
		string root = Install("app1");
		Assert.Equal("option|app1|" + root, Run(root, "app1", "app1"));
	}

	[Fact]
	public void WithNoArgumentTheAppIsTheOneNamedInE1()
	{
		string root = Install("app2");
		File.WriteAllText(root + "5sys/5b/e1.txt", "x|app2");
		Assert.Equal("option|app2|" + root, Run(root, "app2", ""));
		// Hosted by vm.exe (a file name holding a backslash here), the real program comes first.
		File.Copy(root + "5sys/jjj.exe", root + "5sys/5framework\\vm.exe");
		File.Delete(root + "app2/mark.txt");
		Assert.Equal("option|app2|" + root, Run(root, "app2", "\"" + root + "5sys/jjj.exe\"", "5framework\\vm.exe"));
	}

	[Fact]
	public void EndsCleanlyAfterItsWebServerRan()
	{
		string root = Install("web", "var b = new System.Net.WebClient().DownloadString(form3.path5 + 'x.txt');");
		File.WriteAllText(root + "web/x.txt", "served");
		for (int i = 0; i < 10; i++)
		{
			Assert.Equal("served", Run(root, "web", "web"));
		}
	}
}
