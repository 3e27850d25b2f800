/*
 * Classifies Mono.Cecil type references and renders them as text: it detects Nullable<T>, "simple"
 * scalar types, single-argument collections and IEnumerable<T> implementers, and produces default
 * values and display names. Nullable<T> is unwrapped first in IsSimpleType, CreateDefaultValue and
 * GetTypeName, so each treats T? like T. IsSingleItemCollection builds on IsSimpleType, and
 * AppendTypeList renders each argument through GetTypeName.
 */
using System;
using Mono.Cecil;
using ICSharpCode.Decompiler;
using System.Text;

namespace CecilTypeUtilities {
  internal static partial class TypeReferenceHelper {

    /// <summary>
    /// Any generic instance named System.Nullable`1 qualifies, whatever its argument.
    /// </summary>
    internal static bool IsWrapperType(TypeReference type) {
      // Nullable<ANY>
      return type.IsGenericInstance && type.Namespace == "System" && type.Name == "Nullable`1";
    }

    internal static bool IsSimpleType(TypeReference type) {
      // Recurses on the argument, so int? is simple but Nullable<SomeClass> is not.
      if (IsWrapperType(type))
        return IsSimpleType(((GenericInstanceType)type).GenericArguments[0]);

      return type.IsPrimitive || type.FullName == @"System.String" || type.FullName == @"System.DateTime"
        || type.FullName == @"System.DateTimeOffset" || type.FullName == @"System.TimeSpan"
        || type.FullName == @"System.Guid" || type.FullName == @"System.Decimal";
    }

    /// <summary>
    /// True for a listed single-argument generic collection, or an array, whose element type passes
    /// IsSimpleType (e.g. List&lt;Guid&gt; or DateTime?[]).
    /// </summary>
    internal static bool IsSingleItemCollection(TypeReference type) {
      if (type.IsGenericInstance && type.Namespace == "System.Collections.Generic") {
        GenericInstanceType git = (GenericInstanceType)type;
        if (git.HasGenericArguments && git.GenericArguments.Count == 1 && IsSimpleType(git.GenericArguments[0])) {
          if (type.Name == "ICollection`1" || type.Name == "IEnumerable`1" || type.Name == "IList`1"
            || type.Name == "List`1" || type.Name == "IQueryable`1" || type.Name == "IOrderedQueryable`1")
            return true;
        }
      }
      // T[]
      else if (type.IsArray) {
        TypeReference et = type.GetElementType();
        if (et != null && IsSimpleType(et))
          return true;
      }
      return false;
    }

    internal static bool ImplementsEnumerable(TypeReference type) {
      // Resolve can yield null when the defining assembly cannot be loaded, and the method then
      // answers false.
      TypeDefinition resolved = type.Resolve();
      if (resolved != null) {
        // A reference that is itself the IEnumerable<T> interface counts as implementing it.
        if (resolved.IsInterface && IsIEnumerable(type))
          return true;
        // Only interfaces listed on the resolved definition are checked; base types are not
        // walked.
        foreach (TypeReference tr in resolved.Interfaces)
          if (IsIEnumerable(tr))
            return true;
      }
      return false;
    }

    private static bool IsIEnumerable(TypeReference type) {
      return type.Name == "IEnumerable`1" && type.Namespace == "System.Collections.Generic";
    }

    /// <summary>
    /// Arrays give their element type, any generic instance its first argument
    /// (Dictionary&lt;K,V&gt; gives K), and anything else throws.
    /// </summary>
    internal static TypeReference GetElementOrArgType(TypeReference type) {
      if (type.IsArray)
        return type.GetElementType();
      if (type.IsGenericInstance)
        return ((GenericInstanceType)(type)).GenericArguments[0];
      throw new ArgumentException(String.Format(@"The type {0} is not a collection type!", type.FullName));
    }

    /// <summary>
    /// Nullable&lt;T&gt; is unwrapped, so int? yields 0 rather than null.
    /// </summary>
    internal static object CreateDefaultValue(TypeReference o) {
      if (IsWrapperType(o))
        return CreateDefaultValue(((GenericInstanceType)(o)).GenericArguments[0]);

      switch (o.MetadataType) {
        case MetadataType.Boolean:
          return false;
        case MetadataType.Byte:
          return Byte.MinValue;
        case MetadataType.Char:
          return Char.MinValue;
        case MetadataType.Double:
          return 0d;
        case MetadataType.Int16:
          return (short)0;
        case MetadataType.Int32:
          return 0;
        case MetadataType.Int64:
          return 0L;
        case MetadataType.SByte:
          return (sbyte)0;
        case MetadataType.Single:
          return 0f;
        // Strings default to String.Empty rather than null.
        case MetadataType.String:
          return String.Empty;
        case MetadataType.UInt16:
          return UInt16.MinValue;
        case MetadataType.UInt32:
          return UInt32.MinValue;
        case MetadataType.UInt64:
          return UInt64.MinValue;
        // These value types have no dedicated MetadataType in this switch, so they are matched by
        // full name.
        default: {
            if (o.FullName == @"System.Guid")
              return default(Guid);
            if (o.FullName == @"System.TimeSpan")
              return default(TimeSpan);
            if (o.FullName == @"System.DateTime")
              return default(DateTime);
            if (o.FullName == @"System.DateTimeOffset")
              return default(DateTimeOffset);
            if (o.FullName == @"System.Decimal")
              return Decimal.Zero;
          }
          break;
      }
      // Reached for every type not handled above, including enums and arbitrary classes.
      throw new NotSupportedException(String.Format(@"The type {0} is not a primitive type!", o.FullName));
    }

    internal static String GetTypeName(TypeReference o) {
      StringBuilder result = new StringBuilder();
      // Nullable<T> is written as the argument's name followed by "?".
      if (IsWrapperType(o)) {
        TypeReference ta = ((GenericInstanceType)o).GenericArguments[0];
        AppendTypeName(ta, result);
        result.Append("?");
      }
      else {
        AppendTypeName(o, result);
      }
      return result.ToString();
    }

    /// <summary>
    /// Nested types are prefixed by their declaring chain with "." instead of the metadata "/"
    /// separator.
    /// </summary>
    private static void GetFullName(TypeReference o, StringBuilder sb) {
      if (o.IsNested) {
        GetFullName(o.DeclaringType, sb);
        sb.Append(".");
      }
      else if (!String.IsNullOrEmpty(o.Namespace))
        sb.Append(o.Namespace).Append(".");
      String name = o.Name;
      // Cuts the two-character arity suffix, turning "List`1" into "List".
      if (o.IsGenericInstance || o.HasGenericParameters)
        name = name.Substring(0, name.Length - 2);
      sb.Append(name);
    }

    /// <summary>
    /// Writes nothing for an empty list; for arguments [Int32, Nullable&lt;Int32&gt;] the second
    /// item gets a trailing "?".
    /// </summary>
    private static void AppendTypeList(System.Collections.IList ai, StringBuilder sb) {
      if (ai.Count > 0) {
        sb.Append("<");
        sb.Append(GetTypeName((TypeReference)ai[0]));
        for (int i = 1; i < ai.Count; i++)
          sb.Append(", ").Append(GetTypeName((TypeReference)ai[i]));
        sb.Append(">");
      }
    }
  }
}
