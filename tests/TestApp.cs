using System;
using System.IO;
using System.Reflection;
using Microsoft.JScript;

/// <summary>
/// A fresh install folder with capitals in its path: root/5sys and the app root/app1/5, with
/// form3.globalScope pointing at it (path3, thisid, path) as the client's start sets them, and
/// FileHelper's 5sys folder (the one above the running exe's, here the test host's) at its 5sys.
/// </summary>
static class TestApp
{
	public static string Install()
	{
		string root = Path.GetTempPath() + "Inst" + Guid.NewGuid().ToString("N").Substring(0, 8) + "/";
		Directory.CreateDirectory(root + "5sys");
		Directory.CreateDirectory(root + "app1/5");
		Set("path3", root);
		Set("thisid", "app1");
		Set("path", root + "app1\\");
		typeof(Updater.AppState).GetField("pathb", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, root + "5sys/");
		return root;
	}

	public static void Set(string name, object value)
	{
		LateBinding binding = new LateBinding(name);
		binding.obj = jjj.form3.globalScope;
		binding.SetValue(value);
	}

	public static object Get(string name)
	{
		LateBinding binding = new LateBinding(name);
		binding.obj = jjj.form3.globalScope;
		return binding.GetNonMissingValue();
	}
}
