/*
 * Byte-sized, alphabetical list of SQL type names, so values run in declaration order from Bigint
 * at 0 to Varchar at 23.
 */
namespace Devart.SytaTor.Compare
{
  public enum SqlVariantType : byte
  {
    Bigint,
    Binary,
    Bit,
    Char,
    Date,
    Datetime,
    Datetime2,
    Datetimeoffset,
    Decimal,
    Float,
    Int,
    Money,
    Nchar,
    Numeric,
    Nvarchar,
    Real,
    Smalldatetime,
    Smallint,
    Smallmoney,
    Time,
    Tinyint,
    Uniqueidentifier,
    Varbinary,
    Varchar
  }
}
