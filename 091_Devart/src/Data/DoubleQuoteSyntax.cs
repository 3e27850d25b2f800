/*
 * Command-builder syntax that quotes identifiers with double quotes, fixes catalog and schema
 * separators at a dot, and names parameters "p" plus the ordinal, with a colon placeholder.
 * Catalog and schema names are reported as unsupported and their setters do nothing, while setting
 * a separator throws. ExecuteWithClearedParameters runs a command with its parameter list emptied,
 * bracketed by d(true) and d(false).
 */
using System;
using System.Globalization;
using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1560838;

namespace Devart.Data
{
  internal abstract class DoubleQuoteSyntax : CommandBuilderBase
  {
    public DoubleQuoteSyntax()
    {
      // Prefix and suffix are both the first character from GetQuoteCharacters, so an identifier
      // is wrapped as "Name".
      base.QuotePrefix = GetQuoteCharacters()[0].ToString();
      base.QuoteSuffix = GetQuoteCharacters()[0].ToString();
      // CompareRowVersion is the default; a value set later is read back through ConflictOption.
      base.ConflictOption = System.Data.ConflictOption.CompareRowVersion;
    }

    public override string CatalogSeparator
    {
      get { return "."; }
      set { throw new InvalidOperationException(ResourceMessages.a("CatalogSeparatorNotSupported")); }
    }

    public override string SchemaSeparator
    {
      get { return "."; }
      set { throw new InvalidOperationException(ResourceMessages.a("SchemaSeparatorNotSupported")); }
    }

    public override System.Data.Common.CatalogLocation CatalogLocation
    {
      get { return base.CatalogLocation; }
      set { }
    }

    public override bool GetSupportsCatalogName()
    {
      return false;
    }

    public override void SetSupportsCatalogName(bool value)
    {
    }

    public override bool GetSupportsSchemaName()
    {
      return false;
    }

    public override void SetSupportsSchemaName(bool value)
    {
    }

    public override System.Data.ConflictOption ConflictOption
    {
      get
      {
        return base.ConflictOption;
      }
      set
      {
        base.ConflictOption = value;
      }
    }

    protected override void ApplyParameterInfo(System.Data.Common.DbParameter parameter, System.Data.DataRow row, System.Data.StatementType statementType, bool whereClause)
    {
      ProviderParameter shimParameter = (ProviderParameter) parameter;
      // The ProviderType column of the schema row becomes the parameter's DbType only when it
      // holds an int; any other value leaves DbType unchanged.
      object providerType = row["ProviderType", System.Data.DataRowVersion.Default];
      if (providerType != null && providerType is int)
        shimParameter.DbType = (System.Data.DbType) (int) providerType;
    }

    protected override bool IsQuoteToken(string identifier, bool chkValid)
    {
      return identifier == "\"";
    }

    protected override string GetParameterName(string parameterName)
    {
      // Semicolons become underscores and double quotes are dropped, so a;b"c becomes a_bc.
      return parameterName.Replace(";", "_").Replace("\"", "");
    }

    protected override string GetParameterName(int parameterOrdinal)
    {
      return "p" + parameterOrdinal.ToString(CultureInfo.CurrentCulture);
    }

    protected override string GetParameterPlaceholder(int parameterOrdinal)
    {
      // For ordinal 3 this gives :p3, built by GetParameterName(int).
      return ":" + GetParameterName(parameterOrdinal);
    }

    protected override char[] GetQuoteCharacters()
    {
      return new char[]
       {
         '"'
       };
    }

    protected internal static void ExecuteWithClearedParameters(ProviderCommand command)
    {
      if (command == null)
        throw new ArgumentNullException();

      // Nothing runs when w() returns true; the finally block makes sure d(false) follows even
      // when h() throws.
      if (!command.w())
      {
        try
        {
          command.Parameters.Clear();
          command.d(true);
          command.h();
        }
        finally
        {
          command.d(false);
        }
      }
    }
  }
}
