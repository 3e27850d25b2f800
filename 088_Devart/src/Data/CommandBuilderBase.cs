/*
 * Sets up a command builder for a dialect that quotes identifiers with double quotes and uses "."
 * as a fixed catalog and schema separator. Generated parameters are named p1, p2, … and written
 * with a ":" placeholder. Conflict detection defaults to comparing row versions. Prepare and batch
 * settings always report false and ignore writes. ResetCommandParameters rebuilds a command's
 * parameter list by deriving it again, but only when the command does not have fixed parameters.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using Devart.Common;

namespace Devart.Data
{
  internal abstract class CommandBuilderBase : DbCommandBuilderBase
  {
    public CommandBuilderBase()
    {
      // Prefix and suffix both use the single quote character, so an identifier is wrapped as
      // "name".
      base.QuotePrefix = GetQuoteChars()[0].ToString();
      base.QuoteSuffix = GetQuoteChars()[0].ToString();
      base.ConflictOption = ConflictOption.CompareRowVersion;
    }

    protected override bool IsQuoteCharacter(string value, bool isPrefix)
    {
      return value == "\"";
    }

    protected override char[] GetQuoteChars()
    {
      return new char[] { '"' };
    }

    public override string CatalogSeparator
    {
      get { return "."; }
      // The separator is fixed at "."; any attempt to set it throws instead of being ignored.
      set { throw new InvalidOperationException(ResourceStrings.GetString("CatalogSeparatorNotSupported")); }
    }

    public override string SchemaSeparator
    {
      get { return "."; }
      set { throw new InvalidOperationException(ResourceStrings.GetString("SchemaSeparatorNotSupported")); }
    }

    public override CatalogLocation CatalogLocation
    {
      get { return base.CatalogLocation; }
      // Writes are silently discarded, so the base class value always stays in effect.
      set { }
    }

    public override bool GetPrepareEnabled()
    {
      return false;
    }

    public override void SetPrepareEnabled(bool value)
    {
    }

    public override bool GetBatchEnabled()
    {
      return false;
    }

    public override void SetBatchEnabled(bool value)
    {
    }

    public override ConflictOption ConflictOption
    {
      // CompareRowVersion unless another value is set.
      get { return base.ConflictOption; }
      set { base.ConflictOption = value; }
    }

    protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause)
    {
      DataParameter dataParameter = (DataParameter)parameter;
      // The schema row's ProviderType is applied only when it is a boxed int, and it is cast
      // straight to DbType. Any other value, including DBNull, leaves the parameter's type
      // unchanged.
      object providerType = row["ProviderType", DataRowVersion.Default];
      if (providerType is int)
        dataParameter.DbType = (DbType)(int)providerType;
    }

    protected override string GetParameterName(string parameterName)
    {
      // Semicolons become underscores and double quotes are removed, so a;b"c becomes a_bc.
      return parameterName.Replace(";", "_").Replace("\"", "");
    }

    protected override string GetParameterName(int parameterOrdinal)
    {
      // Ordinal 3 gives "p3".
      return "p" + parameterOrdinal.ToString(CultureInfo.CurrentCulture);
    }

    protected override string GetParameterPlaceholder(int parameterOrdinal)
    {
      // Ordinal 3 gives ":p3", which matches the name returned by GetParameterName(int).
      return ":" + GetParameterName(parameterOrdinal);
    }

    protected internal static void ResetCommandParameters(CommandBase command)
    {
      // The exception is thrown without a parameter name.
      if (command == null)
        throw new ArgumentNullException();

      if (!command.HasFixedParameters())
      {
        try
        {
          // Existing parameters are cleared first so the derived ones do not pile up on top of the
          // old list.
          command.Parameters.Clear();
          command.SetDeriveMode(true);
          command.DeriveParameters();
        }
        finally
        {
          // The finally block switches derive mode off even when DeriveParameters throws, so the
          // command is never left in derive mode.
          command.SetDeriveMode(false);
        }
      }
    }
  }
}
