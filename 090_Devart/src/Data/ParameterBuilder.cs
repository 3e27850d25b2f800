/*
 * Collects formatted parameter values as a request node. Values go through the base formatter and
 * are then unquoted by NameQuoter before being inserted. TranslatableExpression subclasses
 * translate themselves, and every other expression falls back to the base translation.
 */
using System;
using System.Data;

namespace Devart.Data
{
  internal class ParameterBuilder : MagentoRequestNode
  {
    public ParameterBuilder()
    {
    }

    #region Methods

    /// <summary>
    /// Uses DbType.String and no column metadata by default, so callers may pass only the value.
    /// </summary>
    public void AddParameter(object value, DbType dbType = DbType.String, ColumnMetadata column = null)
    {
      Insert(FormatParameterValue(value, dbType, column));
    }

    protected override string FormatParameterValue(object value, DbType dbType, ColumnMetadata column)
    {
      return NameQuoter.Unquote(base.FormatParameterValue(value, dbType, column));
    }

    protected override string TranslateExpression(MagentoRequestNode.BaseExpression expression, IParameterCollection context)
    {
      if (expression is TranslatableExpression)
        return ((TranslatableExpression)expression).Translate(context);

      return base.TranslateExpression(expression, context);
    }
    #endregion

    #region Classes

    internal abstract class TranslatableExpression : MagentoRequestNode.BaseExpression
    {
      /// <summary>
      /// Passes -1 as the next index, with no column and no builder.
      /// </summary>
      public TranslatableExpression() : this(-1)
      {
      }

      public TranslatableExpression(int nextIndex) : this(nextIndex, null, null)
      {
      }

      public TranslatableExpression(int nextIndex, ColumnMetadata column, object builder = null) : base (nextIndex, column, builder)
      {
      }

      public abstract string Translate(IParameterCollection context);
    }
    #endregion
  }
}
