using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using Devart.Data.Complete.Descriptions;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using ServerRepository;

namespace inrNc9y4MVf3h4Hjd8y
{
  /// <summary>
  /// The base of 027's SQL Server object loaders (the namespace is the one their files import): a server reader (027's
  /// ServerReaderBase) with the loaders' query helpers (names as string literals, the server version, the query
  /// text's #if(...)# #else# #endif# parts kept by the defines given) and their row readers (an extended property, a
  /// data type).
  /// </summary>
  internal abstract class ObjectLoaderBase : ServerReaderBase
  {
    private static readonly Regex Directive = new Regex(@"#if\((?<condition>[^)]*)\)#|#else#|#endif#");

    protected ObjectLoaderBase(string name)
      : base(name)
    {
    }

    /// <summary>A name as the query's string literal (inner quotes doubled), after an N.</summary>
    protected string SQuoted(string value)
    {
      return "'" + (value ?? string.Empty).Replace("'", "''") + "'";
    }

    protected string QuoteString(string value)
    {
      return SQuoted(value);
    }

    /// <summary>True where the server has the catalog views (2005 and later) or is not known yet.</summary>
    protected bool SupportSysCIs()
    {
      return IsServerVersion(9000000);
    }

    protected bool IsServer2012OrLater()
    {
      return IsServerVersion(11000000);
    }

    protected KeyValuePair<string, object> Is2008Define()
    {
      return new KeyValuePair<string, object>("is_2008", IsServerVersion(10000000));
    }

    /// <summary>
    /// The query text with its #if(condition)# ... #else# ... #endif# parts kept or dropped: a condition names
    /// defines (true where given as true), with ! for not, &amp;&amp; and ||.
    /// </summary>
    protected internal static string FormatQuery(string query, KeyValuePair<string, object>[] defines)
    {
      var values = new Dictionary<string, bool>();
      foreach (KeyValuePair<string, object> define in defines)
        values[define.Key] = true.Equals(define.Value);
      var result = new StringBuilder();
      var kept = new Stack<bool>();
      bool keep = true;
      int position = 0;
      foreach (Match match in Directive.Matches(query))
      {
        if (keep)
          result.Append(query, position, match.Index - position);
        position = match.Index + match.Length;
        if (match.Groups["condition"].Success)
        {
          kept.Push(keep);
          keep = keep && IsTrue(match.Groups["condition"].Value, values);
        }
        else if (match.Value == "#else#")
          keep = kept.Peek() && !keep;
        else
          keep = kept.Pop();
      }
      if (keep)
        result.Append(query, position, query.Length - position);
      return result.ToString();
    }

    /// <summary>An extended property of a row (name, property_value, basetype, precision, scale, maxlength, collation).</summary>
    protected SqlExtendedPropertyModel ReadExtendedProperty(IDataReader reader)
    {
      return DescriberHelper.ReadExtendedProperty(reader, Context.NameConverter, GetLocation());
    }

    /// <summary>
    /// The data type named in a column: a user type under its schema (type_schema_name), else a system type with its
    /// precision and scale (type_precision, type_scale) where it is exact numeric, and its length where withLength is
    /// set and the type takes one (type_length).
    /// </summary>
    protected IDbObjectReference ReadDataType(IDataReader reader, string column, bool withLength)
    {
      string name = reader.GetString(reader.GetOrdinal(column));
      if (DescriberHelper.GetValueOrDefault(reader, "is_user_defined", false))
        return new DbObjectReference(DbObjectType.UserDataType, name,
          CreateLocalReference(reader.GetString(reader.GetOrdinal("type_schema_name")), DbObjectType.Schema), "DataType") { Location = GetLocation() };
      var sizes = new List<int>();
      string lower = name.ToLowerInvariant();
      if (lower == "decimal" || lower == "numeric")
      {
        sizes.Add(DescriberHelper.GetValueOrDefault(reader, "type_precision", 0));
        sizes.Add(DescriberHelper.GetValueOrDefault(reader, "type_scale", 0));
      }
      else if (withLength && (lower.EndsWith("char") || lower.EndsWith("binary")))
        sizes.Add(DescriberHelper.GetValueOrDefault(reader, "type_length", 0));
      return new DataTypeReference(name, sizes) { Location = GetLocation() };
    }

    /// <summary>Keeps a model read under its schema.</summary>
    protected void AddSchemaObject(IDbObjectModel model, string schemaName, DbObjectType secondType)
    {
      model.Parent = CreateLocalReference(schemaName, DbObjectType.Schema);
      AddModel(model, secondType);
    }

    protected bool IsServerVersion(int version)
    {
      IServerInformation info = GetServerInfo();
      return info == null || info.ServerVersionNumber >= version;
    }

    private static bool IsTrue(string condition, Dictionary<string, bool> values)
    {
      foreach (string any in condition.Split(new[] { "||" }, System.StringSplitOptions.None))
      {
        bool all = true;
        foreach (string term in any.Split(new[] { "&&" }, System.StringSplitOptions.None))
        {
          string name = term.Trim();
          bool negated = name.StartsWith("!");
          bool value;
          values.TryGetValue(negated ? name.Substring(1).Trim() : name, out value);
          all &= value != negated;
        }
        if (all)
          return true;
      }
      return false;
    }
  }
}
