// Stands in for Microsoft's JScript .NET runtime (Microsoft.JScript.dll): values, conversions,
// operators and the string and array helpers that the project's files call; script text is
// evaluated by Jint (see Engine.cs). undefined is CLR null, null is DBNull.Value, numbers are doubles.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Jint;
using Jint.Native;
using Jint.Native.Object;
using Jint.Runtime;
using Microsoft.JScript.Vsa;

namespace Microsoft.JScript
{
	public sealed class Empty
	{
		public static readonly Empty Value = null;
		private Empty() { }
	}

	public sealed class Missing
	{
		public static readonly Missing Value = new Missing();
		private Missing() { }
	}

	public enum JSToken
	{
		Minus = 47,
		Equal = 53,
		GreaterThan = 57,
		LessThan = 58
	}

	public sealed class Convert
	{
		internal static bool IsNumber(object v)
		{
			switch (System.Convert.GetTypeCode(v))
			{
				case TypeCode.SByte: case TypeCode.Byte: case TypeCode.Int16: case TypeCode.UInt16:
				case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64:
				case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal:
					return !(v is Enum);
			}
			return false;
		}

		// Primitive value of an object: JS objects by their own rules, CLR objects by ToString.
		internal static object ToPrimitive(object v)
		{
			if (v is JsValue j)
			{
				return Js.ToClr(j.IsObject() ? TypeConverter.ToPrimitive(j, Types.Empty) : j);
			}
			if (v == null || v is DBNull || v is string || v is bool || IsNumber(v))
			{
				return v;
			}
			return ToString(v, true);
		}

		public static string ToString(object value, bool explicitOK)
		{
			value = Js.Unwrap(value);
			if (value == null) return "undefined";
			if (value is DBNull) return "null";
			if (value is string s) return s;
			if (value is bool b) return b ? "true" : "false";
			if (value is Enum) return value.ToString();
			if (IsNumber(value)) return ToString(System.Convert.ToDouble(value, CultureInfo.InvariantCulture));
			if (value is JsValue j) return TypeConverter.ToString(j);
			if (value is ArrayObject || value is Array) return ArrayPrototype.join(value, ",");
			return value.ToString();
		}

		public static string ToString(double d)
		{
			return TypeConverter.ToString(new JsNumber(d));
		}

		public static double ToNumber(object value)
		{
			if (value == null) return double.NaN;
			if (value is DBNull) return 0;
			if (value is bool b) return b ? 1 : 0;
			if (value is string s) return TypeConverter.ToNumber(new JsString(s));
			if (value is Enum || IsNumber(value)) return System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
			if (value is JsValue j) return TypeConverter.ToNumber(j);
			return ToNumber(ToString(value, true));
		}

		public static bool ToBoolean(object value, bool explicitConversion)
		{
			if (value == null || value is DBNull) return false;
			if (value is bool b) return b;
			if (value is string s) return s.Length > 0;
			if (IsNumber(value))
			{
				double d = ToNumber(value);
				return d != 0 && !double.IsNaN(d);
			}
			if (value is JsValue j) return TypeConverter.ToBoolean(j);
			return true;
		}

		public static object ToObject(object value, VsaEngine engine)
		{
			return value;
		}

		internal static double ToInteger(object value)
		{
			double d = ToNumber(value);
			return double.IsNaN(d) ? 0 : Math.Truncate(d);
		}

		internal static IList<object> ToList(object value)
		{
			if (value is ArrayObject a) return a.items;
			if (value is Array arr)
			{
				var list = new List<object>();
				foreach (object o in arr) list.Add(o);
				return list;
			}
			if (value is ObjectInstance o2)
			{
				var list = new List<object>();
				double n = ToNumber(Js.ToClr(o2.Get("length")));
				for (int i = 0; i < n; i++) list.Add(Js.ToClr(o2.Get(i.ToString(CultureInfo.InvariantCulture))));
				return list;
			}
			return null;
		}

		public static Array ToNativeArray(object value, RuntimeTypeHandle handle)
		{
			Type type = Type.GetTypeFromHandle(handle);
			if (value is Array arr && type.IsAssignableFrom(arr.GetType().GetElementType()))
			{
				return arr;
			}
			IList<object> items = ToList(value);
			Array result = Array.CreateInstance(type, items.Count);
			for (int i = 0; i < items.Count; i++) result.SetValue(LateBinding.CoerceTo(items[i], type), i);
			return result;
		}

