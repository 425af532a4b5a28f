// Stands in for the update server that the updater (Updater.UpdateRunner) talks to: it answers b.aspx?g=<record>
// (update1, new2, updatelist) and serves the packs under 5file/update/, all computed from a release folder laid
// out like an install (<release>\5sys\new3.exe is the release's updater, <release>\version.txt its version).
// mono UpdateServer.exe <port> <release folder>   (listens on 127.0.0.1 only)
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using Updater;

static class UpdateServer
{
	static string release;

	static void Main(string[] args)
	{
		release = Path.GetFullPath(args[1]).TrimEnd(Path.DirectorySeparatorChar);
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
		listener.Start();
		Console.WriteLine("listening on http://127.0.0.1:" + args[0] + "/ for " + release);
		while (true)
		{
			HttpListenerContext c = listener.GetContext();
			byte[] body = answer(c.Request.Url.AbsolutePath.TrimStart('/'), c.Request.QueryString["g"]);
			if (body == null) c.Response.StatusCode = 404;
			else
			{
				c.Response.ContentLength64 = body.Length;
				c.Response.OutputStream.Write(body, 0, body.Length);
			}
			c.Response.Close();
		}
	}

	static byte[] answer(string path, string g)
	{
		string file = Path.Combine(release, path);
		if (path.StartsWith("5file/")) return File.Exists(file) ? File.ReadAllBytes(file) : null;
		if (path != "b.aspx" || g == null) return null;
		string updater = Path.Combine(release, "5sys/new3.exe");
		string verb = TableDatabase.GetTagValue(g, "22");
		if (verb == "new2") return File.Exists(updater) ? File.ReadAllBytes(updater) : null;
		if (verb == "update1") return Encoding.UTF8.GetBytes(update1(g, updater));
		if (verb == "updatelist") return Encoding.UTF8.GetBytes(updatelist(g));
		return null;
	}

	static string version()
	{
		string v = Path.Combine(release, "version.txt");
		return File.Exists(v) ? File.ReadAllText(v).Trim() : "0";
	}

	/// <summary>
	/// The header (version, the release updater's hash, ty new when it differs from the asking one's)
	/// and a "^" row for each release file but the updater, version.txt and the packs.
	/// </summary>
	static string update1(string g, string updater)
	{
		string hs = HashUtil.filehash(updater);
		StringBuilder r = new StringBuilder("`ok1`vr" + version() + "`hs" + hs
			+ "`ty" + (hs != "" && hs != TableDatabase.GetTagValue(g, "hs") ? "new" : ""));
		string[] files = Directory.GetFiles(release, "*", SearchOption.AllDirectories);
		Array.Sort(files, StringComparer.Ordinal);
		int id = 0;
		foreach (string f in files)
		{
			string name = f.Substring(release.Length + 1).Replace(Path.DirectorySeparatorChar, '\\');
			if (name == "version.txt" || name == "5sys\\new3.exe" || name.StartsWith("5file\\")) continue;
			int i = name.LastIndexOf('\\');
			r.Append("^`@i" + (++id) + "`01" + name.Substring(i + 1) + "`dr" + (i == -1 ? "@" : name.Substring(0, i))
				+ "`hs" + HashUtil.filehash(f));
		}
		return r.ToString();
	}

	/// <summary>
	/// The pack of the asked files ("^`01<id>.fn`fn@<path>" rows) as FileHelper.dpFile reads it, stored as
	/// 5file/update/<fa>zip/<hs sent>.zip.
	/// </summary>
	static string updatelist(string g)
	{
		string[] rows = g.Split('^');
		List<string> names = new List<string>();
		for (int i = 1; i < rows.Length; i++) names.Add(TableDatabase.GetTagValue(rows[i], "fn").Substring(1));
		MemoryStream ms = new MemoryStream();
		write(ms, Encoding.UTF8.GetBytes(string.Join("|", names.ToArray())));
		foreach (string n in names) write(ms, File.ReadAllBytes(Path.Combine(release, n.Replace('\\', Path.DirectorySeparatorChar))));
		string zi = TableDatabase.GetTagValue(rows[0], "hs");
		string pack = Path.Combine(release, "5file/update/" + TableDatabase.GetTagValue(rows[0], "fa") + "zip/" + zi + ".zip");
		Directory.CreateDirectory(Path.GetDirectoryName(pack));
		using (GZipStream z = new GZipStream(File.Create(pack), CompressionMode.Compress)) ms.WriteTo(z);
		return "`zi" + zi + "`hs" + HashUtil.filehash(pack) + "`vr" + version();
	}

	/// <summary>One byte with the count of length bytes, the length bytes (FileHelper.intToByte), the bytes.</summary>
	static void write(Stream s, byte[] b)
	{
		byte[] n = FileHelper.intToByte(b.Length);
		s.WriteByte((byte)n.Length);
		s.Write(n, 0, n.Length);
		s.Write(b, 0, b.Length);
	}
}
