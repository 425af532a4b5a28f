/*
 * Runs JScript.NET code for a WinForms host and supplies the helpers that code uses. eval3, eval5
 * and eval7 each create a VsaEngine, push a stack frame whose named slots mirror their C# locals,
 * copy those locals in, evaluate the script, copy them back, and pop the frame in a finally block.
 * eval7 first turns a reference string into script text with ResolvePath. ResolvePath reads
 * backtick-tagged fields through ExtractDelimited, builds a file path under the global "thisid" or
 * "5sys", loads the file and cuts out one "//[[--name--]]" section. The other members edit
 * caret-separated record strings, read and write UTF-8 files, and wrap JScript operators so values
 * compare and concatenate as they do in JScript.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Microsoft.JScript;
using Microsoft.JScript.Vsa;
using Convert = Microsoft.JScript.Convert;

namespace jjj
{
	/// <summary>
	/// Implements INeedEngine so a caller can hand an instance a VsaEngine; the static members
	/// never use that instance engine and create their own.
	/// </summary>
	[Serializable]
	public class ScriptBridge : INeedEngine
	{
		/// <summary>
		/// Excluded from serialisation, so it is null after deserialising until SetEngine or
		/// GetEngine fills it.
		/// </summary>
		[NonSerialized]
		private VsaEngine engine;

		/// <summary>
		/// Evaluates n as JScript in a frame where the script can read and assign the locals n and
		/// t. Returns whatever t holds afterwards, or the error's message property if evaluation
		/// throws. Because t starts as DBNull.Value, a script that never sets t returns that value.
		/// </summary>
		[JSFunction(JSFunctionAttributeEnum.HasStackFrame)]
		public static object eval3(string n)
		{
			object t = DBNull.Value;
			object exceptionValue = null;
			object result = null;
			var scriptEngine = CreateEngine();
			var localFields = new[]
			{
				new JSLocalField("n", typeof(string).TypeHandle, 0),
				new JSLocalField("t", typeof(object).TypeHandle, 1),
				new JSLocalField("e:0", typeof(object).TypeHandle, 2),
				new JSLocalField("return value", typeof(object).TypeHandle, 3)
			};
			// Slot indexes in localFields must match the argument order of every StoreLocals call
			// and the indexes read back from CurrentLocals below.
			StackFrame.PushStackFrameForStaticMethod(typeof(ScriptBridge).TypeHandle, localFields, scriptEngine);
			try
			{
				try
				{
					// Copies the C# values into the frame so the evaluated script sees them by
					// name.
					StoreLocals(scriptEngine, n, t, exceptionValue, result);
					Eval.JScriptEvaluate(n, scriptEngine);
					// Reads the slots back because the script may have reassigned any of them.
					object[] locals = CurrentLocals(scriptEngine);
					n = Convert.ToString(locals[0], true);
					t = locals[1];
					exceptionValue = locals[2];
					result = locals[3];
				}
				catch (Exception exception)
				{
					exceptionValue = Try.JScriptExceptionValue(exception, scriptEngine);
					t = GetMember(exceptionValue, "message", scriptEngine);
				}

				// Runs on both paths, so a failure returns the message instead of throwing.
				result = t;
				StoreLocals(scriptEngine, n, t, exceptionValue, result);
			}
			finally
			{
				// Pops the frame even when evaluation or the message lookup throws; CurrentLocals
				// relies on that frame being the stack top only while it is pushed.
				scriptEngine.PopScriptObject();
			}

			return result;
		}

		/// <summary>
		/// Same pattern as eval3, with an extra local m the script can read, and t starting as an
		/// empty string. The result is String(t), so a script that leaves t alone returns "" and a
		/// failure returns the error message as text.
		/// </summary>
		[JSFunction(JSFunctionAttributeEnum.HasStackFrame)]
		public static string eval5(string n, object m)
		{
			object t = "";
			object exceptionValue = null;
			string result = null;
			var scriptEngine = CreateEngine();
			var localFields = new[]
			{
				new JSLocalField("n", typeof(string).TypeHandle, 0),
				new JSLocalField("m", typeof(object).TypeHandle, 1),
				new JSLocalField("t", typeof(object).TypeHandle, 2),
				new JSLocalField("e:1", typeof(object).TypeHandle, 3),
				new JSLocalField("return value", typeof(string).TypeHandle, 4)
			};
			StackFrame.PushStackFrameForStaticMethod(typeof(ScriptBridge).TypeHandle, localFields, scriptEngine);
			try
			{
				try
				{
					StoreLocals(scriptEngine, n, m, t, exceptionValue, result);
					Eval.JScriptEvaluate(n, scriptEngine);
					object[] locals = CurrentLocals(scriptEngine);
					n = Convert.ToString(locals[0], true);
					m = locals[1];
					t = locals[2];
					exceptionValue = locals[3];
					result = Convert.ToString(locals[4], true);
				}
				catch (Exception exception)
				{
					exceptionValue = Try.JScriptExceptionValue(exception, scriptEngine);
					t = GetMember(exceptionValue, "message", scriptEngine);
				}

				result = GlobalObject.String.Invoke(t);
				StoreLocals(scriptEngine, n, m, t, exceptionValue, result);
			}
			finally
			{
				scriptEngine.PopScriptObject();
			}

			return result;
		}

		/// <summary>
		/// Evaluates a stored script section rather than literal code: m is a reference string
		/// decoded by ResolvePath. Returns "" when nothing resolves. On an evaluation error it
		/// shows the message and the script in a MessageBox and returns "", because t is not read
		/// back from the frame on that path.
		/// </summary>
		[JSFunction(JSFunctionAttributeEnum.HasStackFrame)]
		public static string eval7(string m)
		{
			string t = "";
			object script = null;
			object exceptionValue = null;
			string result = null;
			var scriptEngine = CreateEngine();
			var localFields = new[]
			{
				new JSLocalField("m", typeof(string).TypeHandle, 0),
				new JSLocalField("t", typeof(string).TypeHandle, 1),
				new JSLocalField("a", typeof(object).TypeHandle, 2),
				new JSLocalField("return value", typeof(string).TypeHandle, 3),
				new JSLocalField("e:2", typeof(object).TypeHandle, 4)
			};
			StackFrame.PushStackFrameForStaticMethod(typeof(ScriptBridge).TypeHandle, localFields, scriptEngine);
			try
			{
				// A leading "|" marks the whole string as using "|" for delimiters, so every "|"
				// becomes the backtick that ExtractDelimited looks for; "|11a.x" becomes "`11a.x".
				if (string.Equals(StringPrototype.charAt(m, 0), "|"))
				{
					m = m.Replace("|", "`");
				}

				t = "";
				// The script text is stored in frame slot "a", so the evaluated code can refer to
				// it by that name.
				script = ResolvePath(m);
				if (LooseEquals(script, ""))
				{
					result = "";
				}
				else
				{
					try
					{
						StoreLocals(scriptEngine, m, t, script, result, exceptionValue);
						Eval.JScriptEvaluate(script, scriptEngine);
						object[] locals = CurrentLocals(scriptEngine);
						m = Convert.ToString(locals[0], true);
						t = Convert.ToString(locals[1], true);
						script = locals[2];
						result = Convert.ToString(locals[3], true);
						exceptionValue = locals[4];
					}
					catch (Exception exception)
					{
						exceptionValue = Try.JScriptExceptionValue(exception, scriptEngine);
						MessageBox.Show(ToStr(GetMember(exceptionValue, "message", scriptEngine)) + "\r\n" + ToStr(script));
					}

					result = GlobalObject.String.Invoke(t);
				}

				StoreLocals(scriptEngine, m, t, script, result, exceptionValue);
			}
			finally
			{
				scriptEngine.PopScriptObject();
			}

			return result;
		}

		/// <summary>
		/// Decodes g's backtick fields: `11 gives a path, `22 a section name and `re a mode. The
		/// file is read from disk under the global "path3" when the global "test" is 1, otherwise
		/// through the client's FileResolver. Returns the whole file when the mode equals 2,
		/// otherwise the named section, or "" when the section marker is absent.
		/// </summary>
		public static object ResolvePath(object g)
		{
			object content = "";
			object path = ExtractDelimited(g, "11");
			object section = ExtractDelimited(g, "22");
			object mode = ExtractDelimited(g, "re");
			// With no explicit section, the path is split on dots and its last part names the
			// section; "a.x" maps to 5sys/a with section x.
			if (LooseEquals(section, ""))
			{
				object parts = Call(path, "split", ".");
				object count = GetMember(parts, "length");
				// A leading dot roots the path at the global "thisid" instead of 5sys. For ".a.x",
				// the result is thisid\5\a. With four or more parts, parts 1 and 2 are folders,
				// part 3 is the section, and any further parts are ignored.
				if (LooseEquals(ElementAt(parts, 0), ""))
				{
					if (LooseEquals(count, 2))
					{
						path = ToStr(GetMember(form3.globalScope, "thisid")) + "\\5\\1t";
						section = ElementAt(parts, 1);
					}
					else if (LooseEquals(count, 3))
					{
						path = ToStr(GetMember(form3.globalScope, "thisid")) + "\\5\\" + ToStr(ElementAt(parts, 1));
						section = ElementAt(parts, 2);
					}
					else
					{
						path = string.Concat(ToStr(GetMember(form3.globalScope, "thisid")), "\\", ToStr(ElementAt(parts, 1)), "\\", ToStr(ElementAt(parts, 2)));
						section = ElementAt(parts, 3);
					}
				}
				else if (LooseEquals(count, 1))
				{
					// A bare name such as "x" is a section of 5sys/1t.
					path = "5sys/1t";
					section = ElementAt(parts, 0);
				}
				else if (LooseEquals(count, 2))
				{
					path = "5sys/" + ToStr(ElementAt(parts, 0));
					section = ElementAt(parts, 1);
				}
				else if (LooseEquals(count, 3))
				{
					// Three parts "a.b.x" read a/b/w with section x; four or more use the first
					// three as folders.
					path = ToStr(ElementAt(parts, 0)) + "/" + ToStr(ElementAt(parts, 1)) + "/w";
					section = ElementAt(parts, 2);
				}
				else
				{
					path = string.Concat(ToStr(ElementAt(parts, 0)), "/", ToStr(ElementAt(parts, 1)), "/", ToStr(ElementAt(parts, 2)));
					section = ElementAt(parts, 3);
				}
			}
			else if (LooseEquals(path, ""))
			{
				// With an explicit section, an empty path means thisid\5\1t, "@" means 5sys\1t,
				// "@name" means 5sys\name, and any other path is taken relative to thisid.
				path = ToStr(GetMember(form3.globalScope, "thisid")) + "\\5\\1t";
			}
			else if (LooseEquals(path, "@"))
			{
				path = "5sys\\1t";
			}
			else if (LooseEquals(Call(path, "charAt", 0), "@"))
			{
				path = "5sys\\" + ToStr(Call(path, "substring", 1));
			}
			else
			{
				path = ToStr(GetMember(form3.globalScope, "thisid")) + "\\" + ToStr(path);
			}

			// Appends ".3js" when the path has no dot, or when a backslash follows its last dot,
			// so the dot belongs to a folder name. "a.b\c" becomes "a.b\c.3js", while "x\y.txt" is
			// kept.
			object dotIndex = Call(path, "lastIndexOf", ".");
			if (LooseEquals(dotIndex, -1) || !LooseEquals(Call(path, "indexOf", "\\", dotIndex), -1))
			{
				path = ToStr(path) + ".3js";
			}

			// In test mode each resolved path is appended to the global cake_str, "|"-separated. A
			// new list starts when cake_str is null or undefined, and the file is read directly
			// from under path3.
			if (LooseEquals(GetMember(form3.globalScope, "test"), 1))
			{
				if (Equality.JScriptEquals(GetMember(form3.globalScope, "cake_str"), DBNull.Value))
				{
					SetMember(form3.globalScope, "cake_str", path);
				}
				else
				{
					SetMember(form3.globalScope, "cake_str", ToStr(GetMember(form3.globalScope, "cake_str")) + "|" + ToStr(path));
				}

				content = ReadText(Add(GetMember(form3.globalScope, "path3"), path));
			}
			else
			{
				content = AppHost.client.FileResolver.jdFile(ToStr(path));
			}

			// Loose equality, so a mode field holding the string "2" also matches.
			if (LooseEquals(mode, 2))
			{
				return content;
			}

			try
			{
				// The section runs from its marker line to the next "//[[--" or to the end of the
				// file.
				object start = Call(content, "indexOf", "//[[--" + ToStr(section) + "--]]");
				if (LooseEquals(start, -1))
				{
					return "";
				}

				// The marker's fixed text is 10 characters ("//[[--" plus "--]]"), so for section
				// "init" start moves 14 past the match, to the first character after the marker.
				start = Add(start, Add(10, GetMember(section, "length")));
				// If the character after the marker is a carriage return, the section keeps the
				// full line break. Otherwise start moves to the next carriage return and then to a
				// line feed right after it, so trailing text on the marker line is dropped and the
				// section begins at "\n".
				object carriageReturn = Call(content, "indexOf", "\r", start);
				if (!LooseEquals(carriageReturn, start))
				{
					object lineFeed = Call(content, "indexOf", "\n", start);
					if (IsGreater(carriageReturn, 0))
					{
						start = carriageReturn;
					}

					if (IsGreater(lineFeed, 0) && IsLess(lineFeed, Add(start, 2)))
					{
						start = lineFeed;
					}
				}

				object end = Call(content, "indexOf", "//[[--", start);
				if (LooseEquals(end, -1))
				{
					content = Call(content, "substring", start);
				}
				else
				{
					content = Call(content, "substring", start, end);
				}
			}
			catch (Exception)
			{
				// On any failure the file text is shown and returned as last assigned.
				MessageBox.Show(ToStr(content));
			}

			return content;
		}

		/// <summary>
		/// Counts minutes as if every month had 31 days and every year 372 (535680 = 372 × 1440,
		/// 44640 = 31 × 1440). The value therefore rises with time but skips values at month ends;
		/// month 1, day 1, 00:00 of year 2003 gives 44640 + 1440 = 46080.
		/// </summary>
		public static double IntTime()
		{
			var dateTime = DateTime.Now;
			return (dateTime.Year - 2003d) * 535680d + dateTime.Month * 44640d + dateTime.Day * 1440d + (double)dateTime.Hour * 60 + dateTime.Minute;
		}

		/// <summary>
		/// Returns the file text decoded as UTF-8, or "" when the file is missing or cannot be
		/// read.
		/// </summary>
		public static object ReadText(object fn)
		{
			// A path that is not UNC (leading "\\"), has no drive colon and does not start with
			// "/" is relative and gets the global "path" prepended with JScript +, which inserts
			// no separator.
			if (!LooseEquals(Call(fn, "substr", 0, 2), "\\\\") && LooseEquals(Call(fn, "indexOf", ":"), -1) && !ToStr(fn).StartsWith("/"))
			{
				fn = Add(GetMember(form3.globalScope, "path"), fn);
			}

			if (LooseEquals(Call(fn, "substr", 0, 2), "\\\\"))
			{
				fn = Call(fn, "replace", "/", "\\");
			}

			// Every backslash becomes the platform separator, so the "\" paths built in
			// ResolvePath work on either kind of system.
			fn = ToStr(fn).Replace('\\', Path.DirectorySeparatorChar);

			if (!File.Exists(ToStr(fn)))
			{
				return "";
			}

			StreamReader reader = null;
			try
			{
				reader = new StreamReader(ToStr(fn), Encoding.UTF8);
				object text = reader.ReadToEnd();
				reader.Close();
				return text;
			}
			catch (Exception)
			{
				if (reader != null)
				{
					reader.Dispose();
				}

				return "";
			}
		}

		/// <summary>
		/// Writes text3 as UTF-8, replacing any existing file, after the same path normalisation as
		/// ReadText; it creates the folder when needed, and write errors are ignored.
		/// </summary>
		public static void WriteText(object fn, object text3)
		{
			if (!LooseEquals(Call(fn, "substr", 0, 2), "\\\\") && LooseEquals(Call(fn, "indexOf", ":"), -1) && !ToStr(fn).StartsWith("/"))
			{
				fn = Add(GetMember(form3.globalScope, "path"), fn);
			}

			if (LooseEquals(Call(fn, "substr", 0, 2), "\\\\"))
			{
				fn = Call(fn, "replace", "/", "\\");
			}

			fn = ToStr(fn).Replace('\\', Path.DirectorySeparatorChar);

			var fileInfo = new FileInfo(ToStr(fn));
			if (!fileInfo.Directory.Exists)
			{
				fileInfo.Directory.Create();
			}

			StreamWriter writer = null;
			try
			{
				writer = new StreamWriter(ToStr(fn), false, Encoding.UTF8);
				writer.Write(text3);
				writer.Close();
			}
			catch (Exception)
			{
			}

			if (writer != null)
			{
				writer.Dispose();
			}
		}

		/// <summary>
		/// Returns the value tagged n in a string such as "`11a.x`22b", meaning the text after
		/// "`"+n up to the next backtick or the end. Returns "" when a is null or undefined or
		/// lacks the tag. Only the first occurrence counts.
		/// </summary>
		public static object ExtractDelimited(object a, object n)
		{
			if (Equality.JScriptEquals(a, DBNull.Value))
			{
				return "";
			}

			object position = Call(a, "indexOf", "`" + ToStr(n));
			if (LooseEquals(position, -1))
			{
				return "";
			}

			// Skips 3 characters, the backtick plus a two-character tag, so a longer tag would
			// leave its extra characters in the value.
			a = Call(a, "substring", Add(position, 3));
			position = Call(a, "indexOf", "`");
			if (LooseEquals(position, -1))
			{
				return a;
			}

			return Call(a, "substring", 0, position);
		}

		/// <summary>
		/// Treats s as rows separated by "^" with "`"-prefixed fields, and returns the whole row
		/// containing a field equal to ss, or "". For "x`a`1^y`b`2" and ss "b" it returns "y`b`2".
		/// </summary>
		public static object FindLastSegment(object s, object ss)
		{
			// The appended "^" terminates the last row, so "`ss^" matches a field at a row's end;
			// a match is then always followed by some "^".
			s = ToStr(s) + "^";
			object position = Call(s, "indexOf", "`" + ToStr(ss) + "`");
			if (IsLess(position, 0))
			{
				position = Call(s, "indexOf", "`" + ToStr(ss) + "^");
			}

			if (IsLess(position, 0))
			{
				return "";
			}

			// When no "^" precedes the match, lastIndexOf gives -1 and the row starts at 0.
			object start = Call(s, "lastIndexOf", "^", position);
			object end = Call(s, "indexOf", "^", position);
			return Call(s, "substring", Add(start, 1), end);
		}

		/// <summary>
		/// Replaces the row containing field ss with v, appends v as a new row when ss is absent,
		/// and deletes the row when v is "". For "x`a`1^y`b`2", ss "b" and v "z", the result is
		/// "x`a`1^z".
		/// </summary>
		public static object gt3trsave(object s, object ss, object v)
		{
			object head;
			object tail = "";
			s = ToStr(s) + "^";
			object position = Call(s, "indexOf", "`" + ToStr(ss) + "`");
			if (IsLess(position, 0))
			{
				position = Call(s, "indexOf", "`" + ToStr(ss) + "^");
			}

			if (IsLess(position, 0))
			{
				head = s;
			}
			else
			{
				object start = Call(s, "lastIndexOf", "^", position);
				head = Call(s, "substring", 0, Add(start, 1));
				object end = Call(s, "indexOf", "^", position);
				if (!LooseEquals(end, -1))
				{
					// The tail starts at the row's closing "^" and stops before the sentinel added
					// above.
					tail = Call(s, "substring", end, Subtract(GetMember(s, "length"), 1));
				}
			}

			// Dropping head's trailing "^" removes the row separator along with the row.
			if (LooseEquals(v, ""))
			{
				head = Call(head, "substr", 0, Subtract(GetMember(head, "length"), 1));
			}

			return Add(Add(head, v), tail);
		}

		/// <summary>
		/// Edits one field inside the row containing ss: v's first two characters are the field tag
		/// and the rest is its value. An existing "`tag" field is removed, and if v is longer than
		/// 2, "`"+v is appended to the row. For "`id`nmBob^`k2`nmAl", ss "k2" and v "nmEd", the
		/// result is "`id`nmBob^`k2`nmEd".
		/// </summary>
		public static object gt3tablemake(object n, object ss, object v)
		{
			n = ToStr(n) + "^";
			object position = Call(n, "indexOf", "`" + ToStr(ss) + "`");
			if (LooseEquals(position, -1))
			{
				position = Call(n, "indexOf", "`" + ToStr(ss) + "^");
			}

			if (LooseEquals(position, -1))
			{
				return Call(n, "substr", 0, Subtract(GetMember(n, "length"), 1));
			}

			object rowStart = Call(n, "lastIndexOf", "^", position);
			object rowEnd = Call(n, "indexOf", "^", position);
			object row = Call(n, "substring", Add(rowStart, 1), rowEnd);
			object key = Call(v, "substr", 0, 2);
			position = Call(row, "indexOf", "`" + ToStr(key));
			// With no such field, a bare two-character tag has nothing to delete and returns the
			// input, while a longer v is appended to the row.
			if (LooseEquals(position, -1))
			{
				if (LooseEquals(GetMember(v, "length"), 2))
				{
					return Call(n, "substr", 0, Subtract(GetMember(n, "length"), 1));
				}

				string head = ToStr(Add(Call(n, "substr", 0, Add(rowStart, 1)), row));
				return head + "`" + ToStr(v) + ToStr(Call(n, "substring", rowEnd, Subtract(GetMember(n, "length"), 1)));
			}

			// The old field runs to the next backtick in the row, or to the row's end.
			object next = Call(row, "indexOf", "`", Add(position, 1));
			if (LooseEquals(next, -1))
			{
				row = Call(row, "substr", 0, position);
			}
			else
			{
				row = Add(Call(row, "substr", 0, position), Call(row, "substring", next));
			}

			if (IsGreater(GetMember(v, "length"), 2))
			{
				row = ToStr(row) + "`" + ToStr(v);
			}

			object prefix = Add(Call(n, "substr", 0, Add(rowStart, 1)), row);
			return Add(prefix, Call(n, "substring", rowEnd, Subtract(GetMember(n, "length"), 1)));
		}

		/// <summary>
		/// Returns n when m is "", null or undefined; loose equality makes 0 and false count as
		/// empty too.
		/// </summary>
		public static object OrDefault(object m, object n)
		{
			if (LooseEquals(m, "") || Equality.JScriptEquals(m, DBNull.Value))
			{
				return n;
			}

			return m;
		}

		/// <summary>
		/// Prefixes n to m, so ("x", "id=") gives "id=x"; returns "" in the same empty cases as
		/// OrDefault.
		/// </summary>
		public static object ConcatIfNotEmpty(object m, object n)
		{
			if (LooseEquals(m, "") || Equality.JScriptEquals(m, DBNull.Value))
			{
				return "";
			}

			return Add(n, m);
		}

		/// <summary>
		/// Creates the main form3 window with a fresh engine and runs its message loop on the
		/// calling thread. Any exception escaping the loop is shown as a message box with a numeric
		/// prefix.
		/// </summary>
		public static void winStart1()
		{
			try
			{
				var formMain = new form3();
				((INeedEngine)formMain).SetEngine(CreateEngine());
				Application.Run(formMain);
			}
			catch (Exception exception)
			{
				object error = Try.JScriptExceptionValue(exception, CreateEngine());
				MessageBox.Show("29391 " + ToStr(GetMember(error, "message")));
			}
		}

		/// <summary>
		/// Creates the engine on first use when none was set.
		/// </summary>
		VsaEngine INeedEngine.GetEngine()
		{
			if (engine == null)
			{
				engine = CreateEngine();
			}

			return engine;
		}

		void INeedEngine.SetEngine(VsaEngine value)
		{
			engine = value;
		}

		/// <summary>
		/// Each call makes a separate engine, and the helpers below create one per operation, so
		/// they share no script state with the engines of the eval methods.
		/// </summary>
		private static VsaEngine CreateEngine()
		{
			return VsaEngine.CreateEngineWithType(typeof(ScriptBridge).TypeHandle);
		}

		/// <summary>
		/// Valid only while a frame pushed by an eval method is the stack top; returns the frame's
		/// live local array, so writes to it reach the script.
		/// </summary>
		private static object[] CurrentLocals(VsaEngine scriptEngine)
		{
			return ((StackFrame)scriptEngine.ScriptObjectStackTop()).localVars;
		}

		/// <summary>
		/// Fills slots 0 to n-1 in order, so callers must pass values in JSLocalField order.
		/// </summary>
		private static void StoreLocals(VsaEngine scriptEngine, params object[] values)
		{
			Array.Copy(values, CurrentLocals(scriptEngine), values.Length);
		}

		private static string ToStr(object value)
		{
			return Convert.ToString(value, true);
		}

		/// <summary>
		/// JScript == with coercion: "2" equals 2, and null equals undefined.
		/// </summary>
		private static bool LooseEquals(object left, object right)
		{
			return new Equality((int)JSToken.Equal).EvaluateEquality(left, right);
		}

		private static bool IsGreater(object left, object right)
		{
			return new Relational((int)JSToken.GreaterThan).EvaluateRelational(left, right) > 0;
		}

		private static bool IsLess(object left, object right)
		{
			return new Relational((int)JSToken.LessThan).EvaluateRelational(left, right) < 0;
		}

		/// <summary>
		/// JScript +: concatenates when either side is a string, otherwise adds numbers, which the
		/// index arithmetic here relies on.
		/// </summary>
		private static object Add(object left, object right)
		{
			return new Plus().EvaluatePlus(left, right);
		}

		private static object Subtract(object left, object right)
		{
			return new NumericBinary((int)JSToken.Minus).EvaluateNumericBinary(left, right);
		}

		/// <summary>
		/// Converts primitives to JScript objects so members such as "length" work on strings; the
		/// eval methods pass their own engine when reading an error's message.
		/// </summary>
		private static object GetMember(object target, string name, VsaEngine scriptEngine = null)
		{
			scriptEngine = scriptEngine ?? CreateEngine();
			var binding = new LateBinding(name);
			binding.obj = Convert.ToObject(target, scriptEngine);
			return binding.GetNonMissingValue();
		}

		private static void SetMember(object target, string name, object value)
		{
			var binding = new LateBinding(name);
			binding.obj = Convert.ToObject(target, CreateEngine());
			binding.SetValue(value);
		}

		private static object Call(object target, string name, params object[] args)
		{
			var scriptEngine = CreateEngine();
			var binding = new LateBinding(name);
			binding.obj = Convert.ToObject(target, scriptEngine);
			return binding.Call(args, false, false, scriptEngine);
		}

		/// <summary>
		/// Reads target[index] through JScript late binding in bracket form, so arrays returned by
		/// split are indexed as in JScript.
		/// </summary>
		private static object ElementAt(object target, int index)
		{
			var scriptEngine = CreateEngine();
			object thisObject = ((IActivationObject)scriptEngine.ScriptObjectStackTop()).GetDefaultThisObject();
			return LateBinding.CallValue(thisObject, target, new object[] { index }, false, true, scriptEngine);
		}
	}
}
