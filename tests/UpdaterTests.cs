using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

/// <summary>
/// new3.exe run as a process (mono, under the DISPLAY of xvfb-run) from a temporary install folder,
/// against the stand-in update server on a free loopback port with a release folder written here.
/// </summary>
public class UpdaterTests : IDisposable
{
	static readonly string repo = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(UpdaterTests).Assembly.Location), "../../../../"));
	readonly string root = Path.GetTempPath() + "UpdTest" + Guid.NewGuid().ToString("N").Substring(0, 8) + "/";
	readonly string inst, release, option;
	readonly List<Process> started = new List<Process>();

	public UpdaterTests()
	{
		inst = root + "newt.v2/Install/";
		release = root + "Release/";
		Directory.CreateDirectory(inst + "5sys");
		Directory.CreateDirectory(release);
		foreach (string f in Directory.GetFiles(repo + "5sys"))
			if (f.EndsWith(".dll") || f.EndsWith("new3.exe") || f.EndsWith("new3.exe.config"))
				File.Copy(f, inst + "5sys/" + Path.GetFileName(f));
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		Process server = mono(repo + "stubs/UpdateServer/bin/UpdateServer.exe", port + " \"" + release + "\"", true);
		server.StandardOutput.ReadLine();
		option = "`faapp1`nthttp://127.0.0.1:" + port + "/`vr1";
	}

	Process mono(string exe, string args, bool redirect)
	{
		ProcessStartInfo si = new ProcessStartInfo("mono", "\"" + exe + "\" " + args);
		si.UseShellExecute = false;
		si.RedirectStandardOutput = redirect;
		Process p = Process.Start(si);
		started.Add(p);
		return p;
	}

	Process runUpdater()
	{
		return mono(inst + "5sys/new3.exe", "\"" + option + "\"", false);
	}

	/// <summary>The ids of the processes whose command line matches (the ones the updater starts as well).</summary>
	static IEnumerable<int> processes(Func<string, bool> match)
	{
		foreach (string d in Directory.GetDirectories("/proc"))
		{
			int pid;
			string cmd = "";
			if (!int.TryParse(Path.GetFileName(d), out pid)) continue;
			try { cmd = File.ReadAllText(d + "/cmdline"); } catch { }
			if (match(cmd)) yield return pid;
		}
	}

	static void waitFor(Func<bool> done)
	{
		for (int i = 0; i < 600 && !done(); i++) Thread.Sleep(100);
		Assert.True(done());
	}

	static void write(string file, string text)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllText(file, text);
	}

	static void kill(Process p)
	{
		try { p.Kill(); p.WaitForExit(5000); } catch { }
	}

	public void Dispose()
	{
		started.ForEach(kill);
		foreach (int pid in processes(c => c.Contains(root)).ToList())
			try { kill(Process.GetProcessById(pid)); } catch { }
		Directory.Delete(root, true);
	}

	[Fact]
	public void UpdateBringsChangedAndNewFilesThenNothingToDo()
	{
		DateTime old = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		write(inst + "a.txt", "same");
		write(release + "a.txt", "same");
		File.SetLastWriteTimeUtc(inst + "a.txt", old);
		write(inst + "edit/5/1.3js", "old");
		write(release + "edit/5/1.3js", "new text");
		write(release + "edit/5/2.3js", "added");
		write(release + "version.txt", "7");
		string ver = inst + "5sys/db/updatec/ver.txt";
		Process first = runUpdater();
		waitFor(() => File.Exists(ver) && File.ReadAllText(ver) == "`@iapp1`nw2`vr7");
		Assert.Equal("new text", File.ReadAllText(inst + "edit/5/1.3js"));
		Assert.Equal("added", File.ReadAllText(inst + "edit/5/2.3js"));
		Assert.Equal(old, File.GetLastWriteTimeUtc(inst + "a.txt"));
		kill(first);

		// the second run finds every file current: it records the version again and touches no file
		File.Delete(ver);
		string[] files = { "a.txt", "edit/5/1.3js", "edit/5/2.3js" };
		DateTime[] times = files.Select(f => File.GetLastWriteTimeUtc(inst + f)).ToArray();
		runUpdater();
		waitFor(() => File.Exists(ver) && File.ReadAllText(ver) == "`@iapp1`nw2`vr7");
		Assert.Equal(times, files.Select(f => File.GetLastWriteTimeUtc(inst + f)).ToArray());
		Assert.Equal(2, Directory.GetFiles(inst + "edit/5").Length);
	}

	[Fact]
	public void NewerUpdaterIsFetchedAsNew3bAndReplacesNew3()
	{
		byte[] newer = File.ReadAllBytes(inst + "5sys/new3.exe").Concat(new byte[] { 1, 2, 3 }).ToArray();
		Directory.CreateDirectory(release + "5sys");
		File.WriteAllBytes(release + "5sys/new3.exe", newer);
		runUpdater();
		// `tycopy starts "new3b.exe new", whose firstRun copies it over new3.exe; `tyrestart then starts new3.exe alone
		waitFor(() => processes(c => c.EndsWith(inst + "5sys/new3.exe\0")).Any());
		Assert.Equal(newer, File.ReadAllBytes(inst + "5sys/new3b.exe"));
		Assert.Equal(newer, File.ReadAllBytes(inst + "5sys/new3.exe"));
	}
}
