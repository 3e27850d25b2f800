/*
 * Base command builder that fixes the dialect: a double quote as both quote prefix and suffix, "."
 * separators, ":p<n>" placeholders, and CompareRowVersion conflict checks by default. Assignments
 * to the catalog location, batch-update and row-version properties are ignored, and the separator
 * setters throw. Schema rows supply the DbType of generated parameters. PrepareCommand clears a
 * command's parameters and runs h() between d(true) and d(false), and the finally block always
 * runs d(false).
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1319183;

namespace Devart.Data
{
  internal abstract class CommandBuilderBase : CommandBuilderCore
  {
    public CommandBuilderBase()
    {
      this.QuotePrefix = this.GetQuoteChars()[0].ToString();
      this.QuoteSuffix = this.GetQuoteChars()[0].ToString();
      base.ConflictOption = ConflictOption.CompareRowVersion;
    }

    protected override bool IsQuoteDelimiter(string value, bool isPrefix)
    {
      return value == "\"";
    }

    protected override char[] GetQuoteChars()
    {
      return new char[1]
      {
        '"'
      };
    }

    public override string CatalogSeparator
    {
      get
      {
        return ".";
      }
      set
      {
        throw new InvalidOperationException(ResourceStrings.a("CatalogSeparatorNotSupported"));
      }
    }

    public override string SchemaSeparator
    {
      get
      {
        return ".";
      }
      set
      {
        throw new InvalidOperationException(ResourceStrings.a("SchemaSeparatorNotSupported"));
      }
    }

    public override CatalogLocation CatalogLocation
    {
      get
      {
        return base.CatalogLocation;
      }
      set
      {
      }
    }

    public override bool UseBatchUpdates
    {
      get
      {
        return false;
      }
      set
      {
      }
    }

    public override bool UseRowVersion
    {
      get
      {
        return false;
      }
      set
      {
      }
    }

    /// <summary>
    /// CompareRowVersion unless another value is assigned; the assigned value is read back.
    /// </summary>
    public override ConflictOption ConflictOption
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

    protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause)
    {
      MagentoParameter magentoParameter = (MagentoParameter) parameter;
      // The schema row's ProviderType column is used only when it holds a boxed int, which is cast
      // straight to DbType; any other value leaves the parameter's type untouched.
      object dataRowVersion = row["ProviderType", DataRowVersion.Default];
      if (dataRowVersion == null || !(dataRowVersion is int))
        return;
      magentoParameter.DbType = (DbType) (int) dataRowVersion;
    }

    protected override string GetParameterName(string parameterName)
    {
      // Semicolons become underscores and double quotes are dropped, so a;"b" turns into a_b.
      return parameterName.Replace(";", "_").Replace("\"", "");
    }

    protected override string GetParameterName(int parameterOrdinal)
    {
      return "p" + parameterOrdinal.ToString(CultureInfo.CurrentCulture);
    }

    protected override string GetParameterPlaceholder(int parameterOrdinal)
    {
      // Ordinal 3 yields the placeholder :p3, matching the name p3 built by the overload above.
      return ":" + this.GetParameterName(parameterOrdinal);
    }

    protected internal static void PrepareCommand(MetadataBuilder command)
    {
      if (command == null)
        throw new ArgumentNullException();
      // When w() reports true, the command is returned as is and its parameters are not cleared.
      if (command.w())
        return;
      try
      {
        command.Parameters.Clear();
        command.d(true);
        command.h();
      }
      finally
      {
        // Runs even if h() throws, so the flag set by d(true) never stays on.
        command.d(false);
      }
    }
  }
}
