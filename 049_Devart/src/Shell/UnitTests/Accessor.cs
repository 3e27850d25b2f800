using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using System.Reflection;

namespace Devart.Shell.UnitTests
{
	/// <summary>
	/// Class for private methods access.
	/// </summary>
	public static class Accessor
	{
		#region Object creating

		/// <summary>
		/// Create instance of object with private constructor use without checking for type or constructor existance.
		/// </summary>
		/// <param name="assemblyName">Assembly name.</param>
		/// <param name="typeName">Type name.</param>
		/// <param name="parameters">Constructor parameters.</param>
		/// <returns></returns>
		public static T CreateInstance<T>(string assemblyName, string typeName, params object[] parameters)
		{
            return CreateInstance<T>(Assembly.Load(assemblyName), typeName, parameters);
		}

		/// <summary>
		/// Create instance of object with private constructor use without checking for type or constructor existance.
		/// </summary>
		/// <param name="assembly">Assemblt within the object.</param>
		/// <param name="typeName">Type name.</param>
		/// <param name="parameters">Constructor parameters.</param>
		/// <returns></returns>
		public static T CreateInstance<T>(Assembly assembly, string typeName, params object[] parameters)
		{
			// Passing true makes a missing type throw TypeLoadException instead of returning null,
			// and passing false keeps the name match case-sensitive.
			Type type = assembly.GetType(typeName, true, false);
			return CreateInstance<T>(type, parameters);
		}

		/// <summary>
		/// Create instance of object with private constructor use without checking for type or constructor existance.
		/// </summary>
		/// <param name="type">Type.</param>
		/// <param name="parameters">Constructor parameters.</param>
		/// <returns></returns>
		public static T CreateInstance<T>(Type type, params object[] parameters)
		{
			Type[] paramTypes = Type.EmptyTypes;
			if (parameters != null && parameters.Length > 0)
			{
				paramTypes = new Type[parameters.Length];
				for (int i = 0; i < parameters.Length; i++)
					paramTypes[i] = parameters[i] == null ? typeof(object) : parameters[i].GetType();
			}

            // Checking to see whether we have appropriate constructor
            var constructor = type.GetConstructor(
                    BindingFlags.NonPublic |
                    BindingFlags.Public |
                    BindingFlags.Instance,
                    null, paramTypes, null);

            // GetConstructor needs exact parameter types here, so an argument of a derived type
            // can miss a constructor that accepts its base type.
            if (constructor == null)
                throw new MissingMethodException("The constructor could not be found.");

			try
			{
                return (T)(constructor.Invoke(parameters));
			}
			catch (TargetInvocationException ex)
			{
				// This rethrows the constructor's own exception so tests can expect its real type
				// rather than TargetInvocationException. The original stack trace of the inner
				// exception is replaced at this point.
				throw ex.InnerException;
			}
		}

		#endregion

		#region Methods invoke

		/// <summary>
		/// Invoke any instance method without type signature checking.
		/// </summary>
		/// <typeparam name="T">Return type.</typeparam>
		/// <param name="instance">Object instance.</param>
		/// <param name="methodName">Method name.</param>
		/// <param name="parameters">Method's parameters.</param>
		/// <returns>Method's result value.</returns>
		public static T Invoke<T>(object instance, string methodName, params object[] parameters)
		{
			return InvokeInternal<T>(instance, null, methodName, null, parameters);
		}

		/// <summary>
		/// Invoke any static method without type signature checking.
		/// </summary>
		/// <typeparam name="T">Return type.</typeparam>
		/// <param name="type">Object type.</param>
		/// <param name="methodName">Method name.</param>
		/// <param name="parameters">Method's parameters.</param>
		/// <returns>Method's result value.</returns>
		public static T Invoke<T>(Type type, string methodName, params object[] parameters)
		{
			return InvokeInternal<T>(null, type, methodName, null, parameters);
		}

