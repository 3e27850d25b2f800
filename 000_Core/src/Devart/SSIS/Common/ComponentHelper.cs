using System.Data;
using System.Drawing;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Devart.SSIS.Common
{
  /// <summary>
  /// The helper base that 083's Db2ComponentHelper derives from: ComponentHelperBase (the one the
  /// built source and connection manager ask) under the names Db2ComponentHelper overrides.
  /// </summary>
  internal abstract class ComponentHelper : ComponentHelperBase
  {
    public const string UnsupportedTypeErrorMessage = UnsupportedTypeMessage;

    public abstract string GetShortName();
    public abstract string GetConnectionDescription();
    public abstract int GetTimeoutSeconds();
    public abstract void MapColumnType(out string dtsColumn, out DataType dtsType, out int dtsLength, out int dtsScale, out int dtsPrecision, out int dtsCodepage, DataRow schemaRow);
    public abstract string QuoteName(string obj);
    public abstract string UnquoteName(string obj);
    public abstract string[] GetObjectNames(IDbConnection connection);
    public abstract string GetComponentName();
    public abstract string GetComponentGroupName();
    public abstract Icon GetConnectionIcon();

    public override string GetConnectionCaption() { return GetConnectionDescription(); }
    public override int GetCommandTimeout() { return GetTimeoutSeconds(); }
    public override void MapColumnMetadata(out string externalColumnName, out DataType SSISType, out int length, out int scale, out int precision, out int codepage, DataRow columnRecord)
    {
      MapColumnType(out externalColumnName, out SSISType, out length, out scale, out precision, out codepage, columnRecord);
    }
    public override string QuoteIdentifier(string nonQuotedName) { return QuoteName(nonQuotedName); }
    public override string UnquoteIdentifier(string quotedName) { return UnquoteName(quotedName); }
    public override string[] GetTableNames(IDbConnection conn) { return GetObjectNames(conn); }
    public override string GetDtsTag() { return GetComponentName(); }
    public override string GetComponentCategory() { return GetComponentGroupName(); }
    public override string GetDatabaseName() { return GetShortName(); }
    public override Icon GetConnectionManagerIcon() { return GetConnectionIcon(); }
  }
}
