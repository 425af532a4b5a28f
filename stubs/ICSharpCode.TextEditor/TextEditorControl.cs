// Stand-in for ICSharpCode.TextEditor's TextEditorControl (the edit tab's control that apps make in
// their edit3b helper): a plain multiline text box with the members the program sets, ShowVRuler
// and ActiveTextAreaControl.vScrollBar, whose range follows the number of lines.
using System.Windows.Forms;

namespace ICSharpCode.TextEditor
{
	public class TextEditorControl : TextBox
	{
		public bool ShowVRuler;
		public TextAreaControl ActiveTextAreaControl = new TextAreaControl();

		public TextEditorControl()
		{
			Multiline = true;
			ScrollBars = ScrollBars.Both;
			WordWrap = false;
		}

		protected override void OnTextChanged(System.EventArgs e)
		{
			ActiveTextAreaControl.vScrollBar.Maximum = Lines.Length * 15 + 20;
			base.OnTextChanged(e);
		}
	}

	public class TextAreaControl
	{
		public VScrollBar vScrollBar = new VScrollBar();
	}
}
