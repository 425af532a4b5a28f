// Stands in for Microsoft's JScript .NET runtime (Microsoft.JScript.dll): late-bound member access.
// Script objects (Jint values) are read and written as properties; strings and arrays get the
// JavaScript members the project calls; other objects bind their public CLR members.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Jint;
using Jint.Native;
using Jint.Native.Object;
using Microsoft.JScript.Vsa;

namespace Microsoft.JScript
{
	public class LateBinding
	{
		public object obj;
		private readonly string name;

		public LateBinding(string name)
			: this(name, null)
		{
		}

		public LateBinding(string name, object obj)
		{
			this.name = name;
			this.obj = obj;
		}

		public object GetNonMissingValue()
		{
			return GetMember(obj, name);
		}

		// For a method, a ScriptFunction that calls it on obj (and becomes a delegate where one is wanted).
		public object GetValue2()
		{
			return GetMember(obj, name);
		}

		public void SetValue(object value)
		{
			SetMember(obj, name, value);
		}

		public object Call(object[] arguments, bool construct, bool brackets, VsaEngine engine)
		{
			return brackets ? Index(GetMember(obj, name), arguments[0]) : CallMember(obj, name, arguments);
		}

		public static object CallValue(object thisob, object val, object[] arguments, bool construct, bool brackets, VsaEngine engine)
		{
			return brackets ? Index(val, arguments[0]) : CallFunction(val, thisob, arguments);
		}

		private static object Target(object target, string name)
		{
			target = Js.Unwrap(target);
			if (target is JsValue js && !(target is ObjectInstance))
			{
				target = Js.ToClr(js);
			}

			if (target == null || target is DBNull)
			{
				throw new NullReferenceException("'" + name + "' is null or not an object");
			}

			return target;
		}

		private static bool IsIndex(string name, out int index)
		{
			return int.TryParse(name, out index) && index >= 0 && index.ToString() == name;
		}

		internal static object GetMember(object target, string name)
		{
			target = Target(target, name);
			if (target is ObjectInstance js)
			{
				return Js.ToClr(js.Get(name));
			}

			if (target is IDictionary<string, object> bag)
			{
				return bag.TryGetValue(name, out object value) ? value : null;
			}

			if (target is string || target is Array || target is ArrayObject)
			{
				if (name == "length")
				{
					return target is string s ? s.Length : (double)Convert.ToList(target).Count;
				}

				if (IsIndex(name, out int index))
				{
					return Index(target, index);
				}
			}

			Type type = target.GetType();
			PropertyInfo property = type.GetProperties().FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);
			if (property != null)
			{
				return property.GetValue(target, null);
			}

			FieldInfo field = type.GetField(name);
			if (field != null)
			{
				return field.GetValue(target);
			}

			if (type.GetMethods().Any(m => m.Name == name) || (target is string && StringMethod((string)target, name, null, out _)))
			{
				return new MethodFunction(target, name);
			}

			return null;
		}

		internal static void SetMember(object target, string name, object value)
		{
			target = Target(target, name);
			if (target is ObjectInstance js)
			{
				js.Set(name, Js.ToJs(value, js.Engine));
				return;
			}

			if (target is IDictionary<string, object> bag)
			{
				bag[name] = value;
				return;
			}

			if (target is ArrayObject array && IsIndex(name, out int index))
			{
				array[(double)index] = value;
				return;
			}

			Type type = target.GetType();
			PropertyInfo property = type.GetProperties().FirstOrDefault(p => p.Name == name && p.CanWrite && p.GetIndexParameters().Length == 0);
			if (property != null)
			{
				property.SetValue(target, CoerceTo(value, property.PropertyType), null);
				return;
			}

			FieldInfo field = type.GetField(name);
			if (field == null)
			{
				throw new MissingMemberException(type.FullName, name);
			}

			field.SetValue(target, CoerceTo(value, field.FieldType));
		}

		private static object Index(object target, object key)
		{
			target = Target(target, "[]");
			if (target is ObjectInstance js)
			{
				return Js.ToClr(js.Get(Convert.ToString(key, true)));
			}

			double d = Convert.ToNumber(key);
			if (target is string s)
			{
				return d >= 0 && d < s.Length && d == Math.Floor(d) ? s[(int)d].ToString() : null;
			}

			if (target is ArrayObject array)
			{
				return array[key];
			}

