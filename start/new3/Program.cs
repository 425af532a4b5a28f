using System;
using System.Windows.Forms;

static class Program
{
	/// <summary>
	/// new3.exe [option record | new]: the updater's window; an argument starts the run at once.
	/// </summary>
	[STAThread]
	static void Main(string[] args)
	{
		Application.Run(new UpdaterWindow(args.Length > 0 ? args[0] : null));
	}
}
