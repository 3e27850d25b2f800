/*
 * Sets up a command builder for double-quoted identifiers, fixed dot separators and colon-prefixed
 * positional parameters named p0, p1 and so on. The constructor takes the quote prefix and suffix
 * from QuoteCharacters and sets the conflict option. The parameter hook copies a schema row's
 * provider type onto each generated parameter. The static helper clears and rebuilds a command's
 * parameters unless they are locked.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using ResourceMessages = Devart.Common.Devart.Data.SqlShim1294312.ResourceMessages;

namespace Devart.Data
{
  internal abstract class QuotedCommandBuilderBase : Devart.Common.CommandBuilderBase
  {
    public QuotedCommandBuilderBase()
    {
      // QuoteCharacters builds a new one-element array on each call, so index 0 is always '"' and
      // the prefix and suffix are the same.
      base.QuotePrefix = QuoteCharacters[0].ToString();
      base.QuoteSuffix = QuoteCharacters[0].ToString();
      base.ConflictOption = ConflictOption.CompareRowVersion;
    }

    protected override bool IsQuoteCharacter(string value, bool strict)
    {
      // Only the exact one-character string "\"" matches; the strict argument is ignored.
      return value == "\"";
    }

    protected override char[] GetQuoteCharacters()
    {
      return QuoteCharacters;
    }

    protected char[] QuoteCharacters
    {
      get { return new char[] { '"' }; }
    }

    public override string CatalogSeparator
    {
      get { return "."; }
      set { throw new InvalidOperationException(ResourceMessages.GetString("CatalogSeparatorNotSupported")); }
    }

    public override string SchemaSeparator
    {
      get { return "."; }
      set { throw new InvalidOperationException(ResourceMessages.GetString("SchemaSeparatorNotSupported")); }
    }

    public override CatalogLocation CatalogLocation
    {
      get { return base.CatalogLocation; }
      // The setters here and on IsCatalogSupported and IsSchemaSupported discard their value, so
      // reads keep returning the base value or false.
      set { }
    }

    public bool IsCatalogSupported
    {
      get { return false; }
      set { }
    }

    public bool IsSchemaSupported
    {
      get { return false; }
      set { }
    }

    /// <summary>
    /// CompareRowVersion unless another value is set; the value set is read back.
    /// </summary>
    public override ConflictOption ConflictOption
    {
      get { return base.ConflictOption; }
      set { base.ConflictOption = value; }
    }

    protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause)
    {
      DbParameterBase dbParameter = (DbParameterBase)(object)parameter;
      // The parameter is cast through object, so anything other than a DbParameterBase throws
      // InvalidCastException. ProviderType is applied only when it is a boxed int, which is cast
      // straight to DbType; DBNull or any other type leaves DbType unchanged.
      object providerType = row["ProviderType", DataRowVersion.Default];
      if (providerType != null && providerType is int)
        dbParameter.DbType = (DbType)(int)providerType;
    }

    protected override string GetParameterName(string parameterName)
    {
      // Example: a;b"c becomes a_bc.
      return parameterName.Replace(";", "_").Replace("\"", "");
    }

    protected override string GetParameterName(int parameterOrdinal)
    {
      return "p" + parameterOrdinal.ToString(CultureInfo.CurrentCulture);
    }

    protected override string GetParameterPlaceholder(int parameterOrdinal)
    {
      // Ordinal 3 gives ":p3".
      return ":" + GetParameterName(parameterOrdinal);
    }

    protected internal static void RunWithParameterReset(CommandBase command)
    {
      if (command == null)
        throw new ArgumentNullException();
      if (!command.IsParametersLocked())
      {
        try
        {
          command.Parameters.Clear();
          // The reinitializing flag is set before Reinitialize and cleared in finally, so it
          // returns to false even when Reinitialize throws. A command whose parameters are locked
          // is left untouched.
          command.SetReinitializing(true);
          command.Reinitialize();
        }
        finally
        {
          command.SetReinitializing(false);
        }
      }
    }
  }
}