			if (target is IList list)
			{
				return d >= 0 && d < list.Count && d == Math.Floor(d) ? list[(int)d] : null;
			}

			if (target is IDictionary dictionary)
			{
				return dictionary[key];
			}

			return GetMember(target, Convert.ToString(key, true));
		}

		internal static object CallMember(object target, string name, object[] args)
		{
			target = Target(target, name);
			if (target is ObjectInstance js)
			{
				return CallFunction(js.Get(name), js, args);
			}

			if (target is IDictionary<string, object> bag)
			{
				return CallFunction(GetMember(bag, name), bag, args);
			}

			if (target is string s && StringMethod(s, name, args, out object result))
			{
				return result;
			}

			if (name == "join" && (target is Array || target is ArrayObject))
			{
				return ArrayPrototype.join(target, args.Length > 0 ? args[0] : Missing.Value);
			}

			MethodInfo method = null;
			int best = 0;
			foreach (MethodInfo m in target.GetType().GetMethods())
			{
				ParameterInfo[] parameters = m.GetParameters();
				if (m.Name != name || m.IsStatic || parameters.Length != args.Length)
				{
					continue;
				}

				int score = 1;
				for (int i = 0; i < args.Length && score > 0; i++)
				{
					int one = Score(args[i], parameters[i].ParameterType);
					score = one == 0 ? 0 : score + one;
				}

				if (score > best)
				{
					best = score;
					method = m;
				}
			}

			if (method == null)
			{
				object value = GetMember(target, name);
				if (value == null || value is MethodFunction)
				{
					throw new MissingMethodException(target.GetType().FullName, name);
				}

				return CallFunction(value, target, args);
			}

			ParameterInfo[] ps = method.GetParameters();
			var coerced = new object[args.Length];
			for (int i = 0; i < args.Length; i++)
			{
				coerced[i] = CoerceTo(args[i], ps[i].ParameterType);
			}

			try
			{
				return method.Invoke(target, coerced);
			}
			catch (TargetInvocationException e) when (e.InnerException != null)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		// The JavaScript string methods; with args null, only says whether name is one.
		private static bool StringMethod(string s, string name, object[] args, out object result)
		{
			result = null;
			switch (name)
			{
				case "indexOf": case "lastIndexOf": case "substring": case "substr": case "charAt":
				case "split": case "replace": case "toLowerCase": case "toUpperCase":
					break;
				default:
					return false;
			}

			if (args == null)
			{
				return true;
			}

			object a0 = args.Length > 0 ? args[0] : Missing.Value;
			object a1 = args.Length > 1 ? args[1] : Missing.Value;
			double n0 = a0 == null || a0 is Missing ? double.NaN : Convert.ToNumber(a0);
			double n1 = a1 == null || a1 is Missing ? double.NaN : Convert.ToNumber(a1);
			switch (name)
			{
				case "indexOf": result = (double)StringPrototype.indexOf(s, a0, n1); break;
				case "lastIndexOf": result = (double)StringPrototype.lastIndexOf(s, a0, n1); break;
				case "substring": result = StringPrototype.substring(s, n0, a1); break;
				case "substr": result = StringPrototype.substr(s, n0, a1); break;
				case "charAt": result = StringPrototype.charAt(s, n0); break;
				case "split": result = StringPrototype.split(s, null, a0, a1); break;
				case "replace": result = StringPrototype.replace(s, a0, a1); break;
				case "toLowerCase": result = s.ToLowerInvariant(); break;
				default: result = s.ToUpperInvariant(); break;
			}

			return true;
		}

		private static int Score(object value, Type type)
		{
			if (value == null || value is DBNull || value is Missing || type == typeof(object)) return 1;
			if (value.GetType() == type) return 4;
			if (type.IsInstanceOfType(value)) return 3;
			if (typeof(Delegate).IsAssignableFrom(type)) return value is ScriptFunction || value is Delegate || value is ObjectInstance ? 2 : 0;
			bool primitive = value is string || value is bool || Convert.IsNumber(value);
			TypeCode code = Type.GetTypeCode(Nullable.GetUnderlyingType(type) ?? type);
			if (type.IsEnum || (code >= TypeCode.SByte && code <= TypeCode.Decimal))
			{
				return Convert.IsNumber(value) || value is Enum ? 2 : primitive ? 1 : 0;
			}

			return (type == typeof(string) || type == typeof(bool)) && primitive ? 1 : 0;
		}

