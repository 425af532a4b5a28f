// Stands in for Microsoft's JScript .NET runtime (Microsoft.JScript.dll): engines, stack frames,
// Eval and Try. Script text is handed to Jint; each engine starts its Jint engine on first use.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Jint;
using Jint.Native;
using Jint.Native.Object;
using Jint.Runtime;
using Jint.Runtime.Interop;
using Microsoft.JScript.Vsa;

namespace Microsoft.JScript.Vsa
{
	public class VsaEngine
	{
		private readonly Type type;
		private readonly Stack<ScriptObject> frames = new Stack<ScriptObject>();
		private readonly GlobalScope globalScope = new GlobalScope();
		private Jint.Engine jint;
		internal int depth;

		private VsaEngine(Type type)
		{
			this.type = type;
		}

		internal Jint.Engine Jint
		{
			get { return jint ?? (jint = Js.NewEngine(type)); }
		}

		public static VsaEngine CreateEngine()
		{
			return new VsaEngine(null);
		}

		public static VsaEngine CreateEngineWithType(RuntimeTypeHandle callingTypeHandle)
		{
			return new VsaEngine(Type.GetTypeFromHandle(callingTypeHandle));
		}

		public ObjectConstructor GetOriginalObjectConstructor()
		{
			return new ObjectConstructor();
		}

		public ScriptObject ScriptObjectStackTop()
		{
			return frames.Count > 0 ? frames.Peek() : globalScope;
		}

		public void PushScriptObject(ScriptObject obj)
		{
			frames.Push(obj);
		}

		public ScriptObject PopScriptObject()
		{
			return frames.Pop();
		}
	}
}

namespace Microsoft.JScript
{
	public interface INeedEngine
	{
		VsaEngine GetEngine();
		void SetEngine(VsaEngine engine);
	}

	public interface IActivationObject
	{
		object GetDefaultThisObject();
	}

	public enum JSFunctionAttributeEnum
	{
		None = 0,
		HasStackFrame = 8
	}

	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
	public class JSFunctionAttribute : Attribute
	{
		public JSFunctionAttribute(JSFunctionAttributeEnum value)
		{
		}
	}

	public abstract class ScriptObject
	{
	}

	public class GlobalScope : ScriptObject, IActivationObject
	{
		public object GetDefaultThisObject()
		{
			return this;
		}
	}

	public class JSLocalField
	{
		internal readonly string name;
		internal readonly int slot;

		public JSLocalField(string name, RuntimeTypeHandle handle, int slotNumber)
		{
			this.name = name;
			slot = slotNumber;
		}

		public string Name
		{
			get { return name; }
		}
	}

	public class StackFrame : ScriptObject, IActivationObject
	{
		public object[] localVars;
		internal readonly JSLocalField[] fields;
		private readonly object thisObject;

		private StackFrame(object thisob, JSLocalField[] locals)
		{
			thisObject = thisob;
			fields = locals;
			localVars = new object[locals.Length == 0 ? 0 : locals.Max(f => f.slot) + 1];
		}

		public static void PushStackFrameForMethod(object thisob, JSLocalField[] locals, VsaEngine engine)
		{
			engine.PushScriptObject(new StackFrame(thisob, locals));
		}

		public static void PushStackFrameForStaticMethod(RuntimeTypeHandle thisclass, JSLocalField[] locals, VsaEngine engine)
		{
			engine.PushScriptObject(new StackFrame(Type.GetTypeFromHandle(thisclass), locals));
		}

		public object GetDefaultThisObject()
		{
			return thisObject;
		}
	}

	public class ObjectConstructor
	{
		// A plain script object; every engine's scripts and LateBinding read and write it.
		public object ConstructObject()
		{
			return new JsObject(Js.Home);
		}
	}

	public sealed class Eval
	{
		public static object JScriptEvaluate(object source, VsaEngine engine)
		{
			return JScriptEvaluate(source, null, engine);
		}

