// Stand-in for the Delphi for .NET runtime (Borland.Delphi): the unit and alias attributes its compiler writes, the
// metaclass (class reference) that a Delphi class gets beside it, TObject's helpers, and the System unit's finalization list.
using System;
using System.Collections.Generic;
using System.Reflection;

// The studio's Delphi classes override the framework's protected internal members, as Delphi for .NET units in one package did.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Studio")]

namespace Borland.Delphi
{
  [AttributeUsage(AttributeTargets.All)]
  public sealed class TUnitNameAttribute : Attribute
  {
    public TUnitNameAttribute(string unitName) { UnitName = unitName; }
    public string UnitName { get; }
  }

  [AttributeUsage(AttributeTargets.Method)]
  public sealed class TMethodAttribute : Attribute
  {
    public TMethodAttribute(int kind) { Kind = kind; }
    public int Kind { get; }
  }

  [AttributeUsage(AttributeTargets.All)]
  public sealed class TAliasTypeAttribute : Attribute
  {
    public TAliasTypeAttribute(Type aliasType) { AliasType = aliasType; }
    public Type AliasType { get; }
  }

  /// <summary>A four-byte Delphi boolean (zero is false).</summary>
  public struct LongBool
  {
    private int FValue;
    public static implicit operator bool(LongBool value) => value.FValue != 0;
    public static implicit operator LongBool(bool value) => new LongBool { FValue = value ? -1 : 0 };
  }

  public delegate void _FinalizeHandler();

  /// <summary>
  /// A class reference (TClass): the class it stands for and its parent's reference. Each Delphi class keeps
  /// one as a singleton in its nested metaclass; <see cref="ClassOf"/> makes one for any other type.
  /// </summary>
  public class __na21253d601aa31a4612b438b
  {
    protected RuntimeTypeHandle FInstanceTypeHandle;
    protected __na21253d601aa31a4612b438b FClassParent;
    private static readonly Dictionary<Type, __na21253d601aa31a4612b438b> References = new Dictionary<Type, __na21253d601aa31a4612b438b>();

    public Type InstanceType => Type.GetTypeFromHandle(FInstanceTypeHandle);

    public __na21253d601aa31a4612b438b ClassParent =>
      FClassParent ?? (InstanceType.BaseType == null ? null : ClassOf(InstanceType.BaseType));

    /// <summary>Delphi's virtual constructor call through a class reference: a new instance of the class.</summary>
    public object Create(params object[] args)
    {
      try
      {
        return Activator.CreateInstance(InstanceType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
      }
      catch (TargetInvocationException e) when (e.InnerException != null)
      {
        throw e.InnerException;
      }
    }

    public static __na21253d601aa31a4612b438b ClassOf(Type type)
    {
      lock (References)
      {
        if (!References.TryGetValue(type, out var reference))
          References[type] = reference = new __na21253d601aa31a4612b438b { FInstanceTypeHandle = type.TypeHandle };
        return reference;
      }
    }
  }

  /// <summary>TObject's methods, for classes that the compiler did not derive from a Delphi base.</summary>
  public static class TObjectHelper
  {
    private const BindingFlags AnyMember = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase;

    public static void Free(object instance) => (instance as IDisposable)?.Dispose();

    public static __na21253d601aa31a4612b438b ClassType(object instance) => __na21253d601aa31a4612b438b.ClassOf(instance.GetType());

    public static string ClassName(__na21253d601aa31a4612b438b cls) => cls.InstanceType.Name;

    public static bool ClassNameIs(__na21253d601aa31a4612b438b cls, string name) =>
      string.Equals(ClassName(cls), name, StringComparison.OrdinalIgnoreCase);

    public static __na21253d601aa31a4612b438b ClassParent(__na21253d601aa31a4612b438b cls) => cls.ClassParent;

    public static Type ClassInfo(__na21253d601aa31a4612b438b cls) => cls.InstanceType;

    public static bool InheritsFrom(__na21253d601aa31a4612b438b cls, __na21253d601aa31a4612b438b ancestor) =>
      ancestor != null && ancestor.InstanceType.IsAssignableFrom(cls.InstanceType);

    public static MemberInfo MethodAddress(__na21253d601aa31a4612b438b cls, string name) => cls.InstanceType.GetMethod(name, AnyMember);

    public static string MethodName(__na21253d601aa31a4612b438b cls, MemberInfo code) => code?.Name ?? "";

    public static object FieldAddress(object instance, string name) => instance.GetType().GetField(name, AnyMember)?.GetValue(instance);

    /// <summary>Hands a message to the instance's message method; Delphi for .NET classes written in C# declare none, so nothing is called.</summary>
    public static void Dispatch(object instance, ref object message)
    {
    }
  }
}

namespace Borland.Delphi.Classes
{
  /// <summary>The class reference type (Delphi's TClass).</summary>
  public class TClass : Borland.Delphi.__na21253d601aa31a4612b438b
  {
  }
}

namespace Borland.Delphi.Units
{
  /// <summary>The System unit: the finalization sections of the units, run when the process ends.</summary>
  public sealed class System
  {
    private static readonly global::System.Collections.Generic.List<Borland.Delphi._FinalizeHandler> Finalizers = new global::System.Collections.Generic.List<Borland.Delphi._FinalizeHandler>();

    static System()
    {
      global::System.AppDomain.CurrentDomain.ProcessExit += (sender, e) =>
      {
        for (int i = Finalizers.Count - 1; i >= 0; i--)
          Finalizers[i]();
      };
    }

    /// <summary>Adds a unit's finalization; they run in the reverse order of their units' initialization.</summary>
    public static void __na72c6c8fc57917a5275fac75(Borland.Delphi._FinalizeHandler handler) => Finalizers.Add(handler);
  }
}