		/// <summary>
		/// Invoke any static method without type signature checking.
		/// </summary>
		/// <typeparam name="T">Return type.</typeparam>
		/// <param name="assembly">Assembly within the object.</param>
		/// <param name="typeName">Object type name.</param>
		/// <param name="methodName">Method name.</param>
		/// <param name="parameters">Method's parameters.</param>
		/// <returns>Method's result value.</returns>
		public static T Invoke<T>(Assembly assembly, string typeName, string methodName, params object[] parameters)
		{
			Type type = assembly.GetType(typeName, true, false);
			return InvokeInternal<T>(null, type, methodName, null, parameters);
		}

		/// <summary>
		/// Invoke any instance method without type signature checking.
		/// </summary>
		/// <param name="instance">Object instance.</param>
		/// <param name="methodName">Method name.</param>
		/// <param name="parameters">Method's parameters.</param>
		public static void InvokeVoid(object instance, string methodName, params object[] parameters)
		{
			InvokeInternal<object>(instance, null, methodName, null, parameters);
		}

		/// <summary>
		/// Invoke any static method without type signature checking.
		/// </summary>
		/// <param name="type">Object type.</param>
		/// <param name="methodName">Method name.</param>
		/// <param name="parameters">Method's parameters.</param>
		public static void InvokeVoid(Type type, string methodName, params object[] parameters)
		{
			InvokeInternal<object>(null, type, methodName, null, parameters);
		}

		/// <summary>
		/// Invoke any static generic method without type signature checking.
		/// </summary>
		/// <typeparam name="TReturn">Return type.</typeparam>
		/// <param name="instance">Object instance.</param>
		/// <param name="methodName">Method name.</param>
		/// <param name="types">Generic types</param>
		/// <param name="parameters">Method's parameters.</param>
		/// <returns>Method's result value.</returns>
		public static TReturn InvokeGeneric<TReturn>(object instance, string methodName, Type[] types, params object[] parameters)
		{
			return InvokeInternal<TReturn>(instance, null, methodName, types, parameters);
		}

		/// <summary>
		/// With no type given, the instance's runtime type is used, so instance and type must not
		/// both be null. The search starts at the most derived type, so a method declared there is
		/// found before one of the same name in a base class.
		/// </summary>
		private static T InvokeInternal<T>(object instance, Type type, string methodName, Type[] genericMethodTypes, params object[] parameters)
		{
			if (type == null)
				type = instance.GetType();

			// The walk stops before System.Object, so methods declared only on object are never
			// matched.
			while (type != typeof(object))
			{
				try
				{
					foreach (var method in type.GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance))
					{
						if (method.Name != methodName)
							continue;

						var invokingMethod = method;
						// Generic arguments are applied only when they are given. An open generic
						// method is otherwise left as it is.
						if (method.IsGenericMethod && genericMethodTypes != null)
							invokingMethod = method.MakeGenericMethod(genericMethodTypes);

						var methodParams = invokingMethod.GetParameters();
						var methodParamsCount = methodParams == null ? 0 : methodParams.Length;
						var parametersCount = parameters == null ? 0 : parameters.Length;
						// Overloads are chosen by argument count first, then by argument type.
						// Optional parameters must still be passed explicitly.
						if (methodParamsCount == parametersCount)
						{
							// compare the actual types, filling in the genericized ones from the actual values.
							bool runThis = true;
							for (int i = 0; i < methodParamsCount; i++)
							{
								// A null argument is accepted for any parameter type, so with
								// nulls the first overload of the right length wins.
								if (parameters[i] == null)
	                                continue;

								var typeToRun = methodParams[i].ParameterType;
								var passedType = parameters[i].GetType();
								if (typeToRun != passedType && !typeToRun.IsAssignableFrom(passedType))
								{
									// OK, it's not exactly the same, and it isn't derived from the type. What if the base type is a ref to this type?
									if (!typeToRun.IsByRef || typeToRun.FullName.TrimEnd('&') != passedType.FullName)
									{
										runThis = false;
										break;
									}
								}
							}

							if (runThis)
							{
								// The first candidate that passes wins. GetMethods does not
								// promise any order, so ambiguous overloads may resolve
								// differently.
								return (T)invokingMethod.Invoke(instance, parameters);
							}
						}
					}
				}
				catch (TargetInvocationException ex)
				{
					// Only exceptions thrown by the target method are unwrapped. Binding or cast
					// failures escape unchanged.
					throw ex.InnerException;
				}

				// If the type doesn't declare the requested method directly, check the base type.
				type = type.BaseType;
			}

