/*
 * Splits the text after the first caret on "|" and forwards each non-empty piece, prefixed, as a
 * command to the current form's wb2 target, choosing the call by the target's runtime type; a
 * minimized main window is maximized first.
 */
using System;
using Microsoft.JScript;
using Microsoft.JScript.Vsa;
using System.Windows.Forms;
using Convert = Microsoft.JScript.Convert;
using jjj;

[Serializable]
public class awin3 : INeedEngine, AppHost.client.if3 {
	[NonSerialized]
	private VsaEngine engine;

	public virtual string w(string m) {
		double a;
		ArrayObject c;
		double e;
		
		// Without a caret indexOf gives -1, so substring starts at 0 and the whole string is
		// split.
		a = StringPrototype.indexOf(m, "^", Double.NaN);
		c = StringPrototype.split(StringPrototype.substring(m, a + 1, Missing.Value), ((INeedEngine)this).GetEngine(), "|", Missing.Value);
		if (((Form)Convert.ToObject(form3.fm3, ((INeedEngine)this).GetEngine())).WindowState == FormWindowState.Minimized) {
			((Form)Convert.ToObject(form3.fm3, ((INeedEngine)this).GetEngine())).WindowState = FormWindowState.Maximized;
		}
		for (e = 0; e < Convert.ToNumber(c.length); e+=1) {
			if (!Equality.JScriptEquals(c[e], "")) {
				string msg = "`22new`tyedit`ph" + Convert.ToString(c[e], true);
				object t = form3.currentForm.wb2;
				awin3 u = t as awin3;
				if (u != null) {
					u.w(msg);
				} else {
					form3 v = t as form3;
					TabPanel p = t as TabPanel;
					if (v != null) {
						v.w(msg);
					} else if (p != null) {
						p.HandleCommand(msg);
					} else {
						// Any other target has its w method called by name through late binding.
						LateBinding s = new LateBinding("w");
						s.obj = Convert.ToObject(t, ((INeedEngine)this).GetEngine());
						s.Call(new object[] { msg }, false, false, ((INeedEngine)this).GetEngine());
					}
				}
			}
		}
		return null;
	}

	VsaEngine INeedEngine.GetEngine() {
		// Created lazily, since the non-serialized field is null after deserialization.
		if (engine == null) engine = VsaEngine.CreateEngine();
		return engine;
	}

	void INeedEngine.SetEngine(VsaEngine value) {
		engine = value;
	}
}
