/*
 * Converts the parameters of an insert or update statement into a JSON object string. The
 * constructor pairs each statement column with its metadata and parameter name, and for an update
 * it records the parameter in the WHERE clause. BuildJson later reads current values through those
 * names and returns the WHERE parameter's value as text through type. Email, team and enum-backed
 * fields become nested arrays or mapped values, and other fields go through FormatValue. The quote
 * overrides and FormatLiteral escape string literals.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Globalization;

using Devart.Data.Expressions;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Sugar
{
  internal sealed class UpdateJsonBuilder : SqlLiteralFormatter
  {
    private string _module;
    private List<KeyValuePair<ColumnMetadata, string>> _parameters;

    private string _ownerParameter;

    internal UpdateJsonBuilder(IParameterCollection parameters)
      : base(parameters)
    {
    }
    
    internal UpdateJsonBuilder(IParameterCollection parameters, ISchemaProvider table, SqlUpdateStatementBase stmt)
      : base(parameters)
    {
      if (stmt == null)
        throw new ArgumentNullException();

      if (stmt.Type == SqlNodeType.Update)
      {
        // The WHERE clause must be one binary comparison whose right side is a parameter; any
        // other shape throws InvalidCastException at these casts.
        string ownerParamName = ((SqlParameter)((SqlBinary)((SqlUpdate)stmt).Where).Right).Name;

        _ownerParameter = parameters[ownerParamName].Name;
      }

      _module = table.Name;

      _parameters = new List<KeyValuePair<ColumnMetadata, string>>();

      // Columns and Values are matched by index, so Values[i] must be the parameter node for
      // Columns[i].
      for (int i = 0; i < stmt.Columns.Count; i++)
      {
        ColumnMetadata column = table.GetTable(stmt.Columns[i].Name);
        string parameter = ((SqlParameter)stmt.Values[i]).Name;

        _parameters.Add(new KeyValuePair<ColumnMetadata, string>(column, parameter));
      }
    }

    /// <summary>
    /// QuoteMark and EscapedQuoteMark give the double quote and its backslash escape, which
    /// FormatLiteral uses on string values.
    /// </summary>
    internal override string QuoteMark()
    {
      return "\"";
    }
    internal override string EscapedQuoteMark()
    {
      return "\\\"";
    }

    /// <summary>
    /// FormatValue uses its own literal patterns, not these overrides.
    /// </summary>
    internal override string DateTimeFormat()
    {
      return "MM/dd/yyyy HH:mm:ssZ";
    }
    internal override string DateFormat()
    {
      return "yyyy-MM-dd";
    }

    internal string BuildJson(IParameterCollection parameters, out string type)
    {
      JObject jsObject = new JObject();
      JArray emailsObj = null;
      ColumnMetadata fld = null;
      object value = null;

      // No owner parameter means the statement was not an Update, and it is treated as an insert.
      bool isInsert = (_ownerParameter == null);

      if (!isInsert)
        type = parameters[_ownerParameter].Value != null
          ? parameters[_ownerParameter].Value.ToString()
          : "";
      else
        type = "";

      foreach (KeyValuePair<ColumnMetadata, string> item in _parameters)
      {
        fld = item.Key;
        value = parameters[item.Value].Value;

        // On insert, null values are left out of the JSON. On update they are still written, and
        // FormatValue renders them as an empty string.
        if (value != null || !isInsert)
        {
          if (fld.Name == "email_addresses_non_primary" && !String.IsNullOrEmpty(value as String))
          {
            if (emailsObj == null)
              emailsObj = new JArray();
            
            var email_addrs = ((string)value).Split(';');
            foreach (var email_addr in email_addrs)
            {
              var em_opts = email_addr.Split(',');
              JObject email = new JObject();
              email.Add("email_address", new JValue((em_opts[0])));
              email.Add("primary_address", new JValue(false));
              email.Add("reply_to_address", new JValue(false));
              email.Add("invalid_email", new JValue(em_opts.Length > 1 && em_opts[1] == "1"));
              email.Add("opt_out", new JValue(em_opts.Length > 2 && em_opts[2] == "1"));
              emailsObj.Add(email);
            }
            continue;
          }
          else if (fld.Name == "email1" && !String.IsNullOrEmpty(value as String)) {
            if (emailsObj == null)
              emailsObj = new JArray();

            var email = new JObject();
            email.Add("email_address", new JValue((string)value));
            email.Add("primary_address", new JValue(true));
            email.Add("reply_to_address", new JValue(false));

            // The primary address takes its flags from the invalid_email and email_opt_out columns
            // if the statement sets them, and otherwise uses false.
            email.Add("invalid_email", new JValue(_parameters.FirstOrDefault(pr => pr.Key.Name == "invalid_email").Key != null
              ? Convert.ToBoolean(parameters[_parameters.FirstOrDefault(pr => pr.Key.Name == "invalid_email").Value].Value)
              : false));

            email.Add("opt_out", new JValue(_parameters.FirstOrDefault(pr => pr.Key.Name == "email_opt_out").Key != null
              ? Convert.ToBoolean(parameters[_parameters.FirstOrDefault(pr => pr.Key.Name == "email_opt_out").Value].Value)
              : false));

            emailsObj.Add(email);
            continue;
          }
          else if (fld.Name == "team_name" && !String.IsNullOrEmpty(value as String))
          {
            JArray teamsObj = new JArray();
            bool primary = true;
            // Only the first id is marked primary: "1,2" gives
            // [{id:"1",primary:true},{id:"2",primary:false}].
            var teams = ((string)value).Split(',');
            foreach (var team_id in teams)
            {
              var teamObj = new JObject();
              teamObj.Add("id", new JValue(team_id));
              teamObj.Add("primary", new JValue(primary));
              primary = false;
              teamsObj.Add(teamObj);
            }

            jsObject.Add(fld.Name, teamsObj);
            continue;
          }
          else if (fld.NativeType == 14 && !string.IsNullOrEmpty(value as string) && fld.EnumValues != null)
          {
            // Parses a bracketed list. Commas split items and whitespace is dropped outside
            // braces; inside braces, commas and spaces are kept and the braces are removed.
            // Example: "[a, {b, c}]" yields "a" and "b, c".
            var valLine = (string)value;
            valLine = valLine.TrimStart('[');
            valLine = valLine.TrimEnd(']');
            var dataArray = new JArray();
            var values = new List<string>();
            string valJoin = string.Empty;

            bool add = false;
            foreach (char ch in valLine)
            {
              if (ch == ',' && !add)
              {
                values.Add(valJoin);
                valJoin = string.Empty;
                continue;
              }
              if (ch == '{' && !add)
              {
                add = true;
                continue;
              }
              if (ch == '}' && add != false)
              {
                add = false;
                continue;
              }

              if (!add)
              {
                switch (ch)
                {
                  case ' ':
                  case '\r':
                  case '\n':
                  case '\t':
                    continue;
                }
              }

              valJoin += ch;
            }

            // Only commas flush items, so the last one is added here. An empty trailing item is
            // skipped, but an empty item before a comma is kept.
            if (!String.IsNullOrEmpty(valJoin))
              values.Add(valJoin);


            foreach (var val in values)
            {
              var dataVal = val;

              // An item that equals an enum entry's Name is replaced by that entry's Value. Items
              // with no match pass through unchanged.
              for (int i = 0; i < fld.EnumValues.Length; i++)
              {
                if (fld.EnumValues[i].Name == dataVal)
                {
                  dataVal = fld.EnumValues[i].Value;
                  break;
                }
              }

              dataArray.Add(new JValue(dataVal));
            }

            jsObject.Add(fld.Name, dataArray);
            continue;
          }
          else if ((fld.NativeType == 13 || fld.NativeType == 15)
           && !string.IsNullOrEmpty(value as string)
           && fld.EnumValues != null)
          {
            // Surrounding whitespace and double quotes are stripped before the same Name-to-Value
            // lookup as in the list case.
            var val = ((string)value).Trim().TrimStart('"').TrimEnd('"');

            for (int i = 0; i < fld.EnumValues.Length; i++)
            {
              if (fld.EnumValues[i].Name == val)
              {
                val = fld.EnumValues[i].Value;
                break;
              }
            }

            jsObject.Add(fld.Name, new JValue(val));

            continue;
          }
          else if (fld.DbType == DbType.Boolean && value != null)
          {
            jsObject.Add(fld.Name, new JValue(System.Convert.ToBoolean(value)));
            continue;
          }

          jsObject.Add(fld.Name, new JValue(FormatValue(fld, value)));
        }
      }

      // Entries collected from both email columns go into one array under the "email" key, after
      // all other fields.
      if (emailsObj != null)
        jsObject.Add("email", emailsObj);
      if (_module == "Employees")
      {
        if (isInsert)
          jsObject.Add("employee_status", new JValue("Active"));
      }
      
      return jsObject.ToString();
    }

    /// <summary>
    /// Null becomes "". A string date is parsed with the current culture, and a DateTimeOffset is
    /// converted to UTC first, as is a local DateTime. The "Z" in the pattern is literal.
    /// </summary>
    internal static string FormatValue(ColumnMetadata field, object value)
    {
      if (value == null)
        return "";

      if (field.DbType == DbType.Date || field.DbType == DbType.DateTime 
        || field.DbType == DbType.DateTime2 || field.DbType == DbType.DateTimeOffset || field.DbType == DbType.Time)
      {
        // DateTimeOffset is moved to UTC and a string is parsed. Any other type must be a
        // DateTime, or the cast throws.
        DateTime dtValue = (value is DateTimeOffset 
          ? ((DateTimeOffset)value).UtcDateTime : (value is string) ? DateTime.Parse((string)value) : (DateTime)value);

        // A local DateTime keeps its local calendar day for Date columns, because only the other
        // branch converts Local to UTC.
        if (field.DbType == DbType.Date)
          return dtValue.ToString("yyyy-MM-dd");
        else
          return (dtValue.Kind == DateTimeKind.Local ? dtValue.ToUniversalTime() : dtValue).ToString("yyyy-MM-ddTHH:mm:ssZ");
      }
      else if (field.DbType == DbType.Boolean)
        return Convert.ToBoolean(value).ToString().ToLowerInvariant();
      else if (value is Boolean)
        return value.ToString().ToLowerInvariant();
      else if (value is Double || value is Decimal || value is Single)
        return doubleToString(value);
      else
      return value.ToString();
    }

    /// <summary>
    /// Renders numbers with the invariant culture and ensures a decimal point. Example: 3.0 as
    /// Double prints "3" under g15 and becomes "3.0", while 2.5 stays "2.5".
    /// </summary>
    private static string doubleToString(object value)
    {
      string str = string.Empty;

      // Integer types get ".0" appended directly, so 7 becomes "7.0".
      if (value is Int64 || value is Int32 || value is Int16)
        return value.ToString() + ".0";

      if (value is string)
        str = (string)value;
      else if (value is Double)
        str = ((Double)value).ToString("g15", CultureInfo.InvariantCulture.NumberFormat);

      else if (value is decimal)
        str = ((decimal)value).ToString("g29", CultureInfo.InvariantCulture.NumberFormat);
      else if (value is Single)
        str = ((Single)value).ToString("g15", CultureInfo.InvariantCulture.NumberFormat);
      else
        str = ((IConvertible)value).ToString(CultureInfo.InvariantCulture);

      // Commas, such as those in a string value, become decimal points before the check below.
      str = str.Replace(',', '.');

      if (str.IndexOf('.') == -1)
        return str.ToString() + ".0";

      return str;
    }
    internal override string FormatLiteral(DbType dbType, object val)
    {
      // Null becomes an empty string, and each non-null result is escaped by
      // EscapeDataStringChunked.
      if (val == null)
        return string.Empty;

      switch (dbType)
      {
        case DbType.AnsiString:
        case DbType.String:
        case DbType.AnsiStringFixedLength:
        case DbType.StringFixedLength:
          // String types have each double quote replaced by backslash-quote before escaping. Other
          // types take the base literal format first.
          return DataUtilities.EscapeDataStringChunked(val.ToString().Replace(QuoteMark(), EscapedQuoteMark()));
        default:
          return DataUtilities.EscapeDataStringChunked(base.FormatLiteral(dbType, val));
      }
    }
  }
}
