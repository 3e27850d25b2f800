/*
 * Reaches fields, properties, methods, events and constructors by name through reflection,
 * non-public ones included. The public Invoke, Get and Set overloads differ only in how the target
 * is given: an instance, a Type for static members, or an assembly plus a type name. Each one
 * forwards to a private Invoke, Get or Set, which starts at the given type or the instance's
 * runtime type and walks up the base types, stopping before object. Exceptions raised inside the
 * target are unwrapped from TargetInvocationException. A name that matches nothing ends in a
 * missing-member or missing-method exception.
 */
using System;
using System.Reflection;

namespace Devart.SytaTor
{
	public static class ReflectionUtils
	{
		#region Public methods

		#region Events

		public static void AddEventHandler(object instance, string eventName, Delegate handler)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
			EventInfo eventInfo = null;

			// GetEvent does not return private events declared on a base type, so each level is
			// asked in turn and the most derived declaration wins.
			for (Type type = instance.GetType(); type != typeof(object); type = type.BaseType)
			{
				eventInfo = type.GetEvent(eventName, flags);
				if (eventInfo != null) break;
			}

			if (eventInfo == null)
				throw new MissingMemberException(String.Format("The event '{0}' could not be found.", eventName));

			eventInfo.AddEventHandler(instance, handler);
		}
		#endregion

		#region Invoking

		public static T Invoke<T>(object instance, string methodName, params object[] parameters)
		{
			return Invoke<T>(instance, null, methodName, null, parameters);
		}

		public static T Invoke<T>(Type type, string methodName, params object[] parameters)
		{
			return Invoke<T>(null, type, methodName, null, parameters);
		}

		public static T Invoke<T>(Assembly assembly, string typeName, string methodName, params object[] parameters)
		{
			// throwOnError is true and ignoreCase false, so an unknown or differently cased type
			// name throws TypeLoadException here, before any member lookup.
			Type type = assembly.GetType(typeName, true, false);
			return Invoke<T>(null, type, methodName, null, parameters);
		}

		public static void InvokeVoid(object instance, string methodName, object[] parameters)
		{
			Invoke<object>(instance, null, methodName, null, parameters);
		}

		public static void InvokeVoid(Type type, string methodName, params object[] parameters)
		{
			Invoke<object>(null, type, methodName, null, parameters);
		}

		#endregion

		#region Fields and properties

		public static T Get<T>(object instance, string memberName)
		{
			return Get<T>(instance, null, memberName);
		}

		public static T Get<T>(Type type, string memberName)
		{
			return Get<T>(null, type, memberName);
		}

		public static T Get<T>(Assembly assembly, string typeName, string memberName)
		{
			Type type = assembly.GetType(typeName, true, false);
			return Get<T>(null, type, memberName);
		}

		public static void Set(object instance, string memberName, object value)
		{
			Set(instance, null, memberName, value);
		}

		public static void Set(Type type, string memberName, object value)
		{
			Set(null, type, memberName, value);
		}

		public static void Set(Assembly assembly, string typeName, string memberName, object value)
		{
			Type type = assembly.GetType(typeName, true, false);
			Set(null, type, memberName, value);
		}
		#endregion

		#region Create new instances

		public static object CreateInstance(Type type, object arg)
		{
			// The constructor is chosen by the runtime type of arg, so a null arg throws before
			// any lookup.
			return  GetConstructoInfo(type, new Type[] { arg.GetType() }).Invoke(new Object[] { arg });
		}
		#endregion

		#endregion

		#region Non-public methods
		private static ConstructorInfo GetConstructoInfo(Type type, params Type[] param)
		{
			ConstructorInfo constructorInfo = type.GetConstructor(BindingFlags.Instance
				| BindingFlags.Public | BindingFlags.NonPublic, null, param, null);
			if (constructorInfo != null)
				return constructorInfo;

			// Error
			throw new MissingMemberException(type.FullName, ".ctor()");
		}

