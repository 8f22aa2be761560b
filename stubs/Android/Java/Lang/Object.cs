// Stand-in for the Java bindings' base type (Mono.Android: Java.Lang.Object, Java.Lang.Class, Java.Lang.Reflect.Method):
// every bound Android object derives from it; on the desktop it is a plain .NET object.
using System;
using System.Linq;
using System.Reflection;

namespace Java.Lang
{
	public class Object : IDisposable
	{
		public Object()
		{
		}

		// The Java class of this object: here its .NET type.
		public Class Class
		{
			get { return new Class(GetType()); }
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
		}

		// A Java object handed back where Java gives java.lang.String (e.g. an adapter item) reads as its text.
		public static explicit operator string(Object value)
		{
			return value?.ToString();
		}

		// Wraps a .NET value where Java would hand a boxed Java object (adapter items, reflection results).
		internal static Object Wrap(object value)
		{
			if (value == null || value is Object)
				return (Object)value;
			return new ValueObject(value);
		}

		sealed class ValueObject : Object
		{
			readonly object value;

			public ValueObject(object value)
			{
				this.value = value;
			}

			public override string ToString()
			{
				return value.ToString();
			}
		}
	}

	public sealed class Class : Object
	{
		readonly Type type;

		internal Class(Type type)
		{
			this.type = type;
		}

		// Java method names are camelCase, their .NET bindings PascalCase: the name is matched ignoring case.
		public Reflect.Method GetMethod(string name, params Class[] parameterTypes)
		{
			var method = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)
				.FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase)
					&& m.GetParameters().Select(p => p.ParameterType).SequenceEqual(parameterTypes.Select(c => c.type)));
			if (method == null)
				throw new MissingMethodException(type.FullName, name);
			return new Reflect.Method(method);
		}
	}
}

namespace Java.Lang.Reflect
{
	public sealed class Method : Java.Lang.Object
	{
		readonly MethodInfo method;

		internal Method(MethodInfo method)
		{
			this.method = method;
		}

		// Java checks access at Invoke unless set; .NET reflection reaches non-public members either way.
		public bool Accessible { get; set; }

		public Java.Lang.Object Invoke(Java.Lang.Object obj, params Java.Lang.Object[] args)
		{
			if (!method.IsPublic && !Accessible)
				throw new MethodAccessException(method.Name);
			return Java.Lang.Object.Wrap(method.Invoke(obj, args.Cast<object>().ToArray()));
		}
	}
}
