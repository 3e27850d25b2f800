using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Immutable three-part key. Equality and hash cover all three parts, so it can serve as a
/// dictionary key.
/// </summary>
internal sealed class KeyNameTuple<T0,T1,T2>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T0 _v0;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T1 _v1;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T2 _v2;
    
    [DebuggerHidden]
    public KeyNameTuple(T0 value_0, T1 value_1, T2 value_2)
    {
        _v0 = value_0;
        _v1 = value_1;
        _v2 = value_2;
    }
    
    public T0 ParentName
    {
        get { return _v0; }
    }
    public T1 UniqueKeyName
    {
        get { return _v1; }
    }
    public T2 Fields
    {
        get { return _v2; }
    }
    [DebuggerHidden]
    public override string ToString()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append("{ ParentName = ");
        sb.Append(_v0);
        sb.Append(", UniqueKeyName = ");
        sb.Append(_v1);
        sb.Append(", Fields = ");
        sb.Append(_v2);
        sb.Append(" }");
        return sb.ToString();
    }
    [DebuggerHidden]
    public override bool Equals(object value)
    {
        // The as cast yields null both for other types and for null, so only the same closed
        // generic type can compare equal.
        KeyNameTuple<T0, T1, T2> vt = value as KeyNameTuple<T0, T1, T2>;
        if (vt == null) return false;
        return EqualityComparer<T0>.Default.Equals(_v0, vt._v0) && EqualityComparer<T1>.Default.Equals(_v1, vt._v1) && EqualityComparer<T2>.Default.Equals(_v2, vt._v2);
    }
    [DebuggerHidden]
    public override int GetHashCode()
    {
        // The combination is order-sensitive, so swapping the ParentName and UniqueKeyName values
        // generally changes the hash. Null parts hash as 0 through the default comparer. The
        // multiplications rely on wrapping overflow and would throw in a checked context.
        int hash = -1654413428;
        hash = -1521134295 * hash + EqualityComparer<T0>.Default.GetHashCode(_v0);
        hash = -1521134295 * hash + EqualityComparer<T1>.Default.GetHashCode(_v1);
        hash = -1521134295 * hash + EqualityComparer<T2>.Default.GetHashCode(_v2);
        return hash;
    }
}
