using System;
using System.Collections.Generic;
using System.Linq;

namespace Devart.LinqInsight
{
	internal static class ReflectionUtils
	{
		/// <summary>
		/// A generic list or a type that implements IList&lt;T&gt;.
		/// </summary>
		internal static bool IsList(Type type)
		{
			return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)
				|| type.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>));
		}

		/// <summary>
		/// The type's name as C# writes it, generic arguments included; with qualified, nested
		/// types and namespaces too.
		/// </summary>
		internal static string GetTypeFullName(Type type, bool qualified)
		{
			if (type.IsArray)
				return GetTypeFullName(type.GetElementType(), qualified) + "[" + new string(',', type.GetArrayRank() - 1) + "]";
			string name = type.Name;
			int tick = name.IndexOf('`');
			if (tick >= 0)
				name = name.Substring(0, tick);
			if (qualified)
			{
				if (type.IsNested)
					name = GetTypeFullName(type.DeclaringType, true) + "." + name;
				else if (!string.IsNullOrEmpty(type.Namespace))
					name = type.Namespace + "." + name;
			}
			if (type.IsGenericType)
				name += "<" + string.Join(",", type.GetGenericArguments().Select(a => GetTypeFullName(a, qualified))) + ">";
			return name;
		}
	}
}