		private static T Invoke<T>(object instance, Type type, string methodName, Type[] types, object[] parameters)
		{
			// With no type given, the instance's runtime type is used, which lets instance calls
			// reach private members declared on the concrete class.
			if (type == null)
				type = instance.GetType();

			BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public |
										BindingFlags.NonPublic;

			for (; type != typeof(Object); type = type.BaseType)
			{
				try
				{
					MethodInfo[] methodInfos = type.GetMethods(bindingFlags);

					foreach (MethodInfo mi in methodInfos)
					{
						// Candidates are tried in the order GetMethods returns them. The first one
						// whose name, parameter count and argument types all fit is invoked, and
						// later overloads are never compared for a closer match.
						if (mi.Name != methodName)
							continue;

						MethodInfo mInfo = mi;
						if (mi.IsGenericMethod && types != null)
							mInfo = mi.MakeGenericMethod(types);

						ParameterInfo[] paramInfos = mInfo.GetParameters();
						int paramCount = paramInfos == null ? 0 : paramInfos.Length;
						int paramPassedCount = parameters == null ? 0 : parameters.Length;

						if (paramCount != paramPassedCount)
							continue;
						bool alltypesMatch = true;

						for (int i = 0; i < paramCount; i++)
						{
							// A null argument is accepted for any parameter type, so it never
							// rules out an overload.
							if (parameters[i] != null)
							{
								Type paramType = paramInfos[i].ParameterType;
								Type passedType = parameters[i].GetType();

								if (paramType != passedType && !paramType.IsAssignableFrom(passedType))
								{
									// A by-ref parameter has a type such as System.Int32&; a boxed
									// Int32 argument matches once the trailing '&' is trimmed from
									// the name.
									if (!paramType.IsByRef || paramType.FullName.TrimEnd('&') != passedType.FullName)
									{
										alltypesMatch = false;
										break;
									}
								}
							}
						}

						if (!alltypesMatch)
							continue;

						return (T)mInfo.Invoke(instance, parameters);
					}
				}
				catch (TargetInvocationException ex)
				{
					// Exceptions thrown by the method being invoked are wrapped in TargetInvocationException.
					// Unwrap it and throw proper exception so we won't just see that Invoke failed.
					throw ex.InnerException;
				}
			}
			// Reached only when no level below object had a method that fit.
			throw new MissingMethodException(String.Format("The method '{0}' could not be found.", methodName));
		}

		private static T Get<T>(object instance, Type type, string memberName)
		{
			if (type == null)
				type = instance.GetType();

			// FindFieldOrProperty throws when nothing matches, so from here memberInfo is a field
			// or a property.
			MemberInfo memberInfo = FindFieldOrProperty(type, memberName);

			FieldInfo fieldInfo = memberInfo as FieldInfo;
			try
			{
				// The cast to T throws InvalidCastException when the stored value is not a T; for
				// static members instance is null.
				if (fieldInfo != null)
					return (T)fieldInfo.GetValue(instance);

				PropertyInfo propertyInfo = memberInfo as PropertyInfo;
				if (propertyInfo != null)
					return (T)propertyInfo.GetValue(instance, null);
			}
			catch (TargetInvocationException ex)
			{
				// Exceptions thrown by the method being invoked are wrapped in TargetInvocationException.
				// Unwrap it and throw proper exception so we won't just see that Get failed.
				throw ex.InnerException;
			}
			throw new InvalidOperationException();

		}

		private static void Set(object instance, Type type, string memberName, object value)
		{
			if (type == null)
				type = instance.GetType();

			MemberInfo memberInfo = FindFieldOrProperty(type, memberName);

			try
			{
				FieldInfo fieldInfo = memberInfo as FieldInfo;
				if (fieldInfo != null)
				{
					fieldInfo.SetValue(instance, value);
					return;
				}

				PropertyInfo propertyInfo = memberInfo as PropertyInfo;
				if (propertyInfo != null)
				{
					propertyInfo.SetValue(instance, value, null);
					return;
				}
			}
			catch (TargetInvocationException ex)
			{
				// Exceptions thrown by the method being invoked are wrapped in TargetInvocationException.
				// Unwrap it and throw proper exception so we won't just see that Set failed.
				throw ex.InnerException;
			}
			throw new InvalidOperationException();
		}

		private static MemberInfo FindFieldOrProperty(Type type, string memberName)
		{
			// At each level a field is taken before a property of the same name, and a member on a
			// derived type hides one on its base.
			for (; type != typeof(Object); type = type.BaseType)
			{
				FieldInfo fieldInfo = type.GetField(memberName,
					BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
				if (fieldInfo != null)
					return fieldInfo;

				PropertyInfo propertyInfo = type.GetProperty(memberName,
					BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
				if (propertyInfo != null)
					return propertyInfo;
			}
			throw new MissingMemberException(String.Format("The member '{0}' could not be found.", memberName));
		}
		#endregion
	}
}
