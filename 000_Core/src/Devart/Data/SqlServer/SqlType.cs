// Stand-in for the SQL Server data provider's type codes (Devart.Data.SqlServer.SqlType): the server's types, with the
// same values as the framework's SqlDbType.
using System.Data;

namespace Devart.Data.SqlServer
{
  public enum SqlType
  {
    BigInt = SqlDbType.BigInt,
    Binary = SqlDbType.Binary,
    Bit = SqlDbType.Bit,
    Char = SqlDbType.Char,
    DateTime = SqlDbType.DateTime,
    Decimal = SqlDbType.Decimal,
    Float = SqlDbType.Float,
    Image = SqlDbType.Image,
    Int = SqlDbType.Int,
    Money = SqlDbType.Money,
    NChar = SqlDbType.NChar,
    NText = SqlDbType.NText,
    NVarChar = SqlDbType.NVarChar,
    Real = SqlDbType.Real,
    UniqueIdentifier = SqlDbType.UniqueIdentifier,
    SmallDateTime = SqlDbType.SmallDateTime,
    SmallInt = SqlDbType.SmallInt,
    SmallMoney = SqlDbType.SmallMoney,
    Text = SqlDbType.Text,
    Timestamp = SqlDbType.Timestamp,
    TinyInt = SqlDbType.TinyInt,
    VarBinary = SqlDbType.VarBinary,
    VarChar = SqlDbType.VarChar,
    Variant = SqlDbType.Variant,
    Xml = SqlDbType.Xml,
    Udt = SqlDbType.Udt,
    Structured = SqlDbType.Structured,
    Date = SqlDbType.Date,
    Time = SqlDbType.Time,
    DateTime2 = SqlDbType.DateTime2,
    DateTimeOffset = SqlDbType.DateTimeOffset
  }
}