		public static object Coerce2(object value, TypeCode target, bool truncationPermitted)
		{
			switch (target)
			{
				case TypeCode.String: return ToString(value, true);
				case TypeCode.Boolean: return ToBoolean(value, true);
				case TypeCode.Object: case TypeCode.Empty: return value;
				case TypeCode.Double: return ToNumber(value);
				case TypeCode.DBNull: return DBNull.Value;
			}
			double d = ToInteger(value);
			if (double.IsInfinity(d)) d = 0;
			return System.Convert.ChangeType(d, target, CultureInfo.InvariantCulture);
		}
	}

	public class Equality
	{
		private readonly int token;

		public Equality(int operatorTok)
		{
			token = operatorTok;
		}

		public bool EvaluateEquality(object v1, object v2)
		{
			return token == (int)JSToken.Equal ? JScriptEquals(v1, v2) : !JScriptEquals(v1, v2);
		}

		// ECMAScript loose equality (==).
		public static bool JScriptEquals(object v1, object v2)
		{
			v1 = Js.Unwrap(v1);
			v2 = Js.Unwrap(v2);
			bool empty1 = v1 == null || v1 is DBNull || (v1 is JsValue j1 && (j1.IsNull() || j1.IsUndefined()));
			bool empty2 = v2 == null || v2 is DBNull || (v2 is JsValue j2 && (j2.IsNull() || j2.IsUndefined()));
			if (empty1 || empty2) return empty1 && empty2;
			if (v1 is JsValue && !((JsValue)v1).IsObject()) v1 = Js.ToClr((JsValue)v1);
			if (v2 is JsValue && !((JsValue)v2).IsObject()) v2 = Js.ToClr((JsValue)v2);
			if (v1 is char) v1 = v1.ToString();
			if (v2 is char) v2 = v2.ToString();
			bool prim1 = v1 is string || v1 is bool || Convert.IsNumber(v1);
			bool prim2 = v2 is string || v2 is bool || Convert.IsNumber(v2);
			if (!prim1 && !prim2) return ReferenceEquals(v1, v2) || (!(v1 is JsValue) && v1.Equals(v2));
			if (!prim1) return JScriptEquals(Convert.ToPrimitive(v1), v2);
			if (!prim2) return JScriptEquals(v1, Convert.ToPrimitive(v2));
			if (v1 is string s1 && v2 is string s2) return s1 == s2;
			if (v1 is bool b1 && v2 is bool b2) return b1 == b2;
			return Convert.ToNumber(v1) == Convert.ToNumber(v2);
		}
	}

	public class Relational
	{
		public Relational(int operatorTok)
		{
		}

		// Negative when v1 < v2, positive when v1 > v2, 0 when equal, NaN when not comparable.
		public double EvaluateRelational(object v1, object v2)
		{
			v1 = Convert.ToPrimitive(v1);
			v2 = Convert.ToPrimitive(v2);
			if (v1 is string s1 && v2 is string s2) return Math.Sign(string.CompareOrdinal(s1, s2));
			double d1 = Convert.ToNumber(v1), d2 = Convert.ToNumber(v2);
			if (d1 < d2) return -1;
			if (d1 > d2) return 1;
			return d1 == d2 ? 0 : double.NaN;
		}
	}

	public class Plus
	{
		public object EvaluatePlus(object v1, object v2)
		{
			v1 = Convert.ToPrimitive(v1);
			v2 = Convert.ToPrimitive(v2);
			if (v1 is string || v2 is string) return Convert.ToString(v1, true) + Convert.ToString(v2, true);
			return Convert.ToNumber(v1) + Convert.ToNumber(v2);
		}
	}

	public class NumericBinary
	{
		private readonly int token;

		public NumericBinary(int operatorTok)
		{
			token = operatorTok;
		}

		public object EvaluateNumericBinary(object v1, object v2)
		{
			if (token != (int)JSToken.Minus) throw new NotSupportedException("operator " + token);
			return Convert.ToNumber(v1) - Convert.ToNumber(v2);
		}
	}

	public sealed class StringConstructor
	{
		public string Invoke(object arg)
		{
			return Convert.ToString(arg, true);
		}
	}

	public class GlobalObject
	{
		public static StringConstructor String { get; } = new StringConstructor();

		public static bool isNaN(object num)
		{
			return double.IsNaN(Convert.ToNumber(num));
		}
	}

	public class StringPrototype
	{
		private static int Clamp(double d, int length)
		{
			return d < 0 ? 0 : d > length ? length : (int)d;
		}

		public static long indexOf(object thisob, object searchString, double position)
		{
			string s = Convert.ToString(thisob, true);
			int start = Clamp(double.IsNaN(position) ? 0 : Math.Truncate(position), s.Length);
			return s.IndexOf(Convert.ToString(searchString, true), start, StringComparison.Ordinal);
		}

