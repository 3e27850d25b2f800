/*
 * Reaches members by name through reflection, including non-public ones, starting at the given
 * type or at the instance's runtime type and walking up the base types, stopping before
 * System.Object. All the public overloads funnel into the private Invoke, Get and Set, and Get and
 * Set share FindFieldOrProperty for member lookup. An exception thrown inside the called member
 * surfaces unwrapped instead of as a TargetInvocationException. A name that matches nothing raises
 * MissingMemberException or MissingMethodException.
 */
using System;
using System.Reflection;

namespace Devart.SytaTor
{
  public static class ReflectionUtils
  {
    #region Public Methods

    /// <summary>
    /// The first type in the chain that declares the event wins, so a derived event hides a base
    /// event of the same name.
    /// </summary>
    public static void AddEventHandler(object instance, string eventName, Delegate handler)
    {
      EventInfo eInfo = null;
      for (Type t = instance.GetType(); t != typeof(object); t = t.BaseType)
      {
        eInfo = t.GetEvent(eventName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        if (eInfo != null)
          break;
      }
      if (eInfo == null)
        throw new MissingMemberException(string.Format("The event '{0}' could not be found.", eventName));

      eInfo.AddEventHandler(instance, handler);
    }

    public static T Invoke<T>(object instance, string methodName, params object[] parameters)
    {
      return Invoke<T>(instance, null, methodName, null, parameters);
    }

    /// <summary>
    /// With a Type and no instance the target is null, so only static methods can be called this
    /// way.
    /// </summary>
    public static T Invoke<T>(Type type, string methodName, params object[] parameters)
    {
      return Invoke<T>(null, type, methodName, null, parameters);
    }

    public static T Invoke<T>(Assembly assembly, string typeName, string methodName, params object[] parameters)
    {
      // Throws if the type name is not found; the name match is case-sensitive.
      Type type = assembly.GetType(typeName, true, false);
      return Invoke<T>(null, type, methodName, null, parameters);
    }

    /// <summary>
    /// Unlike the Type overload, this one takes a plain array, so arguments must be passed already
    /// wrapped.
    /// </summary>
    public static void InvokeVoid(object instance, string methodName, object[] parameters)
    {
      Invoke<object>(instance, null, methodName, null, parameters);
    }

    public static void InvokeVoid(Type type, string methodName, params object[] parameters)
    {
      Invoke<object>(null, type, methodName, null, parameters);
    }

    /// <summary>
    /// The Get and Set overloads follow the same instance, Type and assembly pattern as Invoke.
    /// </summary>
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

    public static object CreateInstance(Type type, object arg)
    {
      // Looks up a one-parameter constructor by the argument's runtime type, so arg must not be
      // null.
      ConstructorInfo ctor = GetConstructoInfo(type, arg.GetType());
      return ctor.Invoke(new object[] { arg });
    }
    #endregion

    #region Private Methods

    static ConstructorInfo GetConstructoInfo(Type type, params Type[] param)
    {
      ConstructorInfo ctor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, param, null);
      if (ctor != null)
        return ctor;
      throw new MissingMemberException(type.FullName, ".ctor()");
    }

    /// <summary>
    /// Candidates are tried level by level from the most derived type. Within a level, the first
    /// method with the right name and parameter count whose arguments fit is invoked.
    /// </summary>
    static T Invoke<T>(object instance, Type type, string methodName, Type[] types, object[] parameters)
    {
      if (type == null)
        type = instance.GetType();

      while (type != typeof(object))
      {
        try
        {
          foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static))
          {
            if (method.Name != methodName)
              continue;

            MethodInfo mInfo = method;
            if (method.IsGenericMethod && types != null)
              mInfo = method.MakeGenericMethod(types);

            ParameterInfo[] mParams = mInfo.GetParameters();
            int mParamsLen = mParams == null ? 0 : mParams.Length;
            int pLen = parameters == null ? 0 : parameters.Length;
            if (mParamsLen != pLen)
              continue;

            bool match = true;
            for (int i = 0; i < mParamsLen; i++)
            {
              // A null argument matches any parameter type, so overloads that differ only in that
              // position are resolved by whichever one GetMethods returns first.
              if (parameters[i] == null)
                continue;

              Type resT = mParams[i].ParameterType;
              Type argT = parameters[i].GetType();
              if (resT == argT || resT.IsAssignableFrom(argT))
                continue;

              // A by-ref parameter such as Int32& accepts a plain Int32 argument by comparing the
              // type names with the trailing & removed.
              if (resT.IsByRef && resT.FullName.TrimEnd(new char[] { '&' }) == argT.FullName)
                continue;
            
              match = false;
              break;
            }

            if (!match)
              continue;

            return (T)mInfo.Invoke(instance, parameters);
          }
        }
        catch (TargetInvocationException e)
        {
          // Rethrows the exception raised inside the invoked method so callers see the real error.
          throw e.InnerException;
        }
        // Nothing matched at this level, so the search continues with the base type.
        type = type.BaseType;
      }
      throw new MissingMethodException(string.Format("The method '{0}' could not be found.", methodName));
    }

    static T Get<T>(object instance, Type type, string memberName)
    {
      if (type == null)
        type = instance.GetType();

      // Fields take precedence over properties, and a missing member throws before any value is
      // read.
      MemberInfo mInfo = FindFieldOrProperty(type, memberName);
      FieldInfo fInfo = mInfo as FieldInfo;
      try
      {
        if (fInfo != null)
          return (T)fInfo.GetValue(instance);
      }
      catch (TargetInvocationException e)
      {
        throw e.InnerException;
      }

      PropertyInfo pInfo = mInfo as PropertyInfo;
      try
      {
        if (pInfo != null)
          return (T)pInfo.GetValue(instance, null);
      }
      catch (TargetInvocationException e)
      {
        throw e.InnerException;
      }
      throw new InvalidOperationException();
    }

    static void Set(object instance, Type type, string memberName, object value)
    {
      if (type == null)
        type = instance.GetType();

      MemberInfo mInfo = FindFieldOrProperty(type, memberName);
      try
      {
        FieldInfo fInfo = mInfo as FieldInfo;
        if (fInfo != null)
        {
          fInfo.SetValue(instance, value);
          return;
        }
        PropertyInfo pInfo = mInfo as PropertyInfo;
        if (pInfo != null)
        {
          pInfo.SetValue(instance, value, null);
          return;
        }
      }
      catch (TargetInvocationException e)
      {
        throw e.InnerException;
      }
      throw new InvalidOperationException();
    }

    /// <summary>
    /// At each level a field is checked before a property of the same name, and derived levels are
    /// checked before base ones; both static and instance members are found.
    /// </summary>
    static MemberInfo FindFieldOrProperty(Type type, string memberName)
    {
      while (type != typeof(object))
      {
        FieldInfo fInfo = type.GetField(memberName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
        if (fInfo != null)
          return fInfo;

        PropertyInfo pInfo = type.GetProperty(memberName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
        if (pInfo != null)
          return pInfo;

        type = type.BaseType;
      }
      throw new MissingMemberException(string.Format("The member '{0}' could not be found.", memberName));
    }
    #endregion
  }
}
