/*
 * Extends the base SQL formatter so that every formatted value passes through SqlEscaper.d before
 * use, and lets rules derived from FormatRuleBase produce their own text. AppendValue formats a
 * value, defaulting to DbType.String and no column, and hands the text to m.
 */
using System;
using System.Data;

namespace Devart.Data
{
  internal class SqlLiteralFormatter : SqlFormatterBase
  {
    public void AppendValue(Object value, DbType dbType=DbType.String, ColumnInfo field=null)
    {
      m(FormatValue(value, dbType, field));
    }
    
    protected override String FormatValue(Object value, DbType dbType, ColumnInfo field)
    {
      return SqlEscaper.d(base.FormatValue(value, dbType, field));
    }

    /// <summary>
    /// Rules that derive from FormatRuleBase format themselves, and any other rule falls back to
    /// the base formatter.
    /// </summary>
    protected override String FormatWithRule(SqlFormatterBase.FormatRule token, FormatContext context)
    {
      if (token is FormatRuleBase)
      {
        return ((FormatRuleBase)token).Format(context);
      }

      return base.FormatWithRule(token, context);
    }

    internal abstract class FormatRuleBase : SqlFormatterBase.FormatRule
    {
      public abstract String Format(FormatContext context);

      /// <summary>
      /// Without arguments, a rule gets level -1 and no column or value.
      /// </summary>
      public FormatRuleBase() : this(-1)
      {
      }

      public FormatRuleBase(int level) : this(level, null, null)
      {
      }

      public FormatRuleBase(int level, ColumnInfo field, Object value=null) : base(level, field, value)
      {
      }
    }
  }
}