		public static long lastIndexOf(object thisob, object searchString, double position)
		{
			string s = Convert.ToString(thisob, true);
			string search = Convert.ToString(searchString, true);
			int start = Clamp(double.IsNaN(position) ? s.Length : Math.Truncate(position), s.Length);
			for (int k = Math.Min(start, s.Length - search.Length); k >= 0; k--)
			{
				if (string.CompareOrdinal(s, k, search, 0, search.Length) == 0) return k;
			}
			return -1;
		}

		public static string substring(object thisob, double start, object end)
		{
			string s = Convert.ToString(thisob, true);
			int from = Clamp(Convert.ToInteger(start), s.Length);
			int to = end == null || end is Missing ? s.Length : Clamp(Convert.ToInteger(end), s.Length);
			return from < to ? s.Substring(from, to - from) : s.Substring(to, from - to);
		}

		internal static string substr(object thisob, double start, object length)
		{
			string s = Convert.ToString(thisob, true);
			double from = Convert.ToInteger(start);
			int begin = Clamp(from < 0 ? s.Length + from : from, s.Length);
			double count = length == null || length is Missing ? s.Length - begin : Convert.ToInteger(length);
			return s.Substring(begin, Clamp(count, s.Length - begin));
		}

		public static ArrayObject split(object thisob, VsaEngine engine, object separator, object limit)
		{
			string s = Convert.ToString(thisob, true);
			double max = limit == null || limit is Missing ? uint.MaxValue : (uint)(long)Convert.ToInteger(limit);
			var result = new ArrayObject();
			if (separator == null || separator is Missing)
			{
				result.items.Add(s);
			}
			else
			{
				string sep = Convert.ToString(separator, true);
				if (sep.Length == 0)
				{
					foreach (char c in s) result.items.Add(c.ToString());
				}
				else
				{
					result.items.AddRange(s.Split(new[] { sep }, StringSplitOptions.None));
				}
			}
			while (result.items.Count > max) result.items.RemoveAt(result.items.Count - 1);
			return result;
		}

		internal static string replace(object thisob, object pattern, object replacement)
		{
			string s = Convert.ToString(thisob, true);
			string p = Convert.ToString(pattern, true);
			int at = s.IndexOf(p, StringComparison.Ordinal);
			return at < 0 ? s : s.Substring(0, at) + Convert.ToString(replacement, true) + s.Substring(at + p.Length);
		}

		public static string toLowerCase(object thisob)
		{
			return Convert.ToString(thisob, true).ToLowerInvariant();
		}

		public static string charAt(object thisob, double pos)
		{
			string s = Convert.ToString(thisob, true);
			double i = double.IsNaN(pos) ? 0 : Math.Truncate(pos);
			return i >= 0 && i < s.Length ? s[(int)i].ToString() : "";
		}
	}

	public class ArrayPrototype
	{
		public static string join(object thisob, object separator)
		{
			string sep = separator == null || separator is Missing ? "," : Convert.ToString(separator, true);
			var sb = new StringBuilder();
			IList<object> items = Convert.ToList(thisob);
			for (int i = 0; i < items.Count; i++)
			{
				if (i > 0) sb.Append(sep);
				if (items[i] != null && !(items[i] is DBNull)) sb.Append(Convert.ToString(items[i], true));
			}
			return sb.ToString();
		}
	}

	public class ArrayObject
	{
		internal readonly List<object> items = new List<object>();

		public virtual object length
		{
			get { return (double)items.Count; }
			set
			{
				int n = (int)Convert.ToInteger(value);
				if (n < items.Count) items.RemoveRange(n, items.Count - n);
				while (items.Count < n) items.Add(null);
			}
		}

		public object this[double index]
		{
			get { return index >= 0 && index < items.Count ? items[(int)index] : null; }
			set
			{
				while (items.Count <= index) items.Add(null);
				items[(int)index] = value;
			}
		}

		public object this[object index]
		{
			get { return this[Convert.ToNumber(index)]; }
			set { this[Convert.ToNumber(index)] = value; }
		}

		public override string ToString()
		{
			return ArrayPrototype.join(this, ",");
		}
	}

	public sealed class Globals
	{
		public static ArrayObject ConstructArrayLiteral(object[] args)
		{
			var result = new ArrayObject();
			result.items.AddRange(args);
			return result;
		}
	}

	// What Try.JScriptExceptionValue gives for an exception that is not a value thrown by a script.
	public class ErrorObject
	{
		public object message;
		public object name;
		public object description;
		public object number;

		public override string ToString()
		{
			return Convert.ToString(name, true) + ": " + Convert.ToString(message, true);
		}
	}
}