			// This is reached when no declared type up to object has a method with this name and
			// compatible arguments.
			throw new MissingMethodException(string.Format("The method '{0}' could not be found.", methodName));
		}

		#endregion

		#region Field value get/set

		/// <summary>
		/// Gets value without type signature checking.
		/// </summary>
		/// <typeparam name="T">Type of returned value.</typeparam>
		/// <param name="instance">Object instance.</param>
		/// <param name="memberName">Attribute name.</param>
		/// <returns>Value</returns>
		public static T Get<T>(object instance, string memberName)
		{
			return GetInternal<T>(instance, null, memberName);
		}

		/// <summary>
		/// Gets value without type signature checking.
		/// </summary>
		/// <typeparam name="T">Type of returned value.</typeparam>
		/// <param name="type">Object type.</param>
		/// <param name="memberName">Attribute name.</param>
		/// <returns>Value</returns>
		public static T Get<T>(Type type, string memberName)
		{
			return GetInternal<T>(null, type, memberName);
		}

		/// <summary>
		/// Gets value without type signature checking.
		/// </summary>
		/// <typeparam name="T">Type of returned value.</typeparam>
		/// <param name="assembly">Assembly within the object.</param>
		/// <param name="typeName">Object type name.</param>
		/// <param name="memberName">Attribute name.</param>
		/// <returns>Value</returns>
		public static T Get<T>(Assembly assembly, string typeName, string memberName)
		{
			Type type = assembly.GetType(typeName, true, false);
			return GetInternal<T>(null, type, memberName);
		}

		/// <summary>
		/// Set value without type signature checking.
		/// </summary>
		/// <param name="instance">Object instance.</param>
		/// <param name="memberName">Attribute name.</param>
		/// <param name="value">Setting value.</param>
		public static void Set(object instance, string memberName, object value)
		{
			SetInternal(instance, null, memberName, value);
		}

		/// <summary>
		/// Set value without type signature checking.
		/// </summary>
		/// <param name="type">Object type.</param>
		/// <param name="memberName">Attribute name.</param>
		/// <param name="value">Setting value.</param>
		public static void Set(Type type, string memberName, object value)
		{
			SetInternal(null, type, memberName, value);
		}

		/// <summary>
		/// Set value without type signature checking.
		/// </summary>
		/// <param name="assembly">Assembly within the object.</param>
		/// <param name="typeName">Object type name.</param>
		/// <param name="memberName">Attribute name.</param>
		/// <param name="value">Setting value.</param>
		public static void Set(Assembly assembly, string typeName, string memberName, object value)
		{
			Type type = assembly.GetType(typeName, true, false);
			SetInternal(null, type, memberName, value);
		}

		private static T GetInternal<T>(object instance, Type type, string memberName)
		{
			if (type == null)
				type = instance.GetType();
			
			// Fields are checked before properties at each level, and derived levels before base
			// ones. So a field hides a same-named property, and a derived member hides a base
			// member.
			var memberInfo = FindMember(type, memberName);
			var memberField = memberInfo as FieldInfo;

			try
			{
                if (memberField != null)
				{
					// The cast to T is unchecked until run time and throws InvalidCastException if
					// T does not match the stored type.
					return (T)memberField.GetValue(instance);
				}

				var memberProperty = memberInfo as PropertyInfo;
				if (memberProperty != null)
				{
					return (T)memberProperty.GetValue(instance, null);
				}
			}
			catch (TargetInvocationException ex)
			{
				throw ex.InnerException;
			}

			throw new InvalidOperationException();
		}

