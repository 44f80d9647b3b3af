// Stand-in for the Unity engine API (UnityEngine): the Java bridge, reaching C# classes named like the Java ones, not Unity's code.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	// A "Java class" is the C# class whose full name is the Java class name, in any loaded assembly.
	public class AndroidJavaObject : IDisposable
	{
		internal object target;
		internal Type type;

		internal AndroidJavaObject(object target)
		{
			this.target = target;
			type = target.GetType();
		}

		internal AndroidJavaObject(string className, bool classOnly)
		{
			type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).FirstOrDefault(t => t != null);
			if (type == null) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
		}

		public AndroidJavaObject(string className, params object[] args) : this(className, true)
		{
			args = args ?? new object[0];
			foreach (ConstructorInfo c in type.GetConstructors())
			{
				object[] a = Convert(c.GetParameters(), args);
				if (a != null)
				{
					target = Invoke(() => c.Invoke(a));
					return;
				}
			}
			throw new AndroidJavaException("java.lang.NoSuchMethodError: no constructor with " + args.Length + " arguments in class " + className);
		}

		public void Call(string methodName, params object[] args) { CallMethod(methodName, args); }

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			return (ReturnType)To(CallMethod(methodName, args), typeof(ReturnType));
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			// A public static property of that name is read as well, since the classes reached
			// here are C#; Unity reads only a Java static field, and Java has no properties.
			FieldInfo f = type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static);
			PropertyInfo p = f == null ? type.GetProperty(fieldName, BindingFlags.Public | BindingFlags.Static) : null;
			if (f == null && p == null)
				throw new AndroidJavaException("java.lang.NoSuchFieldError: no static field with name='" + fieldName + "' in class " + type.FullName);
			return (FieldType)To(f != null ? f.GetValue(null) : p.GetValue(null), typeof(FieldType));
		}

		/// <summary>
		/// Does nothing here; in Unity, Dispose frees the JNI reference to the Java object.
		/// </summary>
		public void Dispose() { }

		object CallMethod(string methodName, object[] args)
		{
			args = args ?? new object[0];
			// Overloads whose parameter types take the arguments as they are come first.
			foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
				.Where(m => m.Name == methodName && m.GetParameters().Length == args.Length)
				.OrderByDescending(m => m.GetParameters().Zip(args, (p, a) => a != null && p.ParameterType.IsInstanceOfType(a)).Count(b => b)))
			{
				object[] a = Convert(m.GetParameters(), args);
				if (a != null) return Invoke(() => m.Invoke(target, a));
			}
			throw new AndroidJavaException("java.lang.NoSuchMethodError: no method with name='" + methodName + "' and " + args.Length + " arguments in class " + type.FullName);
		}

		static object Invoke(Func<object> call)
		{
			try { return call(); }
			catch (TargetInvocationException e)
			{
				throw new AndroidJavaException(e.InnerException.GetType().FullName + ": " + e.InnerException.Message);
			}
		}

		// The arguments converted to the parameter types, or null when they don't fit.
		static object[] Convert(ParameterInfo[] ps, object[] args)
		{
			if (ps.Length != args.Length) return null;
			object[] r = new object[args.Length];
			try
			{
				for (int i = 0; i < args.Length; i++)
				{
					if (args[i] == null && ps[i].ParameterType.IsValueType) return null;
					r[i] = To(args[i], ps[i].ParameterType);
				}
			}
			catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
			{
				return null;
			}
			return r;
		}

		// Numbers, bools, strings and arrays are converted; AndroidJavaObjects are unwrapped, or wrapped when asked for.
		static object To(object v, Type t)
		{
			if (v is AndroidJavaObject j && t != typeof(AndroidJavaObject)) v = j.target;
			if (v == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t.IsInstanceOfType(v)) return v;
			if (t == typeof(AndroidJavaObject)) return new AndroidJavaObject(v);
			if (t.IsArray && v is Array a)
			{
				Array r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(To(a.GetValue(i), t.GetElementType()), i);
				return r;
			}
			if (t == typeof(string) || !(v is IConvertible) || v is string) throw new InvalidCastException();
			return System.Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true) { }
	}
}
