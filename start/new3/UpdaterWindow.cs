using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Updater;

/// <summary>
/// The updater's window: the user's option record (`fa<update id>`nt<server address>`vr<local version>),
/// a button that runs UpdateRunner.Run() on a worker thread, and a timer that shows what AppState holds.
/// </summary>
class UpdaterWindow : Form
{
	TextBox option = new TextBox();
	Button start = new Button();
	ProgressBar bar = new ProgressBar();
	Label state = new Label();
	TextBox info = new TextBox();
	System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

	public UpdaterWindow(string arg)
	{
		Text = "更新程序";
		ClientSize = new Size(560, 360);
		option.SetBounds(10, 10, 440, 24);
		start.SetBounds(460, 8, 90, 26);
		start.Text = "更新";
		start.Click += delegate { run(); };
		bar.SetBounds(10, 44, 540, 20);
		bar.Maximum = 1000;
		state.SetBounds(10, 70, 540, 40);
		info.SetBounds(10, 114, 540, 236);
		info.Multiline = true;
		info.ReadOnly = true;
		info.ScrollBars = ScrollBars.Vertical;
		Controls.AddRange(new Control[] { option, start, bar, state, info });
		timer.Interval = 200;
		timer.Tick += tick;
		timer.Start();
		if (arg == null) return;
		if (arg != "new") option.Text = arg;
		run();
	}

	void run()
	{
		AppState.UserOption = option.Text;
		Thread t = new Thread(UpdateRunner.Run);
		t.IsBackground = true;
		t.Start();
	}

	void tick(object sender, EventArgs e)
	{
		if (info.Text != AppState.info3)
		{
			info.Text = AppState.info3;
			info.SelectionStart = info.Text.Length;
			info.ScrollToCaret();
		}
		bar.Value = Math.Max(0, Math.Min(bar.Maximum, AppState.progress1));
		string t = AppState.text ?? "";
		if (t.StartsWith("`tytitle`01")) Text = t.Substring(11);
		if (AppState.RunState == 2) state.Text = AppState.alertstr;
		else if (AppState.RunState == 3) state.Text = "更新完成。";
		if (t == "`tyrestart")
		{
			timer.Stop();
			FileHelper.restart3();
			Close();
		}
		else if (t == "`tycopy")
		{
			timer.Stop();
			FileHelper.copy3();
			Close();
		}
	}
}