		private static void SetInternal(object instance, Type type, string memberName, object value)
		{
			if (type == null)
				type = instance.GetType();

			var memberInfo = FindMember(type, memberName);

			try
			{
				var memberField = memberInfo as FieldInfo;
				if (memberField != null)
				{
					// SetValue on a readonly field still writes it through reflection. A value of
					// the wrong type throws ArgumentException.
					memberField.SetValue(instance, value);
					return;
				}

				var memberProperty = memberInfo as PropertyInfo;
				if (memberProperty != null)
				{
					memberProperty.SetValue(instance, value, null);
					return;
				}
			}
			catch (TargetInvocationException ex)
			{
				throw ex.InnerException;
			}

			throw new InvalidOperationException();
		}

		private static MemberInfo FindMember(Type type, string memberName)
		{
			while (type != typeof(object))
			{
				// Static and instance members are both searched. For a static member the instance
				// argument is ignored, so passing null works.
				var field = type.GetField(memberName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance);
				if (field != null)
					return field;

				var property = type.GetProperty(memberName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance);
				if (property != null)
					return property;

				type = type.BaseType;
			}

			throw new MissingMemberException(string.Format("The member '{0}' could not be found.", memberName));
		}

		#endregion

		#region Changing object

		/// <summary>
		/// Passes through all the fields of an object, changing their value of primitive types.
		/// </summary>
		/// <typeparam name="T">Type of the object being changed.</typeparam>
		/// <param name="obj">Object being changed.</param>
		public static void ChangeObjectFieldValues<T>(T obj)
		{
			ChangeObjectFieldValues(obj, null, new string[0]);
		}

		/// <summary>
		/// Passes through the fields of an object, changing their value of primitive types.
		/// </summary>
		/// <typeparam name="T">Type of the object being changed.</typeparam>
		/// <param name="obj">Object being changed.</param>
		/// <param name="specificTypeCheckingMethod"></param>
		/// <param name="excepts">Fields whose values are not needed to be changed.</param>
		public static void ChangeObjectFieldValues<T>(T obj, SpecificTypeChecking specificTypeCheckingMethod, params string[] excepts)
		{
			var fields = GetFields(obj);

			foreach (FieldInfo field in fields)
			{
				if (excepts != null && Array.IndexOf(excepts, field.Name) != -1)
					continue;

				var currentValue = field.GetValue(obj);
				var type = field.FieldType;

				// Nullable<T> has the type name "Nullable`1", so it is unwrapped here. ChangeValue
				// then sees the underlying name, for example Int32.
				if (type.Name.StartsWith("Nullable"))
					type = Nullable.GetUnderlyingType(field.FieldType);
				
				var changedValue = ChangeValue(type, currentValue);

				// Fields of types that ChangeValue does not handle are passed to the callback when
				// one is given. Otherwise they are left unchanged.
				if (changedValue == null && specificTypeCheckingMethod != null)
					specificTypeCheckingMethod(field);
				else if (changedValue != null)
					field.SetValue(obj, changedValue);
			}            
		}

		/// <summary>
		/// Passes through the properties of an object changing their value of primitive types.
		/// </summary>
		/// <typeparam name="T">Type of the object being changed.</typeparam>
		/// <param name="obj">Object being changed.</param>
		/// <param name="specificTypeCheckingMethod"></param>
		/// <param name="excepts">Properties whose values is not needed to be changed.</param>
		public static void ChangeObjectPropertyValues<T>(T obj, SpecificTypeCheckingProperty specificTypeCheckingMethod, params string[] excepts)
		{
			// Only public instance properties with both a public getter and a public setter are
			// changed. Indexers and read-only properties are skipped.
			var properties = obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(x => x.CanRead && x.CanWrite).Where(p => p.GetGetMethod(true).IsPublic).Where(p => p.GetSetMethod(true).IsPublic);

			foreach (PropertyInfo property in properties)
			{
				if (excepts != null && Array.IndexOf(excepts, property.Name) != -1)
					continue;

				var currentValue = property.GetValue(obj, null);
				var type = property.PropertyType;

				if (type.Name.StartsWith("Nullable"))
					type = Nullable.GetUnderlyingType(property.PropertyType);

				var changedValue = ChangeValue(type, currentValue);
				
				// Unlike the field version, a property of an unhandled type is set to null when no
				// callback is given.
				if (changedValue == null && specificTypeCheckingMethod != null)
					specificTypeCheckingMethod(property);
				else 
					property.SetValue(obj, changedValue, null);
			}
		}

