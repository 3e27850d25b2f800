/*
 * Rewrites a parsed SQL tree before execution. Parameters get names and data types from the
 * command's parameter collection. String literals that parse as dates are turned into UTC date or
 * datetime constants. A visitor keeps a running position counter across the tree, so unnamed
 * parameters are matched by order. Date parsing uses a format list cached in static fields,
 * rebuilt under a lock whenever the current culture changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Devart.Data.Expressions;
namespace Devart.Data
{
  static class SqlDateNormalizer
  {
    /// <summary>
    /// Cached union of the current-culture and invariant patterns plus three fixed ISO-style
    /// formats, valid for cachedCulture.
    /// </summary>
    private static volatile string[] dateTimeFormats;
    private static volatile CultureInfo cachedCulture;
    private static string[] GetDateTimeFormats()
    {
      string[] result;
      {
        lock (syncObject)
        {
          // Checked under the lock so the cache is built only once and is read together with the
          // culture it was built for.
          if (dateTimeFormats == null || cachedCulture != CultureInfo.CurrentCulture)
          {
            cachedCulture = CultureInfo.CurrentCulture;
            // The HashSet drops patterns shared by both cultures before the array is built.
            HashSet<string> formats = new HashSet<string>(CultureInfo.CurrentCulture.DateTimeFormat.GetAllDateTimePatterns());
            foreach (string format in CultureInfo.InvariantCulture.DateTimeFormat.GetAllDateTimePatterns())
              formats.Add(format);
            if (!formats.Contains("yyyy-MM-dd HH:mm:ss.FFF"))
              formats.Add("yyyy-MM-dd HH:mm:ss.FFF");
            if (!formats.Contains("yyyy-MM-dd HH:mm:ss.FFFZ"))
              formats.Add("yyyy-MM-dd HH:mm:ss.FFFZ");
            if (!formats.Contains("yyyy-MM-ddTHH:mm:ss.FFFZ"))
              formats.Add("yyyy-MM-ddTHH:mm:ss.FFFZ");
            dateTimeFormats = formats.ToArray();
          }
          result = dateTimeFormats;
        }
      }
      return result;
    }

    private static readonly object syncObject = new object();

    /// <summary>
    /// The visitor carries keepLocal into the date handling and is disposed after the single pass.
    /// </summary>
    internal static SqlNode RewriteNode(SqlNode node, CommandContext parameters, bool keepLocal)
    {
      using (ParameterRewriter visitor = new ParameterRewriter(parameters, keepLocal))
      {
        return node.Accept(visitor);
      }
    }
    class ParameterRewriter : SqlRewriter
    {
      private CommandContext parameters;
      private bool keepLocal;
      /// <summary>
      /// Counts every parameter visited, named or not, so an unnamed parameter takes the position
      /// of all parameters before it.
      /// </summary>
      int counter = 0;
      internal ParameterRewriter(CommandContext parameters, bool keepLocal)
      {
        this.parameters = parameters;
        this.keepLocal = keepLocal;
      }
      internal override SqlNode VisitParameter(SqlParameter expr)
      {
        SqlParameter parameter = (SqlParameter)base.VisitParameter(expr);
        // For example, in "a = :x AND b = ?" the named :x uses counter 0. The unnamed one becomes
        // ?2 and takes its type from parameters[1].
        if (parameter.IsUnnamed)
        {
          parameter.Name = "?" + (counter + 1);
          if (parameters != null && parameters.Count > counter)
            parameter.DataType = parameters[counter].InternalDataType;
          else
            throw new InvalidOperationException(string.Format("A parameter with name '{0}' is missing in parameter collection.", parameter.Name));
        }
        else
        {
          // Named parameters are looked up by name. A null or empty collection, or a name that is
          // missing, throws.
          if (parameters != null && parameters.Count > 0 && parameters.Contains(parameter.Name))
            parameter.DataType = parameters[parameter.Name].InternalDataType;
          else
            throw new InvalidOperationException(string.Format("A parameter with name '{0}' is missing in parameter collection.", parameter.Name));
        }

        counter++;

        return parameter;
      }
      internal override SqlNode VisitConstant(SqlConstant expr)
      {
        SqlConstant constant = (SqlConstant)base.VisitConstant(expr);
        DateTime dt;
        // The null format provider makes the current culture's rules apply when matching against
        // the cached formats.
        if (constant.ValueType == SqlDataType.String && DateTime.TryParseExact((string)constant.Value, GetDateTimeFormats(), null, DateTimeStyles.None, out dt))
        {
          string value = (string)constant.Value;
          SqlDataType type = SqlDataType.DateTime;
          bool toUtc = keepLocal;
          if (dt.Kind == DateTimeKind.Unspecified)
          {
            // A string with no time part parses to midnight with Unspecified kind. Unless the text
            // contains 00:00, it becomes a Date whose ticks are kept and only relabelled UTC, so
            // the calendar day does not shift.
            if (dt.TimeOfDay.Ticks == 0 && !value.Contains("00:00") && !value.Contains("00:00:00"))
            {
              toUtc = true;
              type = SqlDataType.Date;
            }
          }
          else if (dt.Kind == DateTimeKind.Local)
          {
            // A value parsed with offset information has Local kind and is always converted with
            // ToUniversalTime, whatever keepLocal says.
            toUtc = false;
          }
          constant.ValueType = type;
          // With toUtc, the wall-clock ticks are kept and marked UTC. Otherwise ToUniversalTime
          // converts, treating an Unspecified value as local time. OriginalValue keeps the literal
          // text.
          constant.Value = toUtc ? new DateTime(dt.Ticks, DateTimeKind.Utc) : dt.ToUniversalTime();
          constant.OriginalValue = value;
        }
        else if (constant.ValueType == SqlDataType.DateTime || constant.ValueType == SqlDataType.Date)
        {
          // Constants already typed as dates are converted to UTC unless keepLocal is set.
          constant.Value = keepLocal ? constant.Value : ((DateTime)constant.Value).ToUniversalTime();
        }

        return constant;
      }
      internal override SqlNode VisitUnary(SqlUnary expr)
      {
        // A sign applied to a constant is folded into the constant. Minus prepends "-" to its
        // text, so 5 becomes the string "-5" with ValueType unchanged, and plus is dropped.
        // Because base.VisitConstant is called, the date handling above does not run for signed
        // constants.
        if (expr.Operation == UnaryOperation.Plus || expr.Operation == UnaryOperation.Minus)
        {
          if (expr.Argument.Type == SqlNodeType.Constant)
          {
            SqlConstant constant = (SqlConstant)base.VisitConstant((SqlConstant)expr.Argument);
            if (expr.Operation == UnaryOperation.Minus)
              constant.Value = "-" + constant.Value.ToString();
            return constant;
          }
        }

        return base.VisitUnary(expr);
      }
    }
  }
}
