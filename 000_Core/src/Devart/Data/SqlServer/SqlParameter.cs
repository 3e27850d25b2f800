// Stand-in for the SQL Server data provider's parameter (Devart.Data.SqlServer.SqlParameter): a parameter that hands its
// settings to the framework's System.Data.SqlClient.SqlParameter.
using System.Data;
using System.Data.Common;

namespace Devart.Data.SqlServer
{
  public class SqlParameter : DbParameter
  {
    private readonly System.Data.SqlClient.SqlParameter parameter = new System.Data.SqlClient.SqlParameter();

    public SqlParameter()
    {
    }

    public SqlType SqlType { get { return (SqlType)parameter.SqlDbType; } set { parameter.SqlDbType = (SqlDbType)value; } }

    public string UdtTypeName { get { return parameter.UdtTypeName; } set { parameter.UdtTypeName = value; } }

    public string TypeName { get { return parameter.TypeName; } set { parameter.TypeName = value; } }

    public override DbType DbType { get { return parameter.DbType; } set { parameter.DbType = value; } }

    public override ParameterDirection Direction { get { return parameter.Direction; } set { parameter.Direction = value; } }

    public override bool IsNullable { get { return parameter.IsNullable; } set { parameter.IsNullable = value; } }

    public override string ParameterName { get { return parameter.ParameterName; } set { parameter.ParameterName = value; } }

    public override int Size { get { return parameter.Size; } set { parameter.Size = value; } }

    public override string SourceColumn { get { return parameter.SourceColumn; } set { parameter.SourceColumn = value; } }

    public override bool SourceColumnNullMapping { get { return parameter.SourceColumnNullMapping; } set { parameter.SourceColumnNullMapping = value; } }

    public override object Value { get { return parameter.Value; } set { parameter.Value = value; } }

    /// <summary>A copy of this parameter as the framework's client takes it.</summary>
    internal System.Data.SqlClient.SqlParameter ToSqlClient()
    {
      return (System.Data.SqlClient.SqlParameter)((System.ICloneable)parameter).Clone();
    }

    public SqlParameter Clone()
    {
      var copy = new SqlParameter();
      copy.parameter.SqlDbType = parameter.SqlDbType;
      copy.ParameterName = ParameterName; copy.Direction = Direction; copy.Size = Size; copy.Value = Value;
      copy.IsNullable = IsNullable; copy.SourceColumn = SourceColumn; copy.UdtTypeName = UdtTypeName; copy.TypeName = TypeName;
      return copy;
    }

    public override void ResetDbType()
    {
      parameter.ResetDbType();
    }
  }
}