		// Runs the code in the engine's top frame: its locals are script variables for the run
		// and are written back afterwards. They stay script variables, so that a function the
		// code made still sees them, except after an evaluation nested in another on the same
		// engine: there the names' earlier values are restored, so that it leaves the outer
		// one's variables alone.
		public static object JScriptEvaluate(object source, object unsafeOption, VsaEngine engine)
		{
			if (!(source is string code))
			{
				return source;
			}

			Jint.Engine jint = engine.Jint;
			ObjectInstance global = jint.Global;
			var frame = engine.ScriptObjectStackTop() as StackFrame;
			var fields = frame == null ? new JSLocalField[0] : frame.fields.Where(f => Js.Identifier.IsMatch(f.name)).ToArray();
			var given = new JsValue[fields.Length];
			var saved = new JsValue[fields.Length];
			for (int i = 0; i < fields.Length; i++)
			{
				saved[i] = global.HasOwnProperty(fields[i].name) ? global.Get(fields[i].name) : null;
				given[i] = Js.ToJs(frame.localVars[fields[i].slot], jint);
				global.Set(fields[i].name, given[i]);
			}

			engine.depth++;
			try
			{
				JsValue result = jint.Evaluate(code);
				for (int i = 0; i < fields.Length; i++)
				{
					JsValue now = global.Get(fields[i].name);
					if (!ReferenceEquals(now, given[i]))
					{
						frame.localVars[fields[i].slot] = Js.ToClr(now);
					}
				}

				return Js.ToClr(result);
			}
			finally
			{
				engine.depth--;
				for (int i = 0; engine.depth > 0 && i < fields.Length; i++)
				{
					if (saved[i] == null)
					{
						global.Delete(fields[i].name);
					}
					else
					{
						global.Set(fields[i].name, saved[i]);
					}
				}
			}
		}
	}

	public sealed class Try
	{
		// The value a script's catch would see: what the script threw when it is an object, else an
		// ErrorObject whose message is the exception's message.
		public static object JScriptExceptionValue(object e, VsaEngine engine)
		{
			var exception = e as Exception;
			if (exception == null)
			{
				return e;
			}

			while (exception is TargetInvocationException && exception.InnerException != null)
			{
				exception = exception.InnerException;
			}

			if (exception is JavaScriptException js && js.Error is ObjectInstance)
			{
				return js.Error;
			}

			return new ErrorObject { message = exception.Message, description = exception.Message, name = exception.GetType().Name, number = (double)exception.HResult };
		}
	}

	// Values between Jint and the CLR: undefined = null, null = DBNull.Value, numbers = double,
	// CLR objects unwrapped, script objects and functions kept as Jint values.
	internal static class Js
	{
		private static readonly object Gate = new object();
		private static readonly ConcurrentDictionary<Assembly, ILookup<string, Type>> Exported = new ConcurrentDictionary<Assembly, ILookup<string, Type>>();
		internal static readonly Regex Identifier = new Regex(@"^[A-Za-z_$][A-Za-z0-9_$]*$");
		private static Jint.Engine home;

		// The engine that owns the script objects made from C# (ConstructObject).
		internal static Jint.Engine Home
		{
			get
			{
				lock (Gate)
				{
					return home ?? (home = NewEngine(null));
				}
			}
		}

		private static bool shippedLoaded;

		private static void LoadShipped()
		{
			lock (Gate)
			{
				if (shippedLoaded) return;
				shippedLoaded = true;
				foreach (string file in System.IO.Directory.GetFiles(System.IO.Path.GetDirectoryName(typeof(Js).Assembly.Location), "*.dll"))
				{
					try
					{
						Assembly.LoadFrom(file);
					}
					catch (Exception)
					{
					}
				}
			}
		}

		// The public top-level types of an assembly by namespace ("" for none), worked out once; none
		// where its types do not all load.
		private static ILookup<string, Type> Types(Assembly assembly)
		{
			return Exported.GetOrAdd(assembly, a =>
			{
				try
				{
					return (a.IsDynamic ? new Type[0] : a.GetTypes().Where(t => t.IsPublic)).ToLookup(t => t.Namespace ?? "");
				}
				catch (Exception)
				{
					return new Type[0].ToLookup(t => "");
				}
			});
		}