		/// <summary>
		/// Each case returns a value chosen to differ from the current one, so a copy or change
		/// check can detect it. For example, an Int32 of 0 becomes 1 and 5 becomes 0. A null result
		/// means the type is not handled.
		/// </summary>
		private static object ChangeValue(Type type, object currentValue)
		{
			switch (type.Name)
			{
				case "SByte":
				case "Byte":
				case "Int16":
				case "Int32":
				case "Int64":
				case "UInt16":
				case "UInt32":
				case "UInt64":
					// The value is compared as a decimal, so 0 is recognised for every integer type.
					return Convert.ChangeType((currentValue == null || Convert.ToDecimal(currentValue) == 0m) ? 1 : 0, type);

				case "Char":
					return currentValue == null || (char)currentValue == 'a' ? 'b' : 'a';

				case "Single":
				case "Double":
					// 0.0 becomes 0.1 and any other value becomes 0.0. Convert.ChangeType narrows
					// the result to Single when needed.
					return Convert.ChangeType(currentValue == null || currentValue.Equals(0.0) ? 0.1 : 0.0, type);

				case "Decimal":
					return currentValue == null || currentValue.Equals(0.0m) ? 0.1m : 0.0m;

				case "String":
				case "Object":
					// The value alternates between two literals. An Object member holding a
					// non-string value counts as different from "clone test".
					return (currentValue != null && (currentValue as string) != "clone test") ? "clone test" : "hello world";

				case "DateTime":
					// Every call returns the same date.
					return new DateTime(2009, 08, 27);

				case "Boolean":
					// A null bool? becomes true.
					return currentValue == null || !(bool)currentValue;

				case "Guid":
					// Every call produces a new random Guid, so the value differs from the old one
					// without depending on it.
					return Guid.NewGuid();

				default:
					return null;
			}
		}

		/// <summary>
		/// Return the object's field info.
		/// </summary>
		/// <param name="obj">The object.</param>
		/// <param name="name">Name of the field or part of the name.</param>
		/// <param name="namePart">Indicates whether the name has to be full or within the parameter the 'name' can be only a part of the full name.</param>
		/// <returns>Returns the field info.</returns>
		public static FieldInfo GetField(object obj, string name, bool namePart)
		{
			var fields = GetFields(obj);

			if (fields != null)
				foreach (FieldInfo field in fields)
				{
					// && binds tighter than ||, so this is an exact match or, when namePart is
					// true, a substring match. The first hit wins, and derived-class fields come
					// first.
					if (field.Name == name || namePart && field.Name.Contains(name))
						return field;
				}

			return null;
		}
		
		/// <summary>
		/// Get all object's fields.
		/// </summary>
		/// <typeparam name="T">Type of the object.</typeparam>
		/// <param name="obj">Object whose fields are getted.</param>
		/// <returns>Array of the fields.</returns>
		public static FieldInfo[] GetFields<T>(T obj)
		{
			Type type = obj.GetType();
			FieldInfo[] fields = null;

			while (type != typeof(object))
			{
				// DeclaredOnly lists each level's own fields once. Querying each base type
				// directly is what brings in base-class private fields, which a single call on the
				// derived type would omit.
				var typeFields = type.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);

				if (fields == null)
				{
					fields = typeFields;
				}
				else
				{
					int initialSize = fields.Length;
					// Fields are appended level by level, so the array is ordered from the most
					// derived type to the least derived.
					Array.Resize(ref fields, initialSize + typeFields.Length);
					typeFields.CopyTo(fields, initialSize);
				}

				type = type.BaseType;
			}

			return fields;
		}
		#endregion

		#region Support

		/// <summary>
		/// Delegate for passing through the fields of the object.
		/// </summary>
		/// <param name="field">Object field being checked.</param>
		public delegate void SpecificTypeChecking(FieldInfo field);

		/// <summary>
		/// Delegate for passing through the properties of the object.
		/// </summary>
		/// <param name="field">Object property being checked.</param>
		public delegate void SpecificTypeCheckingProperty(PropertyInfo field);

		#endregion Support
	}
}
