using System;
using System.Data;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>A parameter of a stored procedure or function, with the value given for its runs.</summary>
  public abstract class DbParameter : DbObject, IDataParameter
  {
    public DbType DbType { get; set; }

    public ParameterDirection Direction { get; set; }

    public bool IsNullable { get; set; }

    public string ParameterName
    {
      get { return Name; }
      set { Name = value; }
    }

    public string SourceColumn { get; set; }

    public DataRowVersion SourceVersion { get; set; }

    public object Value { get; set; }
  }
}
