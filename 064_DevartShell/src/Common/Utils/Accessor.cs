/*
 * Reflection helpers that create objects, call methods and read or write fields and properties,
 * including non-public and static members, searching base types up to but not including object.
 * Each public overload only resolves a Type, from an assembly name, an assembly plus type name, or
 * an instance's runtime type, and then calls one core routine per operation. Exceptions thrown
 * inside the reflected member arrive wrapped in TargetInvocationException and are unwrapped. A
 * second group overwrites every field, or every public read/write property, with a value chosen by
 * GetForcedValueByTypeName to differ from the current one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Devart.Shell.Common.Utils
{
    public static class Accessor
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T CreateInstance<T>(string assemblyName, string typeName, params object[] parameters)
        {
            // Assembly.Load takes a display name and throws when the assembly cannot be loaded, so
            // a bad name never reaches the type lookup.
            Assembly assembly = Assembly.Load(assemblyName);
            return CreateInstance<T>(assembly, typeName, parameters);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T CreateInstance<T>(Assembly assembly, string typeName, params object[] parameters)
        {
            // Because throwOnError is true, an unknown or wrongly cased type name raises
            // TypeLoadException instead of yielding null.
            Type type = assembly.GetType(typeName, throwOnError: true, ignoreCase: false);
            return CreateInstance<T>(type, parameters);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T CreateInstance<T>(Type type, params object[] parameters)
        {
            // The constructor is matched by the runtime types of the arguments. With no arguments,
            // or a null array, the parameterless constructor is chosen.
            Type[] types = Type.EmptyTypes;
            if (parameters != null && parameters.Length != 0)
            {
                types = new Type[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                {
                    // A null argument is described as object, so only a parameter that accepts
                    // object matches it: (t, "a", null) looks for a constructor taking (string,
                    // object), and one taking (string, string) is not found.
                    types[i] = ((parameters[i] == null) ? typeof(object) : parameters[i].GetType());
                }
            }
            // NonPublic is included, so private and internal constructors can be used; a null
            // result means no match and is reported as MissingMethodException.
            var ci = type.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, types, null);
            if (ci == null)
            {
                throw new MissingMethodException("The constructor could not be found.");
            }
            try
            {
                return (T)ci.Invoke(parameters);
            }
            catch (TargetInvocationException tex)
            {
                // Unwrapping hands the caller the exception the constructor itself threw.
                throw tex.InnerException;
            }
        }
        /*
         * Invoke
         */
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T Invoke<T>(object instance, string methodName, params object[] parameters)
        {
            return InvokeInternal<T>(instance, null, methodName, null, parameters);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T Invoke<T>(Type type, string methodName, params object[] parameters)
        {
            return InvokeInternal<T>(null, type, methodName, null, parameters);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T Invoke<T>(Assembly assembly, string typeName, string methodName, params object[] parameters)
        {
            Type type = assembly.GetType(typeName, throwOnError: true, ignoreCase: false);
            return InvokeInternal<T>(null, type, methodName, null, parameters);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InvokeVoid(object instance, string methodName, params object[] parameters)
        {
            InvokeInternal<object>(instance, null, methodName, null, parameters);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InvokeVoid(Type type, string methodName, params object[] parameters)
        {
            InvokeInternal<object>(null, type, methodName, null, parameters);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T InvokeGeneric<T>(object instance, string methodName, Type[] types, params object[] parameters)
        {
            return InvokeInternal<T>(instance, null, methodName, types, parameters);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static T InvokeInternal<T>(object instance, Type type, string methodName, Type[] types, params object[] parameters)
        {
            // Without a type, the instance's runtime type is searched; static calls pass a null
            // instance together with an explicit type.
            if (type == null)
            {
                type = instance.GetType();
            }
            // Each level is scanned before its base type. GetMethods already returns inherited
            // public instance methods, so climbing the chain matters for private members of base
            // classes. Passing typeof(object) skips the loop and always fails.
            while (type != typeof(object))
            {
                var methods = type.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);
                foreach (MethodInfo method in methods)
                {
                    if (method.Name != methodName)
                    {
                        continue;
                    }
                    MethodInfo m2 = method;
                    // Type arguments are applied only when given; a generic method found without
                    // them stays open.
                    if (method.IsGenericMethod && (types != null))
                    {
                        m2 = method.MakeGenericMethod(types);
                    }
                    // Overloads are filtered first by argument count and then by argument types;
                    // the first method in reflection order that passes both checks is invoked.
                    ParameterInfo[] ps = m2.GetParameters();
                    int pc1 = ((ps == null) ? 0 : ps.Length);
                    int pc2 = ((parameters == null) ? 0 : parameters.Length);
                    if (pc1 != pc2)
                    {
                        continue;
                    }
                    bool isSameTypes = true;
                    for (int i = 0; i < pc1; i++)
                    {
                        // A null argument matches any parameter, so when nulls are passed, the
                        // choice between overloads with the same count depends on reflection
                        // order.
                        if (parameters[i] == null)
                        {
                            continue;
                        }
                        Type argType = ps[i].ParameterType;
                        Type type2 = parameters[i].GetType();
                        // A parameter accepts an argument of its exact type or of any assignable
                        // type. There is no numeric widening, so a boxed int does not match a long
                        // parameter.
                        if (argType != type2 && !argType.IsAssignableFrom(type2))
                        {
                            // For ref and out parameters, ParameterType is the by-ref type, whose
                            // FullName ends in '&', e.g. System.Int32& against System.Int32;
                            // trimming the '&' lets the plain value match. MethodBase.Invoke
                            // writes ref and out results back into the parameters array.
                            if (argType.IsByRef)
                            {
                                if (argType.FullName.TrimEnd('&') == type2.FullName)
                                {
                                    continue;
                                }
                                isSameTypes = false;
                                break;
                            }
                            isSameTypes = false;
                            break;
                        }
                    }
                    if (!isSameTypes)
                    {
                        continue;
                    }
                    try
                    {
                        // The result is cast to T. InvokeVoid uses object, so any return value, or
                        // null from a void method, is accepted and then discarded.
                        return (T)m2.Invoke(instance, parameters);
                    }
                    catch (TargetInvocationException tex)
                    {
                        throw tex.InnerException;
                    }
                }
                type = type.BaseType;
            }
            // Reached only after every level up to object has been searched without a match.
            throw new MissingMethodException($"The method '{methodName}' could not be found.");
        }
        /*
         * Get
         */
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T Get<T>(object instance, string memberName)
        {
            return GetInternal<T>(instance, null, memberName);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T Get<T>(Type type, string memberName)
        {
            return GetInternal<T>(null, type, memberName);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T Get<T>(Assembly assembly, string typeName, string memberName)
        {
            Type type = assembly.GetType(typeName, throwOnError: true, ignoreCase: false);
            return GetInternal<T>(null, type, memberName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static MemberInfo GetMemberByName(Type type, string memberName)
        {
            // At each level a field of that name is tried before a property, so a field wins when
            // both exist; climbing the chain finds private members declared on base types.
            while (type != typeof(object))
            {
                FieldInfo field = type.GetField(memberName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null)
                {
                    return field;
                }
                PropertyInfo prop = type.GetProperty(memberName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (prop != null)
                {
                    return prop;
                }
                type = type.BaseType;
            }
            throw new MissingMemberException(string.Format("The member '{0}' could not be found.", memberName));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static T GetInternal<T>(object instance, Type type, string memberName)
        {
            // Static members are read by passing a null instance and an explicit type.
            if (type == null)
            {
                type = instance.GetType();
            }
            MemberInfo member = GetMemberByName(type, memberName);
            FieldInfo field = member as FieldInfo;
            try
            {
                if (field != null)
                {
                    // GetValue receives the instance, which is null for static fields; a property
                    // getter that throws arrives wrapped and is unwrapped below.
                    return (T)field.GetValue(instance);
                }
                var prop = member as PropertyInfo;
                if (prop != null)
                {
                    return (T)prop.GetValue(instance, null);
                }
            }
            catch (TargetInvocationException tex)
            {
                throw tex.InnerException;
            }
            throw new InvalidOperationException();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Set(object instance, string memberName, object value)
        {
            Set(instance, null, memberName, value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Set(Type type, string memberName, object value)
        {
            Set(null, type, memberName, value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Set(Assembly assembly, string typeName, string memberName, object value)
        {
            Type type = assembly.GetType(typeName, throwOnError: true, ignoreCase: false);
            Set(null, type, memberName, value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Set(object instance, Type type, string memberName, object value)
        {
            // The other Set overloads all end here. When type is null the instance's runtime type
            // is used, and a static member is set by passing a type and a null instance.
            if (type == null)
            {
                type = instance.GetType();
            }
            MemberInfo member = GetMemberByName(type, memberName);
            try
            {
                FieldInfo field = member as FieldInfo;
                if (field != null)
                {
                    field.SetValue(instance, value);
                    return;
                }
                var prop = member as PropertyInfo;
                if (prop != null)
                {
                    prop.SetValue(instance, value, null);
                    return;
                }
            }
            catch (TargetInvocationException tex)
            {
                throw tex.InnerException;
            }
            throw new InvalidOperationException();
        }
        /*
         * Other methods
         */
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ChangeObjectFieldValues<T>(T obj)
        {
            // With no callback and an empty exception list, fields of types that
            // GetForcedValueByTypeName does not know are left unchanged.
            ChangeObjectFieldValues(obj, null, new string[0]);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ChangeObjectFieldValues<T>(T obj, SpecificTypeChecking specificTypeCheckingMethod, params string[] excepts)
        {
            // Fields come from every level of the hierarchy, public or not, so private fields of
            // base classes are changed too.
            FieldInfo[] fields = GetFields(obj);
            foreach (FieldInfo field in fields)
            {
                // excepts is matched against exact field names; a name that occurs on two levels
                // is skipped on both.
                if ((excepts == null) || (Array.IndexOf(excepts, field.Name) == -1))
                {
                    object fieldValue = field.GetValue(obj);
                    Type type2 = field.FieldType;
                    // Nullable<T> has the Name "Nullable`1", so the underlying type is used
                    // instead; a null int? therefore becomes 1.
                    if (type2.Name.StartsWith("Nullable"))
                    {
                        type2 = Nullable.GetUnderlyingType(field.FieldType);
                    }
                    object newValue = GetForcedValueByTypeName(type2, fieldValue);
                    // A null result means no value is known for the type; the callback, if given,
                    // then handles the field, e.g. an enum or a class.
                    if ((newValue == null) && (specificTypeCheckingMethod != null))
                    {
                        specificTypeCheckingMethod(field);
                    }
                    else if (newValue != null)
                    {
                        field.SetValue(obj, newValue);
                    }
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ChangeObjectPropertyValues<T>(T obj, SpecificTypeCheckingProperty specificTypeCheckingMethod, params string[] excepts)
        {
            // Only public instance properties with both a public getter and a public setter are
            // processed.
            PropertyInfo[] properties = ((IEnumerable<PropertyInfo>)obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)).Where((p) => p.CanRead && p.CanWrite).Where((p) => p.GetGetMethod(true).IsPublic).Where((p) => p.GetSetMethod(true).IsPublic).ToArray();
            foreach (PropertyInfo property in properties)
            {
                if ((excepts == null) || (Array.IndexOf(excepts, property.Name) == -1))
                {
                    object propValue = property.GetValue(obj, null);
                    Type type2 = property.PropertyType;
                    if (type2.Name.StartsWith("Nullable"))
                    {
                        type2 = Nullable.GetUnderlyingType(property.PropertyType);
                    }
                    object newValue = GetForcedValueByTypeName(type2, propValue);
                    if ((newValue == null) && (specificTypeCheckingMethod != null))
                    {
                        specificTypeCheckingMethod(property);
                    }
                    else
                    {
                        // Unlike the field version, a null result with no callback is still
                        // written, so a property of an unknown reference type is set to null.
                        property.SetValue(obj, newValue, null);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a value that differs from oldValue for the listed type names, or null for any
        /// other type; the match is on Type.Name alone.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static object GetForcedValueByTypeName(Type type, object oldValue)
        {
            switch (type.Name)
            {
                case "Byte":
                case "Int16":
                case "Int32":
                case "Int64":
                case "SByte":
                case "UInt16":
                case "UInt32":
                case "UInt64":
                    {
                        // oldValue is compared as a decimal, so 0 is recognised for every integer
                        // type.
                        int num = ((oldValue != null) && (Convert.ToDecimal(oldValue) != 0m)) ? 0 : 1;
                        // ChangeType gives the boxed value the field's exact integer type, which
                        // SetValue needs for types such as Byte: 0 or null becomes 1, and 7
                        // becomes 0.
                        return Convert.ChangeType(num, type);
                    }
                case "Char":
                    // Toggles between 'a' and 'b'; any other character becomes 'a'.
                    return ((oldValue == null) || (((char)oldValue) == 'a')) ? 'b' : 'a';
                case "Decimal":
                    // Zero in any scale, or null, gives 0.1; anything else gives 0.
                    return ((oldValue == null) || oldValue.Equals(0.0m)) ? 0.1m : 0.0m;
                case "Double":
                case "Single":
                    // The same toggle as Decimal, converted to float for Single: 0 or null gives
                    // 0.1, and 2.5 gives 0.
                    return Convert.ChangeType(((oldValue == null) || Convert.ToDouble(oldValue).Equals(0d)) ? 0.1 : 0d, type);
                case "DateTime":
                    // Always the same fixed date, whatever oldValue holds.
                    return new DateTime(0x7d9, 8, 0x1b);
                case "String":
                case "Object":
                    {
                        string str;
                        // For an Object field a current value that is not a string is treated as
                        // different from "clone test".
                        if ((oldValue != null) && ((oldValue as string) != "clone test"))
                        {
                            str = "clone test";
                        }
                        else
                        {
                            str = "hello world";
                        }
                        return str;
                    }
                case "Guid":
                    // A fresh Guid on each call.
                    return Guid.NewGuid();
                case "Boolean":
                    // A null bool? becomes true.
                    return (oldValue == null) || !((bool)oldValue);
            }
            // Enums, arrays, structs and other classes fall through to here.
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FieldInfo GetField(object obj, string name, bool namePart)
        {
            // Fields are searched derived type first. The first exact match wins, or with namePart
            // the first name containing name, e.g. "count" matches "_count". Returns null when
            // nothing matches.
            FieldInfo[] fieldInfos = GetFields(obj);
            // GetFields returns null when obj is a plain object, since its loop never runs.
            if (fieldInfos != null)
            {
                foreach (FieldInfo fieldInfo in fieldInfos)
                {
                    if ((fieldInfo.Name == name) || (namePart && fieldInfo.Name.Contains(name)))
                    {
                        return fieldInfo;
                    }
                }
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FieldInfo[] GetFields<T>(T obj)
        {
            // Walks from the runtime type up to object. DeclaredOnly takes only each level's own
            // fields, so inherited ones are not repeated and private base fields are still
            // included.
            Type type = obj.GetType();
            FieldInfo[] fis = null;
            while (type != typeof(object))
            {
                var fia = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                // The first level's array is used directly and later levels are appended, giving
                // derived-first order.
                if (fis == null)
                {
                    fis = fia;
                }
                else
                {
                    int l = fis.Length;
                    Array.Resize(ref fis, l + fia.Length);
                    fia.CopyTo(fis, l);
                }
                type = type.BaseType;
            }
            return fis;
        }

        /// <summary>
        /// Callbacks for members that GetForcedValueByTypeName has no value for.
        /// </summary>
        public delegate void SpecificTypeChecking(FieldInfo field);

        public delegate void SpecificTypeCheckingProperty(PropertyInfo field);
    }
}
