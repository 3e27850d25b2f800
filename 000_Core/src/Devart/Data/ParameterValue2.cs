using System.Data;
using Devart.Data.Expressions;

namespace Devart.Data
{
  /// <summary>
  /// A named, typed parameter value of a ParameterCollection (the values a shim command's
  /// statements are bound with). Its SQL type follows its DbType.
  /// </summary>
  internal sealed class ParameterValue2 : IParameter
  {
    private readonly string name;

    internal ParameterValue2(string name, DbType dbType, object value)
    {
      this.name = name;
      DbType = dbType;
      Value = value;
    }

    public string Name
    {
      get { return name; }
    }

    public DbType DbType { get; set; }

    public SqlDataType SqlDataType
    {
      get { return TypeMapper.ToSqlDataType(DbType); }
    }

    public object Value { get; set; }

    public override string ToString()
    {
      return name + " = " + (Value ?? "null");
    }
  }
}