		// A Jint engine that sees the root namespaces of the loaded assemblies (and of those shipped
		// beside the program, which scripts make by name, as apps do the edit tab's control) and, by
		// bare name, the public types of the namespace of the given type and those of the global
		// namespace, the GAC's only where the type has no namespace.
		internal static Jint.Engine NewEngine(Type type)
		{
			LoadShipped();
			// Assemblies whose types do not all load (tools of a test host) are left out.
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(a => Types(a).Count > 0).ToArray();
			var engine = new Jint.Engine(o =>
			{
				o.AllowClr(assemblies).CatchClrExceptions();
				o.Interop.CreateClrObject = js => new ObjectView(js);
				o.Interop.ObjectConverters.Add(new ViewConverter());
			});
			ObjectInstance global = engine.Global;
			string ns = type == null || type.Namespace == null ? "" : type.Namespace;
			var roots = new HashSet<string>();
			foreach (Assembly assembly in assemblies)
			{
				foreach (IGrouping<string, Type> space in Types(assembly))
				{
					if (space.Key != "")
					{
						int dot = space.Key.IndexOf('.');
						roots.Add(dot < 0 ? space.Key : space.Key.Substring(0, dot));
					}
				}
			}

			foreach (string root in roots)
			{
				if (Identifier.IsMatch(root) && !global.HasProperty(root))
				{
					engine.SetValue(root, new NamespaceReference(engine, root));
				}
			}

			foreach (Assembly assembly in assemblies)
			{
				if (ns == "" && assembly.GlobalAssemblyCache)
				{
					continue;
				}

				foreach (Type t in assembly.GlobalAssemblyCache ? Types(assembly)[ns] : Types(assembly)[ns].Concat(Types(assembly)[""]))
				{
					if (Identifier.IsMatch(t.Name) && !global.HasProperty(t.Name))
					{
						engine.SetValue(t.Name, TypeReference.CreateTypeReference(engine, t));
					}
				}
			}

			return engine;
		}

		// A script object or function that a script hands to a CLR parameter of type object arrives as
		// an ObjectView or a Func whose target is the function: both stand for the script value itself.
		internal static object Unwrap(object value)
		{
			if (value is ObjectView view) return view.js;
			if (value is Func<JsValue, JsValue[], JsValue> f && f.Target is ObjectInstance function) return function;
			return value;
		}

		internal sealed class ObjectView : Dictionary<string, object>
		{
			internal readonly ObjectInstance js;

			internal ObjectView(ObjectInstance js)
			{
				this.js = js;
			}

			public override string ToString()
			{
				return TypeConverter.ToString(js);
			}
		}

		private sealed class ViewConverter : IObjectConverter
		{
			public bool TryConvert(Jint.Engine engine, object value, out JsValue result)
			{
				result = Unwrap(value) as JsValue;
				return result != null;
			}
		}

		internal static object ToClr(JsValue value)
		{
			if (value == null || value.IsUndefined()) return null;
			if (value.IsNull()) return DBNull.Value;
			if (value.IsBoolean()) return value.AsBoolean();
			if (value.IsNumber()) return value.AsNumber();
			if (value.IsString()) return value.AsString();
			if (value is IObjectWrapper wrapper) return wrapper.Target;
			if (value is TypeReference type) return type.ReferenceType;
			return value;
		}

		internal static JsValue ToJs(object value, Jint.Engine engine)
		{
			if (value == null || value is Missing) return JsValue.Undefined;
			if (value is DBNull) return JsValue.Null;
			if (Unwrap(value) is JsValue js) return js;
			if (value is ArrayObject array) return new JsArray(engine, array.items.Select(v => ToJs(v, engine)).ToArray());
			return JsValue.FromObject(engine, value);
		}
	}
}
