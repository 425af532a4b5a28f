/*
 * Hosts a JScript engine in a WinForms window. The constructor works out the install root, the
 * launch mode and an app id from the command line or a settings file, and stores them as
 * properties of the static globalScope object. It then evaluates an options script and an app
 * script. Control events reach action3 through small Handle* adapters, which pick a handler script
 * from globalScope by the control's Name or Text plus an event kind, and evaluate it in this
 * form's engine. The constructor, action3, the eval helpers and RunScriptWithRecovery each push a
 * frame of named locals, copy C# variables in before evaluating and read them back after. Scripts
 * can therefore read and change those locals, and each frame is popped in a finally.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.JScript;
using Microsoft.JScript.Vsa;

namespace jjj {
	/// <summary>
	/// Main window that hosts the script engine: it works out the install folder and app id, runs
	/// the startup scripts, and sends control events to script handlers that live as properties of
	/// globalScope.
	/// </summary>
	[Serializable]
	public partial class form3 : System.Windows.Forms.Form, Microsoft.JScript.INeedEngine {

		/// <summary>
		/// Created as a Container in the constructor and disposed by thisclose after the scripts
		/// have handled closing.
		/// </summary>
		public System.ComponentModel.IContainer components;
		public object engineFlag;
		public object variableCache;
		public static object markerOne;
		public static object nullValue;
		/// <summary>
		/// Public and static, so script text can name it as form3.globalScope, as the handler
		/// lookup in action3 does. Every form and every engine share the same globals.
		/// </summary>
		public static object globalScope;
		public object pendingOne;
		public object pendingTwo;
		public object pendingThree;
		/// <summary>
		/// Static, so each newly constructed form replaces the previous one here.
		/// </summary>
		public static form3 currentForm;
		public static object sessionState;
		/// <summary>
		/// Typed as object, so the constructor sets its Location, Size, Text and LinkClicked
		/// handler through late binding rather than typed members.
		/// </summary>
		public object linkLabel1;
		/// <summary>
		/// Not serialized; GetEngine creates a new engine on first use after deserialization.
		/// </summary>
		[NonSerialized()]
		private VsaEngine engine;
		/// <summary>
		/// Settings are filled in only while webaddress is empty; after that the cached address is
		/// returned. Each global read here creates its own engine handle on globalScope.
		/// </summary>
		public static string path5 {
			get {
				LateBinding testBinding = new LateBinding("test");
				LateBinding pathBinding = new LateBinding("path");
				// A null webaddress is not equal to "" under string.Equals, so in that case the
				// setup is skipped and null is returned.
				if (string.Equals(global::AppHost.client.AppSettings.webaddress, "")) {
					testBinding.obj = Microsoft.JScript.Convert.ToObject((globalScope), VsaEngine.CreateEngineWithType(typeof(form3).TypeHandle));
					global::AppHost.client.AppSettings.test = Microsoft.JScript.Convert.ToBoolean((testBinding.GetNonMissingValue()), false);
					// Runs after test is copied into settings and before sMyWebServerRoot is set,
					// so time1 sees the new test value but not the new root.
					global::AppHost.client.AppSettings.time1();
					pathBinding.obj = Microsoft.JScript.Convert.ToObject((globalScope), VsaEngine.CreateEngineWithType(typeof(form3).TypeHandle));
					// Takes path, the per-app folder the constructor builds. webserver() then runs
					// with that root in place, and webaddress is read only after it returns.
					global::AppHost.client.AppSettings.sMyWebServerRoot = Microsoft.JScript.Convert.ToString((pathBinding.GetNonMissingValue()), true);
					global::AppHost.client.AppSettings.webserver();
				}
				return global::AppHost.client.AppSettings.webaddress;
			}
		}
		/// <summary>
		/// HasStackFrame marks the method as keeping its locals in a JScript StackFrame. Code
		/// evaluated with Eval inside it then resolves names such as a or exfn to the frame slots.
		/// </summary>
		[JSFunction(JSFunctionAttributeEnum.HasStackFrame)]
		public form3() {
			this.InitializeFields();
			// Slot order must match the frame.localVars indexes used below. Evaluated startup
			// scripts see and can change these locals by their script names.
			StackFrame.PushStackFrameForMethod(this, new JSLocalField[] {new JSLocalField("a", typeof(object).TypeHandle, 0), new JSLocalField("b", typeof(string).TypeHandle, 1), new JSLocalField("c", typeof(double).TypeHandle, 2), new JSLocalField("exfn", typeof(string).TypeHandle, 3), new JSLocalField("ba", typeof(object).TypeHandle, 4), new JSLocalField("t", typeof(object).TypeHandle, 5), new JSLocalField("e:12", typeof(object).TypeHandle, 6), new JSLocalField("return value", typeof(object).TypeHandle, 7)}, ((INeedEngine)this).GetEngine());
			// These C# variables mirror frame slots 0 to 7: args to a, exePath to b, index to c,
			// exeName to exfn, parts to ba, scriptPath to t, error to e:12, result to return
			// value.
			object args;
			string exePath = null; double index = 0; string exeName = null; object parts = null; object scriptPath = null; object error = null; object result = null;
			// The finally pops the frame pushed above even when a step throws, so the engine's
			// script object stack stays balanced for later calls.
			try {
				StackFrame frame = (StackFrame)((INeedEngine)this).GetEngine().ScriptObjectStackTop();
				// Each LateBinding names one property or method. Its obj is set right before use,
				// so every access site has its own binding object.
				LateBinding testBinding = new LateBinding("test");
				LateBinding frameworkBinding = new LateBinding("framework");
				LateBinding vmFrameworkBinding = new LateBinding("framework");
				LateBinding path3Binding = new LateBinding("path3");
				LateBinding argsLengthBinding = new LateBinding("length");
				Equality argsCountEquality = new Equality((int)JSToken.Equal);
				LateBinding path3ReadBinding = new LateBinding("path3");
				LateBinding splitBinding = new LateBinding("split");
				LateBinding partsLengthBinding = new LateBinding("length");
				Relational partsCountRelational = new Relational((int)JSToken.GreaterThan);
				LateBinding thisIdFromFileBinding = new LateBinding("thisid");
				LateBinding thisIdFromNameBinding = new LateBinding("thisid");
				LateBinding frameworkReadBinding = new LateBinding("framework");
				Equality frameworkEquality = new Equality((int)JSToken.Equal);
				LateBinding thisIdFromThirdArgBinding = new LateBinding("thisid");
				LateBinding thisIdFromSecondArgBinding = new LateBinding("thisid");
				LateBinding pathBinding = new LateBinding("path");
				LateBinding path3ValueBinding = new LateBinding("path3");
				LateBinding thisIdValueBinding = new LateBinding("thisid");
				Plus pathPlus = new Plus();
				LateBinding argsBinding = new LateBinding("Args");
				LateBinding joinBinding = new LateBinding("join");
				LateBinding thisIdScriptBinding = new LateBinding("thisid");
				LateBinding thisIdPrefixBinding = new LateBinding("thisid");
				Equality prefixEquality = new Equality((int)JSToken.Equal);
				LateBinding thisIdNameBinding = new LateBinding("thisid");
				LateBinding substringBinding = new LateBinding("substring");
				LateBinding messageBinding = new LateBinding("message");
				LateBinding locationBinding = new LateBinding("Location");
				LateBinding sizeBinding = new LateBinding("Size");
				LateBinding textBinding = new LateBinding("Text");
				LateBinding linkClickedBinding = new LateBinding("add_LinkClicked");
				// Bound to this form, so GetValue2 below yields the linkLabel1_Click method value
				// that add_LinkClicked receives.
				LateBinding clickHandlerBinding = new LateBinding("linkLabel1_Click", this);
				this.components = new System.ComponentModel.Container();
				// test is cleared before any startup script runs; action3 logs handler errors only
				// while test stays false.
				testBinding.obj = Microsoft.JScript.Convert.ToObject((globalScope), ((INeedEngine)this).GetEngine());
				testBinding.SetValue(false);
				// Element 0 is the running program's path. Any further elements are the arguments
				// the app-id logic below inspects.
				args = System.Environment.GetCommandLineArgs();
				// Locals are copied into the frame before each native call and read back after it.
				// This keeps the script-visible copies and the C# variables in step, so keep the
				// pairs together when editing.
				frame.localVars[0] = args;
				frame.localVars[1] = exePath;
				frame.localVars[2] = index;
				frame.localVars[3] = exeName;
				frame.localVars[4] = parts;
				frame.localVars[5] = scriptPath;
				frame.localVars[6] = error;
				frame.localVars[7] = result;
				// args[0] is the running exe path. Lower-casing it makes the folder and suffix
				// checks below case-insensitive.
				string firstArgument = ((string[])Microsoft.JScript.Convert.ToNativeArray(args, typeof(string).TypeHandle))[0];
				args = frame.localVars[0];
				exePath = Microsoft.JScript.Convert.ToString(frame.localVars[1], true);
				index = Microsoft.JScript.Convert.ToNumber(frame.localVars[2]);
				exeName = Microsoft.JScript.Convert.ToString(frame.localVars[3], true);
				parts = frame.localVars[4];
				scriptPath = frame.localVars[5];
				error = frame.localVars[6];
				result = frame.localVars[7];
				// Assigned after the read-back, so restoring the locals from the frame does not
				// overwrite the new value.
				exePath = firstArgument;
				// framework records the launch mode: 4 for a path under \net4\, 2 when hosted by
				// vm.exe, and otherwise it is left unset here.
				if (StringPrototype.indexOf(StringPrototype.toLowerCase(exePath), "\\net4\\", double.NaN) != -1) {
					frameworkBinding.obj = Microsoft.JScript.Convert.ToObject((globalScope), ((INeedEngine)this).GetEngine());
					frameworkBinding.SetValue(4);
				} else if (exePath.ToLower().EndsWith("5framework\\vm.exe")) {
					frame.localVars[0] = args;
					frame.localVars[1] = exePath;
					frame.localVars[2] = index;
					frame.localVars[3] = exeName;
					frame.localVars[4] = parts;
					frame.localVars[5] = scriptPath;
					frame.localVars[6] = error;
					frame.localVars[7] = result;
					// In vm mode the second argument is the path of the hosted program. Every
					// later path step uses it in place of vm.exe's own path.
					string secondArgument = ((string[])Microsoft.JScript.Convert.ToNativeArray(args, typeof(string).TypeHandle))[1];
					args = frame.localVars[0];
					exePath = Microsoft.JScript.Convert.ToString(frame.localVars[1], true);
					index = Microsoft.JScript.Convert.ToNumber(frame.localVars[2]);
					exeName = Microsoft.JScript.Convert.ToString(frame.localVars[3], true);
					parts = frame.localVars[4];
					scriptPath = frame.localVars[5];
					error = frame.localVars[6];
					result = frame.localVars[7];
					exePath = secondArgument;
					vmFrameworkBinding.obj = Microsoft.JScript.Convert.ToObject((globalScope), ((INeedEngine)this).GetEngine());
					vmFrameworkBinding.SetValue(2);
				}

				// HandleFormClosing keys its handler lookup on this Name. Closing therefore looks
				// up the globalScope entry "form3FormClosingEventArgs".
				this.Name = "form3";
				// Lower-casing and turning forward slashes into backslashes let both separators
				// and any casing match. Indexes found here still apply to exePath, because the
				// path3 substring is cut from exePath with its original case and slashes.
				string checkPath = StringPrototype.toLowerCase(exePath).Replace('/', '\\');
				index = StringPrototype.lastIndexOf(checkPath, "\\", double.NaN);
				// Takes the file name without a four-character extension. For example,
				// "c:\app\5sys\foo.exe" has length 19 and its last backslash at 11, so
				// substring(12, 15) gives "foo".
				exeName = StringPrototype.substring(checkPath, index + 1, (double)exePath.Length - 4);
				// path3 ends at the backslash just before the first "\5sys\", which makes it the
				// install root. Without that folder it falls back to the exe's own folder. For
				// example, "c:\app\5sys\foo.exe" gives "c:\app\".
				index = StringPrototype.indexOf(checkPath, "\\5sys\\", double.NaN);
				// With no "\5sys\" folder, the last backslash is used. For example,
				// "c:\app\foo.exe" gives index 6 and path3 "c:\app\".
				if (index == -1) {
					index = StringPrototype.lastIndexOf(checkPath, "\\", double.NaN);
				}
				path3Binding.obj = Microsoft.JScript.Convert.ToObject((globalScope), ((INeedEngine)this).GetEngine());
				// The end index is index + 1, so the trailing backslash is kept and later parts
				// can be appended directly.
				path3Binding.SetValue(StringPrototype.substring(exePath, 0, index + 1));
				// Set before the startup scripts run so they can reach this form.
				form3.currentForm = this;
				argsLengthBinding.obj = Microsoft.JScript.Convert.ToObject((args), ((INeedEngine)this).GetEngine());
				// With no command-line arguments (past the real program in vm mode), the app id
				// comes from 5sys\5b\e1.txt under path3, split on "|".
				if (argsCountEquality.EvaluateEquality(argsLengthBinding.GetNonMissingValue(), exePath == firstArgument ? 1 : 2)) {
					path3ReadBinding.obj = Microsoft.JScript.Convert.ToObject((globalScope), ((INeedEngine)this).GetEngine());
					// The file text is split late-bound, so parts is a JScript array of the fields
					// between "|" characters.
					splitBinding.obj = Microsoft.JScript.Convert.ToObject(ScriptBridge.ReadText(Microsoft.JScript.Convert.ToString(path3ReadBinding.GetNonMissingValue(), true) + "5sys\\5b\\e1.txt"), ((INeedEngine)this).GetEngine());
					parts = splitBinding.Call(new object[] {"|"}, false, false, ((INeedEngine)this).GetEngine());
					partsLengthBinding.obj = Microsoft.JScript.Convert.ToObject((parts), ((INeedEngine)this).GetEngine());
					// The file is used only when it yields at least two fields. args is then
					// rebuilt as [exe path, field 1], so thisid equals field 1. Otherwise the exe
					// name becomes the id.
					if (partsCountRelational.EvaluateRelational(partsLengthBinding.GetNonMissingValue(), 1) > 0) {
						object[] literal = new object[2];
						frame.localVars[0] = args;
						frame.localVars[1] = exePath;
						frame.localVars[2] = index;
						frame.localVars[3] = exeName;
						frame.localVars[4] = parts;
						frame.localVars[5] = scriptPath;
						frame.localVars[6] = error;
						frame.localVars[7] = result;
						// In vm mode args[0] is vm.exe rather than the hosted program, so the
						// rebuilt array starts with the launcher's path.
						string launcherPath = ((string[])Microsoft.JScript.Convert.ToNativeArray(args, typeof(string).TypeHandle))[0];
						args = frame.localVars[0];
						exePath = Microsoft.JScript.Convert.ToString(frame.localVars[1], true);
						index = Microsoft.JScript.Convert.ToNumber(frame.localVars[2]);
						exeName = Microsoft.JScript.Convert.ToString(frame.localVars[3], true);
						parts = frame.localVars[4];
						scriptPath = frame.localVars[5];
						error = frame.localVars[6];
						result = frame.localVars[7];
						literal[0] = launcherPath;
						frame.localVars[0] = args;
						frame.localVars[1] = exePath;
						frame.localVars[2] = index;
						frame.localVars[3] = exeName;
						frame.localVars[4] = parts;
						frame.localVars[5] = scriptPath;
						frame.localVars[6] = error;
						frame.localVars[7] = result;
						// Bracket access with index 1 takes the second field. For example, a file
						// holding "a|x1" gives "x1".
						object fileId = LateBinding.CallValue(((IActivationObject)((INeedEngine)this).GetEngine().ScriptObjectStackTop()).GetDefaultThisObject(), parts, new object[] {1}, false, true, ((INeedEngine)this).GetEngine());
						args = frame.localVars[0];
						exePath = Microsoft.JScript.Convert.ToString(frame.localVars[1], true);
						index = Microsoft.JScript.Convert.ToNumber(frame.localVars[2]);
						exeName = Microsoft.JScript.Convert.ToString(frame.localVars[3], true);
						parts = frame.localVars[4];
						scriptPath = frame.localVars[5];
						error = frame.localVars[6];
						result = frame.localVars[7];
						literal[1] = fileId;
						// A JScript array literal is built, so join below works on it like on the
						// original argument array.
						args = Globals.ConstructArrayLiteral(literal);
						thisIdFromFileBinding.obj = Microsoft.JScript.Convert.ToObject((globalScope), ((INeedEngine)this).GetEngine());
						frame.localVars[0] = args;
						frame.localVars[1] = exePath;
						frame.localVars[2] = index;
						frame.localVars[3] = exeName;
						frame.localVars[4] = parts;
						frame.localVars[5] = scriptPath;
						frame.localVars[6] = error;
						frame.localVars[7] = result;
						// Reads element 1 of the rebuilt array, which is the field just stored,
						// and writes it to thisid.
						object thisId = LateBinding.CallValue(((IActivationObject)((INeedEngine)this).GetEngine().ScriptObjectStackTop()).GetDefaultThisObject(), args, new object[] {1}, false, true, ((INeedEngine)this).GetEngine());
						args = frame.localVars[0];
						exePath = Microsoft.JScript.Convert.ToString(frame.localVars[1], true);
						index = Microsoft.JScript.Convert.ToNumber(frame.localVars[2]);
						exeName = Microsoft.JScript.Convert.ToString(frame.localVars[3], true);
						parts = frame.localVars[4];
						scriptPath = frame.localVars[5];
						error = frame.localVars[6];
						result = frame.localVars[7];
						thisIdFromFileBinding.SetValue(thisId);
					} else {
						thisIdFromNameBinding.obj = Microsoft.JScript.Convert.ToObject((globalScope), ((INeedEngine)this).GetEngine());
						// For example, "c:\app\5sys\foo.exe" gives the id "foo".
						thisIdFromNameBinding.SetValue(exeName);
					}
				} else {
					// Only the vm branch above stores 2 here. A net4 launch stores 4, and a plain
					// launch leaves whatever globalScope already held.
					frameworkReadBinding.obj = Microsoft.JScript.Convert.ToObject((globalScope), ((INeedEngine)this).GetEngine());
					// In vm mode, args[1] is the real program, so the id is the third argument. In
					// other modes it is the second.
					if (frameworkEquality.EvaluateEquality(frameworkReadBinding.GetNonMissingValue(), 2)) {
						thisIdFromThirdArgBinding.obj = Microsoft.JScript.Convert.ToObject((globalScope), ((INeedEngine)this).GetEngine());
						frame.localVars[0] = args;
						frame.localVars[1] = exePath;
						frame.localVars[2] = index;
						frame.localVars[3] = exeName;
						frame.localVars[4] = parts;
						frame.localVars[5] = scriptPath;
						frame.localVars[6] = error;
						frame.localVars[7] = result;
						// For example, "vm.exe prog.exe x1" gives thisid "x1".
						object thirdArgument = LateBinding.CallValue(((IActivationObject)((INeedEngine)this).GetEngine().ScriptObjectStackTop()).GetDefaultThisObject(), args, new object[] {2}, false, true, ((INeedEngine)this).GetEngine());
						args = frame.localVars[0];
						exePath = Microsoft.JScript.Convert.ToString(frame.localVars[1], true);
						index = Microsoft.JScript.Convert.ToNumber(frame.localVars[2]);
						exeName = Microsoft.JScript.Convert.ToString(frame.localVars[3], true);
						parts = frame.localVars[4];
						scriptPath = frame.localVars[5];
						error = frame.localVars[6];
						result = frame.localVars[7];
						thisIdFromThirdArgBinding.SetValue(thirdArgument);
					} else {
						thisIdFromSecondArgBinding.obj = Microsoft.JScript.Convert.ToObject((globalScope), ((INeedEngine)this).GetEngine());
						frame.localVars[0] = args;
						frame.localVars[1] = exePath;
						frame.localVars[2] = index;
						frame.localVars[3] = exeName;
						frame.localVars[4] = parts;
						frame.localVars[5] = scriptPath;
						frame.localVars[6] = error;
						frame.localVars[7] = result;
						// For example, "foo.exe x1" gives thisid "x1". Any arguments after it are
						// ignored for the id, but they stay in Args.
						object secondArgumentValue = LateBinding.CallValue(((IActivationObject)((INeedEngine)this).GetEngine().ScriptObjectStackTop()).GetDefaultThisObject(), args, new object[] {1}, false, true, ((INeedEngine)this).GetEngine());
						args = frame.localVars[0];
						exePath = Microsoft.JScript.Convert.ToString(frame.localVars[1], true);
						index = Microsoft.JScript.Convert.ToNumber(frame.localVars[2]);
						exeName = Microsoft.JScript.Convert.ToString(frame.localVars[3], true);
						parts = frame.localVars[4];
						scriptPath = frame.localVars[5];
						error = frame.localVars[6];
						result = frame.localVars[7];
						thisIdFromSecondArgBinding.SetValue(secondArgumentValue);
					}
				}
				pathBinding.obj = Microsoft.JScript.Convert.ToObject((globalScope), ((INeedEngine)this).GetEngine());
				path3ValueBinding.obj = Microsoft.JScript.Convert.ToObject((globalScope), ((INeedEngine)this).GetEngine());
				object path3Value = path3ValueBinding.GetNonMissingValue();
				thisIdValueBinding.obj = Microsoft.JScript.Convert.ToObject((globalScope), ((INeedEngine)this).GetEngine());
				// path is the per-app folder: path3 + thisid + "\". For example, "c:\app\" and
				// "x1" give "c:\app\x1\".
				pathBinding.SetValue(Microsoft.JScript.Convert.ToString(pathPlus.EvaluatePlus(path3Value, thisIdValueBinding.GetNonMissingValue()), true) + "\\");
				// FormClosing handlers run in the order they are added, so the script handler runs
				// before thisclose disposes anything.
				this.FormClosing += (new System.Windows.Forms.FormClosingEventHandler(this.HandleFormClosing));

				this.FormClosing += (new System.Windows.Forms.FormClosingEventHandler(this.thisclose));

				// Both handlers write form3activate, so scripts can poll it.
				this.Activated += (new EventHandler(this.Activated3fun));

				this.Deactivate += (new EventHandler(this.Deactivate3fun));
				// Published before the scripts run so they can reach the main form through
				// settings.
				global::AppHost.client.AppSettings.fm1 = this;
				argsBinding.obj = Microsoft.JScript.Convert.ToObject((globalScope), ((INeedEngine)this).GetEngine());
				joinBinding.obj = Microsoft.JScript.Convert.ToObject((args), ((INeedEngine)this).GetEngine());
				// Args is exposed to scripts as one "|"-joined string. In the settings-file case,
				// these are the rebuilt two entries rather than the real command line.
				argsBinding.SetValue(joinBinding.Call(new object[] {"|"}, false, false, ((INeedEngine)this).GetEngine()));
				// Sent once per construction, after the globals are set and before either startup
				// script runs.
				global::AppHost.client.ClientData.w("`22dbsave`^");
				try {
					// The options script always runs first. If it throws, the app script is
					// skipped and the same alert is shown.
					scriptPath = "5sys\\1option.3js";
					frame.localVars[0] = args;
					frame.localVars[1] = exePath;
					frame.localVars[2] = index;
					frame.localVars[3] = exeName;
					frame.localVars[4] = parts;
					frame.localVars[5] = scriptPath;
					frame.localVars[6] = error;
					frame.localVars[7] = result;
					// jdFile's result is evaluated as script source in this form's engine. The
					// code therefore sees and can change this frame's locals, including t, which
					// holds the script path.
					Microsoft.JScript.Eval.JScriptEvaluate((global::AppHost.client.FileResolver.jdFile(Microsoft.JScript.Convert.ToString(scriptPath, true))), ((INeedEngine)this).GetEngine());
					args = frame.localVars[0];
					exePath = Microsoft.JScript.Convert.ToString(frame.localVars[1], true);
					index = Microsoft.JScript.Convert.ToNumber(frame.localVars[2]);
					exeName = Microsoft.JScript.Convert.ToString(frame.localVars[3], true);
					parts = frame.localVars[4];
					scriptPath = frame.localVars[5];
					error = frame.localVars[6];
					result = frame.localVars[7];
					// thisid is read again after the options script, so an id changed by that
					// script chooses the app script.
					thisIdScriptBinding.obj = Microsoft.JScript.Convert.ToObject((globalScope), ((INeedEngine)this).GetEngine());
					// The default app script is <thisid>\5\1.3js. An id starting with "@" instead
					// selects 5sys\<rest of id>.3js. For example, "@abc" selects 5sys\abc.3js.
					scriptPath = Microsoft.JScript.Convert.ToString(thisIdScriptBinding.GetNonMissingValue(), true) + "\\5\\1.3js";
					thisIdPrefixBinding.obj = Microsoft.JScript.Convert.ToObject((globalScope), ((INeedEngine)this).GetEngine());
					// Bracket access with index 0 reads the first character of thisid.
					if (prefixEquality.EvaluateEquality(thisIdPrefixBinding.Call(new object[] {0}, false, true, ((INeedEngine)this).GetEngine()), "@")) {
						thisIdNameBinding.obj = Microsoft.JScript.Convert.ToObject((globalScope), ((INeedEngine)this).GetEngine());
						substringBinding.obj = Microsoft.JScript.Convert.ToObject((thisIdNameBinding.GetNonMissingValue()), ((INeedEngine)this).GetEngine());
						// substring(1) drops the "@". For example, "@tools" gives
						// "5sys\tools.3js".
						scriptPath = "5sys\\" + Microsoft.JScript.Convert.ToString(substringBinding.Call(new object[] {1}, false, false, ((INeedEngine)this).GetEngine()), true) + ".3js";
					}
					frame.localVars[0] = args;
					frame.localVars[1] = exePath;
					frame.localVars[2] = index;
					frame.localVars[3] = exeName;
					frame.localVars[4] = parts;
					frame.localVars[5] = scriptPath;
					frame.localVars[6] = error;
					frame.localVars[7] = result;
					Microsoft.JScript.Eval.JScriptEvaluate((global::AppHost.client.FileResolver.jdFile(Microsoft.JScript.Convert.ToString(scriptPath, true))), ((INeedEngine)this).GetEngine());
					args = frame.localVars[0];
					exePath = Microsoft.JScript.Convert.ToString(frame.localVars[1], true);
					index = Microsoft.JScript.Convert.ToNumber(frame.localVars[2]);
					exeName = Microsoft.JScript.Convert.ToString(frame.localVars[3], true);
					parts = frame.localVars[4];
					scriptPath = frame.localVars[5];
					error = frame.localVars[6];
					result = frame.localVars[7];
				} catch (System.Exception ex) {
					// Converts the .NET exception into the JScript error value, whose message
					// property feeds the alert.
					error = Microsoft.JScript.Try.JScriptExceptionValue((ex), ((INeedEngine)this).GetEngine());
					messageBinding.obj = Microsoft.JScript.Convert.ToObject((error), ((INeedEngine)this).GetEngine());
					// The alert shows the error message and the resolved path of whichever script
					// failed.
					this.alert("432d " + Microsoft.JScript.Convert.ToString(messageBinding.GetNonMissingValue(), true) + "\r\n" + global::AppHost.client.FileResolver.jdFile(Microsoft.JScript.Convert.ToString(scriptPath, true)));
				}
				// nullValue is set to DBNull in the static constructor, so the repair link is
				// added unless something reassigns nullValue.
				if (Microsoft.JScript.Equality.JScriptEquals(form3.nullValue, System.DBNull.Value)) {
					locationBinding.obj = Microsoft.JScript.Convert.ToObject((linkLabel1), ((INeedEngine)this).GetEngine());
					// These fixed pixel values place the link near the top-left corner of the
					// form.
					locationBinding.SetValue(new System.Drawing.Point(24, 23));
					sizeBinding.obj = Microsoft.JScript.Convert.ToObject((linkLabel1), ((INeedEngine)this).GetEngine());
					sizeBinding.SetValue(new System.Drawing.Size(155, 20));
					textBinding.obj = Microsoft.JScript.Convert.ToObject((linkLabel1), ((INeedEngine)this).GetEngine());
					textBinding.SetValue("如果打开失败，点此进行修复式更新！");
					linkClickedBinding.obj = Microsoft.JScript.Convert.ToObject((linkLabel1), ((INeedEngine)this).GetEngine());
					// The link click is wired through late binding, because linkLabel1 is typed as
					// object.
					linkClickedBinding.Call(new object[] {
						clickHandlerBinding.GetValue2()
					}, false, false, ((INeedEngine)this).GetEngine());
					// The cast needs linkLabel1 to still be a Control. InitializeFields makes it a
					// LinkLabel.
					this.Controls.Add(((System.Windows.Forms.Control)(linkLabel1)));
				}
				// Final copy, so the frame holds the end values until the finally pops it.
				frame.localVars[0] = args;
				frame.localVars[1] = exePath;
				frame.localVars[2] = index;
				frame.localVars[3] = exeName;
				frame.localVars[4] = parts;
				frame.localVars[5] = scriptPath;
				frame.localVars[6] = error;
				frame.localVars[7] = result;
			} finally {
				((INeedEngine)this).GetEngine().PopScriptObject();
			}
		}
		/// <summary>
		/// globalScope is a plain script object that holds every shared script global: path3,
		/// thisid, framework, test, handler scripts and so on.
		/// </summary>
		static form3() {
			// nullValue must be set before any instance constructor runs, because that constructor
			// compares against it.
			form3.nullValue = System.DBNull.Value;
			// A throwaway engine's Object constructor makes a plain JScript object. Globals become
			// properties of it on first assignment.
			form3.globalScope = VsaEngine.CreateEngineWithType(typeof(form3).TypeHandle).GetOriginalObjectConstructor().ConstructObject();
		}
		[JSFunction(JSFunctionAttributeEnum.HasStackFrame)]
		public static string eval6(string script) {
			string returnValue = null;
			VsaEngine scriptEngine = VsaEngine.CreateEngineWithType(typeof(form3).TypeHandle);
			StackFrame.PushStackFrameForStaticMethod(typeof(form3).TypeHandle, new JSLocalField[] {new JSLocalField("n", typeof(string).TypeHandle, 0), new JSLocalField("t", typeof(string).TypeHandle, 1), new JSLocalField("return value", typeof(string).TypeHandle, 2)}, scriptEngine);
			try {
				string evalResult = "";
				StackFrame frame = (StackFrame)scriptEngine.ScriptObjectStackTop();
				frame.localVars[0] = script;
				frame.localVars[1] = evalResult;
				frame.localVars[2] = returnValue;
				Microsoft.JScript.Eval.JScriptEvaluate((script), scriptEngine);
				script = Microsoft.JScript.Convert.ToString(frame.localVars[0], true);
				evalResult = Microsoft.JScript.Convert.ToString(frame.localVars[1], true);
				returnValue = Microsoft.JScript.Convert.ToString(frame.localVars[2], true);
				// The value read back from slot 2 is replaced here. Only what the script left in t
				// decides the result.
				returnValue = GlobalObject.String.Invoke(evalResult);
				frame.localVars[0] = script;
				frame.localVars[1] = evalResult;
				frame.localVars[2] = returnValue;
			} finally {
				scriptEngine.PopScriptObject();
			}
			return returnValue;
		}
		/// <summary>
		/// Runs before the stack frame is pushed, so linkLabel1 exists when the constructor
		/// configures it.
		/// </summary>
		private void InitializeFields() {
			// Reset here and replaced by a Container in the constructor. thisclose disposes
			// whichever one is present.
			this.components = null;
			this.engineFlag = 1;
			this.variableCache = new System.Collections.Hashtable();
			// Created before any startup script runs, so scripts can already reach linkLabel1
			// through the form.
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
		}
		/// <summary>
		/// The lookup key is sender's Name plus "FormClosingEventArgs". For this form, the key is
		/// "form3FormClosingEventArgs".
		/// </summary>
		public virtual void HandleFormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e) {
			LateBinding nameBinding = new LateBinding("Name");
			nameBinding.obj = Microsoft.JScript.Convert.ToObject((sender), ((INeedEngine)this).GetEngine());
			this.action3(nameBinding.GetNonMissingValue(), "FormClosingEventArgs", e, sender);
		}
		/// <summary>
		/// Added after HandleFormClosing, so scripts have already handled the closing event. A null
		/// or DBNull components is skipped.
		/// </summary>
		public virtual void thisclose(object sender, System.Windows.Forms.FormClosingEventArgs e) {
			// Order: pending data is saved, then settings and TabPanel shutdown run, and only then
			// are the form's components disposed.
			tempSaveAll();
			global::AppHost.client.AppSettings.thisClose3();
			TabPanel.closing();
			if ((Microsoft.JScript.Equality.JScriptEquals(this.components, System.DBNull.Value)) == false) {
				this.components.Dispose();
			}
		}
		/// <summary>
		/// form3activate lets scripts know whether this window is active: 1 when active, 0 when
		/// not.
		/// </summary>
		public virtual void Activated3fun(object obj, EventArgs e) {
			LateBinding activeBinding = new LateBinding("form3activate");
			activeBinding.obj = Microsoft.JScript.Convert.ToObject((globalScope), ((INeedEngine)this).GetEngine());
			activeBinding.SetValue(1);
		}
		public virtual void Deactivate3fun(object obj, EventArgs e) {
			LateBinding activeBinding = new LateBinding("form3activate");
			activeBinding.obj = Microsoft.JScript.Convert.ToObject((globalScope), ((INeedEngine)this).GetEngine());
			activeBinding.SetValue(0);
		}
		/// <summary>
		/// MessageBox.Show is modal, so the constructor waits here until a startup-script failure
		/// message is dismissed.
		/// </summary>
		public virtual void alert(object message) {
			System.Windows.Forms.MessageBox.Show(Microsoft.JScript.Convert.ToString(message, true));
		}
		/// <summary>
		/// Starts the updater from path3\5sys\new3.exe with no arguments.
		/// </summary>
		public virtual void linkLabel1_Click(object obj, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
			LateBinding path3Binding = new LateBinding("path3");
			path3Binding.obj = Microsoft.JScript.Convert.ToObject((globalScope), ((INeedEngine)this).GetEngine());
			this.openProgram(Microsoft.JScript.Convert.ToString(path3Binding.GetNonMissingValue(), true) + "5sys/new3.exe", System.DBNull.Value);
		}
		/// <summary>
		/// A DBNull or "" argument starts the program with no argument string.
		/// </summary>
		public virtual void openProgram(object program, object arguments) {
			// Only DBNull and values loosely equal to "" take the no-argument branch. Any other
			// value is converted to a string and passed as the argument line.
			Equality emptyEquality = new Equality((int)JSToken.Equal);
			if ((Microsoft.JScript.Equality.JScriptEquals(arguments, System.DBNull.Value)) || (emptyEquality.EvaluateEquality(arguments, ""))) {
				System.Diagnostics.Process.Start(Microsoft.JScript.Convert.ToString(program, true));
			} else {
				System.Diagnostics.Process.Start(Microsoft.JScript.Convert.ToString(program, true), Microsoft.JScript.Convert.ToString(arguments, true));
			}
		}
		/// <summary>
		/// Runs the bwork script, then stops the Timer3 global and disposes it. A Component is
		/// disposed directly; any other object gets a late-bound Dispose call.
		/// </summary>
		public virtual void bwork(object sender, EventArgs e) {
			// Timer3 is read from globalScope twice, once to stop it and once to dispose it, after
			// the bwork script has run.
			LateBinding timerBinding = new LateBinding("Timer3");
			LateBinding stopBinding = new LateBinding("Stop");
			LateBinding timerDisposeBinding = new LateBinding("Timer3");
			LateBinding disposeBinding = new LateBinding("Dispose");
			// The return value is ignored, so a failing bwork script does not stop the timer
			// cleanup below.
			this.RunScriptWithRecovery("`11@`22bwork");
			timerBinding.obj = Microsoft.JScript.Convert.ToObject((globalScope), ((INeedEngine)this).GetEngine());
			stopBinding.obj = Microsoft.JScript.Convert.ToObject((timerBinding.GetNonMissingValue()), ((INeedEngine)this).GetEngine());
			stopBinding.Call(new object[0], false, false, ((INeedEngine)this).GetEngine());
			timerDisposeBinding.obj = Microsoft.JScript.Convert.ToObject((globalScope), ((INeedEngine)this).GetEngine());
			object timer = timerDisposeBinding.GetNonMissingValue();
			System.ComponentModel.Component component;
			// A Component is disposed directly. Anything else gets a late-bound Dispose, which
			// needs that object to expose one.
			if ((component = timer as System.ComponentModel.Component) != null) component.Dispose(); else {
				disposeBinding.obj = Microsoft.JScript.Convert.ToObject((timer), ((INeedEngine)this).GetEngine());
				disposeBinding.Call(new object[0], false, false, ((INeedEngine)this).GetEngine());
			}
		}
		[JSFunction(JSFunctionAttributeEnum.HasStackFrame)]
		public virtual object RunScriptWithRecovery(object command) {
			object returnValue = null; object output = null; object error = null;
			StackFrame.PushStackFrameForMethod(this, new JSLocalField[] {new JSLocalField("m", typeof(object).TypeHandle, 0), new JSLocalField("re", typeof(string).TypeHandle, 1), new JSLocalField("t2", typeof(object).TypeHandle, 2), new JSLocalField("g", typeof(object).TypeHandle, 3), new JSLocalField("return value", typeof(object).TypeHandle, 4), new JSLocalField("t", typeof(object).TypeHandle, 5), new JSLocalField("e:13", typeof(object).TypeHandle, 6)}, ((INeedEngine)this).GetEngine());
			try {
				StackFrame frame = (StackFrame)((INeedEngine)this).GetEngine().ScriptObjectStackTop();
				string returnFlag;
				object script;
				object originalCommand;
				LateBinding messageBinding = new LateBinding("message");
				// returnFlag is what Gt3 gives for the key "re". Any non-empty value skips
				// evaluation.
				returnFlag = global::AppHost.client.ClientData.Gt3(Microsoft.JScript.Convert.ToString(command, true), "re");
				script = ScriptBridge.ResolvePath(command);
				originalCommand = command;
				if ((string.Equals(returnFlag, "")) == false) {
					returnValue = script;
				} else {
					// If the script never assigns t, output stays "" and the method returns "".
					output = "";
					try {
						frame.localVars[0] = command;
						frame.localVars[1] = returnFlag;
						frame.localVars[2] = script;
						frame.localVars[3] = originalCommand;
						frame.localVars[4] = returnValue;
						frame.localVars[5] = output;
						frame.localVars[6] = error;
						// Slot 5 is the script-visible t. Scripts put their output there, and it
						// is read back into output.
						Microsoft.JScript.Eval.JScriptEvaluate((script), ((INeedEngine)this).GetEngine());
						command = frame.localVars[0];
						returnFlag = Microsoft.JScript.Convert.ToString(frame.localVars[1], true);
						script = frame.localVars[2];
						originalCommand = frame.localVars[3];
						returnValue = frame.localVars[4];
						output = frame.localVars[5];
						error = frame.localVars[6];
					} catch (System.Exception ex) {
						error = Microsoft.JScript.Try.JScriptExceptionValue((ex), ((INeedEngine)this).GetEngine());
						messageBinding.obj = Microsoft.JScript.Convert.ToObject((error), ((INeedEngine)this).GetEngine());
						// Errors are turned into text rather than thrown, so callers that run a
						// script must inspect the returned string to detect failure.
						output = "`--er`08csjs " + Microsoft.JScript.Convert.ToString(messageBinding.GetNonMissingValue(), true) + "\r\n" + Microsoft.JScript.Convert.ToString(script, true);
					}
					returnValue = GlobalObject.String.Invoke(output);
				}
				frame.localVars[0] = command;
				frame.localVars[1] = returnFlag;
				frame.localVars[2] = script;
				frame.localVars[3] = originalCommand;
				frame.localVars[4] = returnValue;
				frame.localVars[5] = output;
				frame.localVars[6] = error;
			} finally {
				((INeedEngine)this).GetEngine().PopScriptObject();
			} return returnValue; }
		[JSFunction(JSFunctionAttributeEnum.HasStackFrame)]
		public virtual object eval3(string script) {
			object returnValue = null;
			StackFrame.PushStackFrameForMethod(this, new JSLocalField[] {new JSLocalField("n", typeof(string).TypeHandle, 0), new JSLocalField("t", typeof(object).TypeHandle, 1), new JSLocalField("return value", typeof(object).TypeHandle, 2)}, ((INeedEngine)this).GetEngine());
			try {
				object evalResult = System.DBNull.Value;
				StackFrame frame = (StackFrame)((INeedEngine)this).GetEngine().ScriptObjectStackTop();
				frame.localVars[0] = script;
				frame.localVars[1] = evalResult;
				frame.localVars[2] = returnValue;
				Microsoft.JScript.Eval.JScriptEvaluate((script), ((INeedEngine)this).GetEngine());
				script = Microsoft.JScript.Convert.ToString(frame.localVars[0], true);
				evalResult = frame.localVars[1];
				returnValue = frame.localVars[2];
				// As in eval6, the read-back return-value slot is replaced by t.
				returnValue = evalResult;
				frame.localVars[0] = script;
				frame.localVars[1] = evalResult;
				frame.localVars[2] = returnValue;
			} finally {
				((INeedEngine)this).GetEngine().PopScriptObject();
			} return returnValue; }
		public virtual string ResolvePath(object value) {
			// Converts value to a string with JScript rules before passing it to interface3.w.
			return AppHost.client.interface3.w (Microsoft.JScript.Convert.ToString(value, true));
		}
		/// <summary>
		/// Finds "`"+key and returns the text after it up to the next backtick, or to the end if
		/// none follows. Skipping 3 characters assumes a two-character key. For example, "`re1`x"
		/// with key "re" gives "1". DBNull text or a missing key gives "".
		/// </summary>
		public virtual object ExtractSegment(object text, object key) {
			object position = null;
			LateBinding indexOfBinding = new LateBinding("indexOf");
			Equality notFoundEquality = new Equality((int)JSToken.Equal);
			LateBinding substringBinding = new LateBinding("substring");
			Plus offsetPlus = new Plus();
			LateBinding endIndexOfBinding = new LateBinding("indexOf");
			Equality endNotFoundEquality = new Equality((int)JSToken.Equal);
			LateBinding endSubstringBinding = new LateBinding("substring");
			// Returns "" for DBNull text before any late-bound call, because indexOf would not
			// exist on it.
			if ((Microsoft.JScript.Equality.JScriptEquals(text, System.DBNull.Value))) return "";
			indexOfBinding.obj = Microsoft.JScript.Convert.ToObject((text), ((INeedEngine)this).GetEngine());
			position = indexOfBinding.Call(new object[] {
				"`" + Microsoft.JScript.Convert.ToString(key, true)
			}, false, false, ((INeedEngine)this).GetEngine());
			if ((notFoundEquality.EvaluateEquality(position, -1))) return "";
			substringBinding.obj = Microsoft.JScript.Convert.ToObject((text), ((INeedEngine)this).GetEngine());
			// Plus does JScript addition, so a numeric position adds 3, skipping the backtick and
			// two key characters. For key "re" in "`re1`x", substring(3) leaves "1`x".
			text = substringBinding.Call(new object[] {
				(offsetPlus.EvaluatePlus(position, 3))
			}, false, false, ((INeedEngine)this).GetEngine());
			endIndexOfBinding.obj = Microsoft.JScript.Convert.ToObject((text), ((INeedEngine)this).GetEngine());
			position = endIndexOfBinding.Call(new object[] {
				"`"
			}, false, false, ((INeedEngine)this).GetEngine());
			// With no closing backtick the whole remainder is returned. For example, "`re1" gives
			// "1".
			if ((endNotFoundEquality.EvaluateEquality(position, -1))) return text;
			endSubstringBinding.obj = Microsoft.JScript.Convert.ToObject((text), ((INeedEngine)this).GetEngine());
			return endSubstringBinding.Call(new object[] {
				0,
				position
			}, false, false, ((INeedEngine)this).GetEngine());
		}
		[JSFunction(JSFunctionAttributeEnum.HasStackFrame)]
		public virtual string eval5(string script, object argument) {
			string returnValue = null;
			StackFrame.PushStackFrameForMethod(this, new JSLocalField[] {new JSLocalField("n", typeof(string).TypeHandle, 0), new JSLocalField("m", typeof(object).TypeHandle, 1), new JSLocalField("t", typeof(string).TypeHandle, 2), new JSLocalField("return value", typeof(string).TypeHandle, 3)}, ((INeedEngine)this).GetEngine());
			try {
				string evalResult = "";
				StackFrame frame = (StackFrame)((INeedEngine)this).GetEngine().ScriptObjectStackTop();
				frame.localVars[0] = script;
				frame.localVars[1] = argument;
				frame.localVars[2] = evalResult;
				frame.localVars[3] = returnValue;
				Microsoft.JScript.Eval.JScriptEvaluate((script), ((INeedEngine)this).GetEngine());
				script = Microsoft.JScript.Convert.ToString(frame.localVars[0], true);
				argument = frame.localVars[1];
				evalResult = Microsoft.JScript.Convert.ToString(frame.localVars[2], true);
				returnValue = Microsoft.JScript.Convert.ToString(frame.localVars[3], true);
				returnValue = GlobalObject.String.Invoke(evalResult);
				frame.localVars[0] = script;
				frame.localVars[1] = argument;
				frame.localVars[2] = evalResult;
				frame.localVars[3] = returnValue;
			} finally {
				((INeedEngine)this).GetEngine().PopScriptObject();
			} return returnValue; }
		/// <summary>
		/// Waits about seconds in 100 ms steps while pumping messages, so the UI stays responsive.
		/// Zero or a negative value returns at once.
		/// </summary>
		public virtual void sleep(object seconds) {
			double elapsed = 0;
			Relational lessThan = new Relational((int)JSToken.LessThan);
			// Uses the JScript less-than, so a numeric string works for seconds too. Because of
			// floating-point addition, 0.3 runs three steps, since the fourth elapsed value is
			// slightly above 0.3.
			for (; (lessThan.EvaluateRelational(elapsed, seconds)) < 0; elapsed = elapsed + 0.1) {
				// Pumping messages lets other event handlers, including script handlers through
				// action3, run during the wait.
				System.Windows.Forms.Application.DoEvents();
				System.Threading.Thread.Sleep(100);
				System.Windows.Forms.Application.DoEvents();
			}
		}
		/// <summary>
		/// The key is sender's Name plus "EventArgs". For example, a control named button1 uses
		/// "button1EventArgs".
		/// </summary>
		public virtual void HandleFormEvent(object sender, EventArgs e) {
			LateBinding nameBinding = new LateBinding("Name");
			nameBinding.obj = Microsoft.JScript.Convert.ToObject((sender), ((INeedEngine)this).GetEngine());
			this.action3(nameBinding.GetNonMissingValue(), "EventArgs", e, sender);
		}
		[JSFunction(JSFunctionAttributeEnum.HasStackFrame)]
		public virtual void action3(object obj, object eventKind, object e, object sender) {
			StackFrame.PushStackFrameForMethod(this, new JSLocalField[] {new JSLocalField("obj", typeof(object).TypeHandle, 0), new JSLocalField("s", typeof(object).TypeHandle, 1), new JSLocalField("e", typeof(object).TypeHandle, 2), new JSLocalField("sender", typeof(object).TypeHandle, 3), new JSLocalField("t", typeof(object).TypeHandle, 4)}, ((INeedEngine)this).GetEngine());
			try {
				StackFrame frame = (StackFrame)((INeedEngine)this).GetEngine().ScriptObjectStackTop();
				object handlerScript = null;
				LateBinding prefixBinding = new LateBinding("substring");
				Equality prefixEquality = new Equality((int)JSToken.Equal);
				LateBinding restBinding = new LateBinding("substring");
				LateBinding testBinding = new LateBinding("test");
				LateBinding messageBinding = new LateBinding("message");
				handlerScript = System.DBNull.Value;
				frame.localVars[0] = obj;
				frame.localVars[1] = eventKind;
				frame.localVars[2] = e;
				frame.localVars[3] = sender;
				frame.localVars[4] = handlerScript;
				// eventKind is pasted into the property name as text, while obj and s are read
				// from the frame. A kind such as "MouseEventArgs" looks up
				// globalScope.ffMouseEventArgs.
				Microsoft.JScript.Eval.JScriptEvaluate("t=jjj.ScriptBridge.OrDefault(form3.globalScope[obj+s],form3.globalScope.ff" + Microsoft.JScript.Convert.ToString(eventKind, true) + ")", null, ((INeedEngine)this).GetEngine());
				obj = frame.localVars[0];
				eventKind = frame.localVars[1];
				e = frame.localVars[2];
				sender = frame.localVars[3];
				handlerScript = frame.localVars[4];
				// With no handler for the key, the event is ignored and no error is shown.
				if (!Microsoft.JScript.Equality.JScriptEquals(handlerScript, System.DBNull.Value)) {
					prefixBinding.obj = Microsoft.JScript.Convert.ToObject((handlerScript), ((INeedEngine)this).GetEngine());
					// A "csjs " handler is sent to RunScriptWithRecovery with "`re1". That returns
					// the resolved script instead of running it, and the script is then evaluated
					// here in this engine with these locals.
					if (prefixEquality.EvaluateEquality(prefixBinding.Call(new object[] {
						0,
						5
					}, false, false, ((INeedEngine)this).GetEngine()), "csjs ")) {
						frame.localVars[0] = obj;
						frame.localVars[1] = eventKind;
						frame.localVars[2] = e;
						frame.localVars[3] = sender;
						frame.localVars[4] = handlerScript;
						restBinding.obj = Microsoft.JScript.Convert.ToObject((handlerScript), ((INeedEngine)this).GetEngine());
						// For example, the handler "csjs abc" becomes the command "abc`re1". No
						// catch surrounds this evaluation, so an exception from the returned
						// script leaves action3 and reaches the event's caller.
						Microsoft.JScript.Eval.JScriptEvaluate(this.RunScriptWithRecovery(Microsoft.JScript.Convert.ToString(restBinding.Call(new object[] {
							5
						}, false, false, ((INeedEngine)this).GetEngine()), true) + "`re1"), ((INeedEngine)this).GetEngine());
						obj = frame.localVars[0];
						eventKind = frame.localVars[1];
						e = frame.localVars[2];
						sender = frame.localVars[3];
						handlerScript = frame.localVars[4];
					} else {
						try {
							frame.localVars[0] = obj;
							frame.localVars[1] = eventKind;
							frame.localVars[2] = e;
							frame.localVars[3] = sender;
							frame.localVars[4] = handlerScript;
							// The handler text runs in this frame, so it can use e and sender
							// directly. For a mouse event, for example, that includes e.Button.
							Microsoft.JScript.Eval.JScriptEvaluate((handlerScript), ((INeedEngine)this).GetEngine());
							obj = frame.localVars[0];
							eventKind = frame.localVars[1];
							e = frame.localVars[2];
							sender = frame.localVars[3];
							handlerScript = frame.localVars[4];
						} catch (System.Exception ex) {
							object exceptionValue = Microsoft.JScript.Try.JScriptExceptionValue((ex), ((INeedEngine)this).GetEngine());
							testBinding.obj = Microsoft.JScript.Convert.ToObject((globalScope), ((INeedEngine)this).GetEngine());
							// Errors from plain handlers are swallowed. They are logged with the
							// "w432 " prefix only while test is false.
							if (!Microsoft.JScript.Convert.ToBoolean(testBinding.GetNonMissingValue(), true)) {
								messageBinding.obj = Microsoft.JScript.Convert.ToObject((exceptionValue), ((INeedEngine)this).GetEngine());
								global::AppHost.client.AppSettings.erlog("w432 " + Microsoft.JScript.Convert.ToString(messageBinding.GetNonMissingValue(), true));
							}
						}
					}
				}
				frame.localVars[0] = obj;
				frame.localVars[1] = eventKind;
				frame.localVars[2] = e;
				frame.localVars[3] = sender;
				frame.localVars[4] = handlerScript;
			} finally {
				((INeedEngine)this).GetEngine().PopScriptObject();
			} }
		/// <summary>
		/// Looks up the handler by the sender's Text rather than its Name.
		/// </summary>
		public virtual void HandleTextEvent(object sender, EventArgs e) {
			LateBinding textBinding = new LateBinding("Text");
			textBinding.obj = Microsoft.JScript.Convert.ToObject((sender), ((INeedEngine)this).GetEngine());
			this.action3(textBinding.GetNonMissingValue(), "EventArgs", e, sender);
		}
		/// <summary>
		/// The key is sender's Name plus "WebBrowserDocumentCompletedEventArgs".
		/// </summary>
		public virtual void HandleDocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e) {
			LateBinding nameBinding = new LateBinding("Name");
			nameBinding.obj = Microsoft.JScript.Convert.ToObject((sender), ((INeedEngine)this).GetEngine());
			this.action3(nameBinding.GetNonMissingValue(), "WebBrowserDocumentCompletedEventArgs", e, sender);
		}
		/// <summary>
		/// The key is sender's Name plus "MouseEventArgs". For example, a control named panel1 uses
		/// "panel1MouseEventArgs".
		/// </summary>
		public virtual void HandleMouseEvent(object sender, System.Windows.Forms.MouseEventArgs e) {
			LateBinding nameBinding = new LateBinding("Name");
			nameBinding.obj = Microsoft.JScript.Convert.ToObject((sender), ((INeedEngine)this).GetEngine());
			this.action3(nameBinding.GetNonMissingValue(), "MouseEventArgs", e, sender);
		}
		/// <summary>
		/// Same event kind as HandleMouseEvent but keyed by the sender's Text, so controls without
		/// distinct Names can still be told apart.
		/// </summary>
		public virtual void HandleMouseTextEvent(object sender, System.Windows.Forms.MouseEventArgs e) {
			LateBinding textBinding = new LateBinding("Text");
			textBinding.obj = Microsoft.JScript.Convert.ToObject((sender), ((INeedEngine)this).GetEngine());
			this.action3(textBinding.GetNonMissingValue(), "MouseEventArgs", e, sender);
		}
		/// <summary>
		/// The key is sender's Name plus "DragEventArgs".
		/// </summary>
		public virtual void HandleDragEvent(object sender, System.Windows.Forms.DragEventArgs e) {
			LateBinding nameBinding = new LateBinding("Name");
			nameBinding.obj = Microsoft.JScript.Convert.ToObject((sender), ((INeedEngine)this).GetEngine());
			this.action3(nameBinding.GetNonMissingValue(), "DragEventArgs", e, sender);
		}
		public virtual void HandleDragTextEvent(object sender, System.Windows.Forms.DragEventArgs e) {
			LateBinding nameBinding = new LateBinding("Name");
			nameBinding.obj = Microsoft.JScript.Convert.ToObject((sender), ((INeedEngine)this).GetEngine());
			// Keyed by Name, but under the "3DragEventArgs" kind, so these handlers are kept apart
			// from HandleDragEvent's.
			this.action3(nameBinding.GetNonMissingValue(), "3DragEventArgs", e, sender);
		}
		/// <summary>
		/// Same jdFile resolution the constructor uses to load the startup scripts.
		/// </summary>
		public virtual string ResolveJdFile(object path) {
			return AppHost.client.FileResolver.jdFile (Microsoft.JScript.Convert.ToString(path, true));
		}
		/// <summary>
		/// Forwards all three values unchanged and returns jjthread.tRun's result.
		/// </summary>
		public virtual object tRun(object target, object name, object state) {
			return jjthread.tRun(target, name, state);
		}
		/// <summary>
		/// Each form lazily gets its own engine, which is shared by every call made through this
		/// form.
		/// </summary>
		VsaEngine INeedEngine.GetEngine() {
			if (this.engine == null) this.engine = VsaEngine.CreateEngineWithType(typeof(form3).TypeHandle);
			return this.engine;
		}
		/// <summary>
		/// Assigning null makes the next GetEngine create a fresh engine of this type.
		/// </summary>
		void INeedEngine.SetEngine(VsaEngine value) => this.engine = value;
	}
}