		internal static object CallFunction(object function, object thisob, object[] args)
		{
			function = Js.Unwrap(function);
			if (function is ObjectInstance js)
			{
				Jint.Engine engine = js.Engine;
				return Js.ToClr(engine.Call(js, Js.ToJs(thisob, engine), args.Select(a => Js.ToJs(a, engine)).ToArray()));
			}

			if (function is ScriptFunction f)
			{
				return f.Invoke(thisob, args);
			}

			if (function is Delegate d)
			{
				ParameterInfo[] ps = d.Method.GetParameters();
				return d.DynamicInvoke(args.Select((a, i) => i < ps.Length ? CoerceTo(a, ps[i].ParameterType) : a).ToArray());
			}

			throw new InvalidOperationException("Function expected");
		}

		// A value as the given CLR type: JavaScript conversions for strings, numbers and booleans,
		// functions as delegates.
		internal static object CoerceTo(object value, Type type)
		{
			if (type == typeof(object) || (value != null && type.IsInstanceOfType(value)))
			{
				return value;
			}

			if (typeof(Delegate).IsAssignableFrom(type) && (value is ScriptFunction || value is ObjectInstance))
			{
				return MakeDelegate(value as ScriptFunction ?? new JsFunction((ObjectInstance)value), type);
			}

			if (type == typeof(string))
			{
				return value == null || value is DBNull || value is Missing ? null : Convert.ToString(value, true);
			}

			if (value == null || value is DBNull || value is Missing)
			{
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}

			Type underlying = Nullable.GetUnderlyingType(type) ?? type;
			if (underlying.IsEnum)
			{
				return value is string s ? Enum.Parse(underlying, s, true) : Enum.ToObject(underlying, (long)Convert.ToInteger(value));
			}

			TypeCode code = Type.GetTypeCode(underlying);
			if (code >= TypeCode.Boolean && code <= TypeCode.Decimal && code != TypeCode.Char)
			{
				return Convert.Coerce2(value, code, true);
			}

			if (value is JsValue js)
			{
				object clr = js.ToObject();
				return type.IsInstanceOfType(clr) ? clr : value;
			}

			return value;
		}

		private static Delegate MakeDelegate(ScriptFunction function, Type type)
		{
			MethodInfo invoke = type.GetMethod("Invoke");
			if (function is MethodFunction m)
			{
				foreach (MethodInfo method in m.target.GetType().GetMethods().Where(x => x.Name == m.name))
				{
					Delegate d = Delegate.CreateDelegate(type, m.target, method, false);
					if (d != null)
					{
						return d;
					}
				}
			}

			ParameterExpression[] ps = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
			Expression call = Expression.Call(Expression.Constant(function, typeof(ScriptFunction)), typeof(ScriptFunction).GetMethod("Invoke"),
				Expression.Constant(null), Expression.NewArrayInit(typeof(object), ps.Select(p => Expression.Convert(p, typeof(object)))));
			if (invoke.ReturnType != typeof(void))
			{
				MethodInfo coerce = typeof(LateBinding).GetMethod("CoerceTo", BindingFlags.NonPublic | BindingFlags.Static);
				call = Expression.Convert(Expression.Call(coerce, call, Expression.Constant(invoke.ReturnType, typeof(Type))), invoke.ReturnType);
			}

			return Expression.Lambda(type, call, ps).Compile();
		}
	}

	// A function value that C# can hold: what LateBinding.GetValue2() gives for a method. Call it with
	// Invoke(thisob, args) or LateBinding.CallValue(null, f, args, false, false, engine); where a
	// delegate type is wanted (add_Click, a delegate-typed field or property) it becomes a delegate.
	public abstract class ScriptFunction
	{
		public abstract object Invoke(object thisob, params object[] args);
	}

	internal sealed class MethodFunction : ScriptFunction
	{
		internal readonly object target;
		internal readonly string name;

		internal MethodFunction(object target, string name)
		{
			this.target = target;
			this.name = name;
		}

		public override object Invoke(object thisob, params object[] args)
		{
			return LateBinding.CallMember(target, name, args);
		}
	}

	internal sealed class JsFunction : ScriptFunction
	{
		private readonly ObjectInstance function;

		internal JsFunction(ObjectInstance function)
		{
			this.function = function;
		}

		public override object Invoke(object thisob, params object[] args)
		{
			return LateBinding.CallFunction(function, thisob, args);
		}
	}
}
