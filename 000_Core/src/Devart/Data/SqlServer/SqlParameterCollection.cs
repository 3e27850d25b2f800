// The SQL Server data provider's parameter list (Devart.Data.SqlServer.SqlParameterCollection), which no part of the
// tree holds: the parameters of a SqlCommand, found by name with or without their '@'.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

namespace Devart.Data.SqlServer
{
  public class SqlParameterCollection : DbParameterCollection
  {
    private readonly List<SqlParameter> items = new List<SqlParameter>();

    public override int Count { get { return items.Count; } }
    public override object SyncRoot { get { return ((ICollection)items).SyncRoot; } }
    public new SqlParameter this[int index] { get { return items[index]; } set { items[index] = value; } }

    public override int Add(object value) { items.Add((SqlParameter)value); return items.Count - 1; }
    public override void AddRange(Array values) { foreach (object value in values) Add(value); }
    public override void Clear() { items.Clear(); }
    public override bool Contains(object value) { return items.Contains(value as SqlParameter); }
    public override bool Contains(string value) { return IndexOf(value) >= 0; }
    public override void CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }
    public override IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    public override int IndexOf(object value) { return items.IndexOf(value as SqlParameter); }

    public override int IndexOf(string parameterName)
    {
      string name = (parameterName ?? string.Empty).TrimStart('@');
      return items.FindIndex(p => string.Equals((p.ParameterName ?? string.Empty).TrimStart('@'), name, StringComparison.OrdinalIgnoreCase));
    }

    public override void Insert(int index, object value) { items.Insert(index, (SqlParameter)value); }
    public override void Remove(object value) { items.Remove((SqlParameter)value); }
    public override void RemoveAt(int index) { items.RemoveAt(index); }
    public override void RemoveAt(string parameterName) { items.RemoveAt(IndexOf(parameterName)); }
    protected override DbParameter GetParameter(int index) { return items[index]; }
    protected override DbParameter GetParameter(string parameterName) { return items[IndexOf(parameterName)]; }
    protected override void SetParameter(int index, DbParameter value) { items[index] = (SqlParameter)value; }
    protected override void SetParameter(string parameterName, DbParameter value) { items[IndexOf(parameterName)] = (SqlParameter)value; }
  }
}
