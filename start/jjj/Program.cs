using System;

static class Program
{
	[STAThread]
	static void Main()
	{
		jjj.ScriptBridge.winStart1();
	}
}
