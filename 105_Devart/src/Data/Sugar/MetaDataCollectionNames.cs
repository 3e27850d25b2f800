/*
 * Holds the names of the metadata collections as string constants, and maps each Sugar native
 * field type to an ADO.NET DbType. SugarTypeMapper is stateless: a single switch that returns a
 * DbType or throws NotSupportedException for any value it does not list.
 */
using System;
using System.Data;
using System.Data.Common;
using Devart.Common;
using Devart.Data;
using System.IO;

namespace Devart.Data.Sugar
{
  /// <summary>
  /// Names come in pairs, a collection and its Columns variant, for indexes and for each key kind;
  /// Tables and Columns stand alone.
  /// </summary>
  internal class MetaDataCollectionNames
  {
    public const string TablesCollection = "Tables";
    public const string ColumnsCollection = "Columns";
    public const string IndexesCollection = "Indexes";
    public const string IndexColumnsCollection = "IndexColumns";
    public const string PrimaryKeysCollection = "PrimaryKeys";
    public const string PrimaryKeyColumnsCollection = "PrimaryKeyColumns";
    public const string UniqueKeysCollection = "UniqueKeys";
    public const string UniqueKeyColumnsCollection = "UniqueKeyColumns";
    public const string ForeignKeysCollection = "ForeignKeys";
    public const string ForeignKeyColumnsCollection = "ForeignKeyColumns";

    public MetaDataCollectionNames()
    {
    }
  }

    internal static class SugarTypeMapper
    {
      /// <summary>
      /// Groups many text-like and lookup types under DbType.String. Only the listed types are
      /// accepted, so a new SugarNativeType member needs its own case or it reaches the default
      /// throw.
      /// </summary>
      internal static DbType ToDbType(SugarNativeType nativeType)
      {
        switch (nativeType)
        {
          // None and Default also fall into the string group, so an unset or default type reads as
          // text rather than failing.
          case SugarNativeType.None:
          case SugarNativeType.AssignedUserName:
          case SugarNativeType.Char:
          case SugarNativeType.VarChar:
          case SugarNativeType.Text:
          case SugarNativeType.LongText:
          case SugarNativeType.Html:
          case SugarNativeType.Json:
          case SugarNativeType.Email:
          case SugarNativeType.Enum:
          case SugarNativeType.MultiEnum:
          case SugarNativeType.RadioEnum:
          case SugarNativeType.Image:
          case SugarNativeType.link:
          case SugarNativeType.Name:
          case SugarNativeType.FullName:
          case SugarNativeType.Phone:
          case SugarNativeType.Relate:
          case SugarNativeType.TeamList:
          case SugarNativeType.Url:
          case SugarNativeType.Password:
          case SugarNativeType.CurrencyId:
          case SugarNativeType.File:
          case SugarNativeType.ParentType:
          case SugarNativeType.Parent:
          case SugarNativeType.PricingFormula:
          case SugarNativeType.String:
          case SugarNativeType.Timeperiod:
          case SugarNativeType.Time:
          case SugarNativeType.Function:
          case SugarNativeType.Encrypt:
          case SugarNativeType.UserName:
          case SugarNativeType.ModifiedUserName:
          case SugarNativeType.Default:
          case SugarNativeType.IFrame:
          case SugarNativeType.DownloadLink:
          case SugarNativeType.Collection:
          case SugarNativeType.Tag:
          case SugarNativeType.TextArea:
            return DbType.String;

          case SugarNativeType.Boolean:
            return DbType.Boolean;
          case SugarNativeType.Date:
            return DbType.Date;
          case SugarNativeType.DateTime:
            return DbType.DateTime;
          // DateTimeCombo is treated the same as DateTime.
          case SugarNativeType.DateTimeCombo:
            return DbType.DateTime;
          // Id maps to String, not to a GUID or integer type.
          case SugarNativeType.Id:
            return DbType.String;

          case SugarNativeType.Int:
          case SugarNativeType.Integer:
            return DbType.Int32;
          // ULong is mapped to the signed Int64, the same as Long.
          case SugarNativeType.Long:
          case SugarNativeType.ULong:
            return DbType.Int64;

          // Float maps to the 4-byte Single, while Discount gets Double, and Decimal and Currency
          // get Decimal.
          case SugarNativeType.Float:
            return DbType.Single;
          case SugarNativeType.Discount:
            return DbType.Double;
          case SugarNativeType.Decimal:
          case SugarNativeType.Currency:
            return DbType.Decimal;

          // Any value not listed above ends here, including numeric values outside the enum's
          // members.
          default:
            throw new NotSupportedException(String.Format("Unexpected Native Sugar type '{0}'.", nativeType));
        }
      }
    }
}
