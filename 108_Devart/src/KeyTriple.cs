/*
 * Immutable three-value key with value equality, so instances built from equal parts match as
 * dictionary or set keys. Equals and GetHashCode compare and hash each part through
 * EqualityComparer<T>.Default, which handles null parts. ToString prints the three parts in a
 * brace-wrapped name = value form.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

internal sealed class KeyTriple<T0, T1, T2>
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly T0 parentName;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly T1 uniqueKeyName;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly T2 fields;

  [DebuggerHidden]
  public KeyTriple(T0 ParentName, T1 UniqueKeyName, T2 Fields)
  {
    parentName = ParentName;
    uniqueKeyName = UniqueKeyName;
    fields = Fields;
  }

  public T0 ParentName
  {
    get
    {
      return parentName;
    }
  }

  public T1 UniqueKeyName
  {
    get
    {
      return uniqueKeyName;
    }
  }

  public T2 Fields
  {
    get
    {
      return fields;
    }
  }

  [DebuggerHidden]
  public override string ToString()
  {
    System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
    stringBuilder.Append("{ ");
    stringBuilder.Append("ParentName = ");
    stringBuilder.Append(this.parentName);
    stringBuilder.Append(", UniqueKeyName = ");
    stringBuilder.Append(this.uniqueKeyName);
    stringBuilder.Append(", Fields = ");
    stringBuilder.Append(this.fields);
    stringBuilder.Append(" }");
    return stringBuilder.ToString();
  }

  /// <summary>
  /// Returns false for null or for any object that is not exactly this KeyTriple type, since the
  /// class is sealed. Otherwise all three parts must compare equal in order.
  /// </summary>
  [DebuggerHidden]
  public override bool Equals(object value)
  {
    KeyTriple<T0, T1, T2> other = value as KeyTriple<T0, T1, T2>;
    return other != null
      && EqualityComparer<T0>.Default.Equals(this.parentName, other.parentName)
      && EqualityComparer<T1>.Default.Equals(this.uniqueKeyName, other.uniqueKeyName)
      && EqualityComparer<T2>.Default.Equals(this.fields, other.fields);
  }

  /// <summary>
  /// Multiply-and-add mix over the three part hashes in order, so swapping two parts of the same
  /// type usually changes the hash. Equal triples always produce the same hash, which keeps
  /// dictionary lookups consistent with Equals.
  /// </summary>
  [DebuggerHidden]
  public override int GetHashCode()
  {
    int hashCode = -1654413428;
    hashCode = -1521134295 * hashCode + EqualityComparer<T0>.Default.GetHashCode(this.parentName);
    hashCode = -1521134295 * hashCode + EqualityComparer<T1>.Default.GetHashCode(this.uniqueKeyName);
    hashCode = -1521134295 * hashCode + EqualityComparer<T2>.Default.GetHashCode(this.fields);
    return hashCode;
  }
}
