using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Devart.Common;
using System.Data.Common;
using System.Data;
using System.ComponentModel;
using System.Linq;
using System.Collections;
using System.Net;
using System.Collections.ObjectModel;
using Devart.Data.Expressions;

#if SUGAR_COPIES // second copies of Devart.Common.ObjectName2 and ObjectNameCollection (080_Devart/src/Devart/Common is built)
namespace Devart.Common
{
  #region ObjectName2
  internal sealed class ObjectName2 : co
  {
    //catalog.schema.table as alias
    private string catalog;
    private string schema;
    private string table;
    private string alias;
    private string query;
    internal string prefix;
    internal string suffix;
		public ObjectName2(string table) : this(string.Empty, string.Empty, table, string.Empty) {
		}

		public ObjectName2(string schema, string table, string alias) : this(string.Empty, schema, table, alias, null, -1, -1) {
		}

		public ObjectName2(string catalog, string schema, string table, string alias) : this(catalog, schema, table, alias, null, -1, -1) {
		}

    /// <summary>
    /// col and ch are stored in dwu and b; the public constructors pass -1 for both.
    /// </summary>
    internal ObjectName2(string catalog, string schema, string table, string alias, string query, int col, int ch) {
			this.catalog = catalog;
			this.schema = schema;
			this.table = table;
			this.alias = alias;
      this.query = query;
			dwu = col;
			base.b = ch;
    }

		public string Catalog
		{
			get { return this.catalog; }
			set {
				this.catalog = value;
				h();
			}
		}

		public string Schema
		{
			get { return this.schema; }
			set {
				this.schema = value;
				h();
			}
		}

		public string Table
		{
			get { return this.table; }
			set {
				this.table = value;
				h();
			}
		}

		public string Alias
		{
			get { return this.alias; }
			set {
				this.alias = value;
				h();
			}
		}

		public string FullName
		{
			get { return this.query; }
			set
			{
				this.query = value;
				if (this.query != null)
				{
					// Setting a non-null FullName clears catalog, schema and table so ToString
					// cannot mix the raw text with stale parts; the alias is kept.
					this.catalog = this.table = this.schema = null;
				}
				h();
			}
		}
		public string Prefix
		{
			get { return this.prefix; }
			set {
				this.prefix = value;
				h();
			}
		}

    public string Suffix
    {
      get { return this.suffix; }
      set
      {
        this.suffix = value;
        h();
      }
    }

		public override string ToString()
		{
			var str = ArgumentGuard.g(this.alias) ? string.Empty : " " + this.alias;
			var text = string.Empty;
			// A raw FullName takes precedence over the catalog, schema and table parts; the alias
			// is still appended after it.
			if (!ArgumentGuard.g(this.query))
			{
				text = this.query + str;
				// Prefix and suffix wrap the name only when a prefix is set; a suffix given alone
				// is ignored, and an empty suffix still leaves a trailing space, e.g. "LATERAL t x
				// ".
				if (!ArgumentGuard.g(prefix))
					text = prefix + " " + text + " " + suffix;
				return text;
			}
			// Without a schema the catalog is dropped even when set, so catalog, schema and table
			// give "schema.table" or just "table", each followed by " alias" when an alias is
			// present.
			var text2 = (!ArgumentGuard.g(this.schema) ? (!ArgumentGuard.g(this.catalog) ? this.catalog + "." + this.schema + "." + this.table + str : this.schema + "." + this.table + str) : this.table + str);
			text = text2;
			if (!ArgumentGuard.g(prefix))
				text = prefix + " " + text + " " + suffix;
			return text;
		}

		public override bool Equals(object obj)
		{
			if (obj == null || GetType() != obj.GetType())
			{
				return false;
			}
			var tableIdentifier = (ObjectName2)obj;
			// Equality ignores FullName, prefix and suffix, so two names that print differently
			// can compare equal; GetHashCode uses the same four fields and must stay in step with
			// this.
			return tableIdentifier.alias == this.alias && tableIdentifier.table == this.table && tableIdentifier.schema == this.schema && tableIdentifier.catalog == this.catalog;
		}

		public override int GetHashCode()
		{
			// Null parts hash as empty strings, so a null schema and an empty schema give the same
			// hash, although Equals still treats them as different.
			return (this.catalog ?? string.Empty).GetHashCode() ^ (this.schema ?? string.Empty).GetHashCode() ^ (this.table ?? string.Empty).GetHashCode() ^ (this.alias ?? string.Empty).GetHashCode();
		}
  }
  #endregion

  #region ObjectNameCollection
  [System.ComponentModel.ListBindable(false)]
  internal sealed class ObjectNameCollection : System.Collections.CollectionBase, IList, ICollection, IEnumerable
  {
		private cp metadata;
    private cu owner;

    internal ObjectNameCollection(cu owner, string quotedIdentifier)
    {
			this.metadata = new cp(this, quotedIdentifier);
      this.owner = owner;
    }

		public ObjectName2 this[int index]
		{
			get
			{
				return (ObjectName2)List[index];
			}
			set
			{
				var tableIdentifier = (ObjectName2)List[index];
				// A dwu of -1 marks a name that came from no parsed position; otherwise the
				// replacement takes over the old entry's dwu and b values before h() is called on
				// it.
				if (tableIdentifier.dwu != -1)
				{
          value.dwu = tableIdentifier.dwu;
          value.b = tableIdentifier.b;
          value.h();
				}
				List[index] = value;
			}
		}

		public ObjectName2 Create(string name)
		{
			var newTable = new ObjectName2(name);
			this.Add(newTable);
			return newTable;
		}

		public ObjectName2 Create(string name, bool quote)
		{
			var newTable = new ObjectName2(quote ? Quote(name) : name);
			this.Add(newTable);
			return newTable;
		}

		public ObjectName2 Create(string schema, string name, string alias)
		{
			var newTable = new ObjectName2(schema, name, alias);
			this.Add(newTable);
			return newTable;
		}

		public ObjectName2 Create(string schema, string name, string alias, bool quote)
		{
			var newTable = new ObjectName2(quote && !string.IsNullOrEmpty(schema) ? Quote(schema) : schema, quote ? Quote(name) : name, quote && !string.IsNullOrEmpty(alias) ? Quote(alias) : alias);
			this.Add(newTable);
			return newTable;
		}

    public ObjectName2 Create(string catalog, string schema, string name, string alias)
    {
      var newTable = new ObjectName2(catalog, schema, name, alias);
      this.Add(newTable);
      return newTable;
    }

    public ObjectName2 Create(string catalog, string schema, string name, string alias, bool quote)
    {
      var newTable = new ObjectName2(quote && !string.IsNullOrEmpty(catalog) ? Quote(catalog) : catalog, quote && !string.IsNullOrEmpty(schema) ? Quote(schema) : schema, quote ? Quote(name) : name, quote && !string.IsNullOrEmpty(alias) ? Quote(alias) : alias);
			this.Add(newTable);
			return newTable;
		}

		public int Add(ObjectName2 value)
		{
			return List.Add(value);
		}

		public void Insert(int index, ObjectName2 value)
		{
			List.Insert(index, value);
		}

		public int IndexOf(ObjectName2 value)
		{
			return List.IndexOf(value);
		}

		public bool Contains(ObjectName2 value)
		{
			return List.Contains(value);
		}

		public void Remove(ObjectName2 value)
		{
			// IndexOf gives -1 for a value that is not present, and RemoveAt then throws
			// ArgumentOutOfRangeException.
			RemoveAt(IndexOf(value));
		}

		protected override void OnRemove(int index, object value)
		{
			// When the last entry is being removed, the metadata's b() object is notified first,
			// then the entry at this index is dropped from the metadata.
			if (Count == 1)
				Metadata.b().h();
			Metadata.a(index);
		}

    protected override void OnClear()
		{
			// Entries are removed one at a time so that OnRemove runs for each and the metadata
			// stays in step with the list.
			while (Count > 0)
				RemoveAt(0);
		}

    public void CopyTo(ObjectName2[] value, int index)
    {
      List.CopyTo(value, index);
    }

    internal void AddRange(ICollection value)
		{
      // This writes to InnerList directly, so the OnInsert and OnValidate hooks of CollectionBase
      // do not run for these items.
      InnerList.AddRange(value);
		}

		private string Quote(string value)
		{
      // The quote strings come from the owner, so the same name can be quoted differently
      // depending on the owner.
      return owner.p() + value + owner.o();
		}

		public cp Metadata
		{
			get { return metadata; }
		}

    public override string ToString()
		{
			return GetType().FullName + " (" + Metadata.d() + ") Count: " + Count;
		}
  }
  #endregion
}
#endif

namespace Devart.Common.Devart.Data.SQLite1123496
{
  #region SqlTokens
  internal class SqlTokens
  {
    /// <summary>
    /// Symbol codes start at 1001 and keyword codes at 2001, so the kind of a token can be told
    /// from its numeric range.
    /// </summary>
    public const int Asterisk = 1001;
    public const int EqualsSign = 1002;
    public const int Colon = 1003;
    public const int Comma = 1004;
    public const int Minus = 1005;
    public const int Dot = 1006;
    public const int Slash = 1007;
    public const int RightParen = 1008;
    public const int LeftParen = 1009;
    public const int Semicolon = 1010;
    public const int FromKeyword = 2001;
    public const int WhereKeyword = 2002;
    public const int OrderKeyword = 2003;
    public const int ByKeyword = 2004;
    public const int GroupKeyword = 2005;
    public const int UnionKeyword = 2006;
    public const int AsKeyword = 2007;
    public const int AllKeyword = 2008;
    public const int DistinctKeyword = 2009;
    public const int UniqueKeyword = 2010;
    public const int OnKeyword = 2011;
    public const int InnerKeyword = 2012;
    public const int LeftKeyword = 2013;
    public const int RightKeyword = 2014;
    public const int OuterKeyword = 2015;
    public const int JoinKeyword = 2016;
    public const int CrossKeyword = 2017;
    public const int NullKeyword = 2018;
    public const int OrKeyword = 2019;
    public const int AndKeyword = 2020;
    public const int IntoKeyword = 2021;
    public const int HavingKeyword = 2022;
    public const int FullKeyword = 2023;
    public const int UsingKeyword = 2024;
    public const int AlterKeyword = 2025;
    public const int CreateKeyword = 2026;
    public const int DropKeyword = 2027;
    public const int SelectKeyword = 2028;
    public const int InsertKeyword = 2029;
    public const int DeleteKeyword = 2030;
    public const int UpdateKeyword = 2031;
    public const int WithKeyword = 2032;
    public const int TruncateKeyword = 2033;
    public const int CommitKeyword = 2034;
    public const int RollbackKeyword = 2035;
    public static Hashtable SymbolTokens;
    public static Hashtable KeywordTokens;

    static SqlTokens()
    {
      // Lookups ignore case, so "select" and "SELECT" map to the same token.
      SymbolTokens = new Hashtable(StringComparer.OrdinalIgnoreCase);
      KeywordTokens = new Hashtable(StringComparer.OrdinalIgnoreCase);
      SymbolTokens.Add("*", Asterisk);
      SymbolTokens.Add("=", EqualsSign);
      SymbolTokens.Add(":", Colon);
      SymbolTokens.Add(",", Comma);
      SymbolTokens.Add("-", Minus);
      SymbolTokens.Add(".", Dot);
      SymbolTokens.Add("/", Slash);
      SymbolTokens.Add("(", LeftParen);
      SymbolTokens.Add(")", RightParen);
      SymbolTokens.Add(";", Semicolon);
      KeywordTokens.Add("SELECT", SelectKeyword);
      KeywordTokens.Add("INSERT", InsertKeyword);
      KeywordTokens.Add("DELETE", DeleteKeyword);
      KeywordTokens.Add("UPDATE", UpdateKeyword);
      KeywordTokens.Add("WITH", WithKeyword);
      KeywordTokens.Add("TRUNCATE", TruncateKeyword);
      KeywordTokens.Add("COMMIT", CommitKeyword);
      KeywordTokens.Add("ROLLBACK", RollbackKeyword);
      KeywordTokens.Add("ALTER", AlterKeyword);
      KeywordTokens.Add("CREATE", CreateKeyword);
      KeywordTokens.Add("DROP", DropKeyword);
      KeywordTokens.Add("FROM", FromKeyword);
      KeywordTokens.Add("WHERE", WhereKeyword);
      KeywordTokens.Add("ORDER", OrderKeyword);
      KeywordTokens.Add("BY", ByKeyword);
      KeywordTokens.Add("GROUP", GroupKeyword);
      KeywordTokens.Add("UNION", UnionKeyword);
      KeywordTokens.Add("AS", AsKeyword);
      KeywordTokens.Add("ALL", AllKeyword);
      KeywordTokens.Add("DISTINCT", DistinctKeyword);
      KeywordTokens.Add("UNIQUE", UniqueKeyword);
      KeywordTokens.Add("INNER", InnerKeyword);
      KeywordTokens.Add("FULL", FullKeyword);
      KeywordTokens.Add("LEFT", LeftKeyword);
      KeywordTokens.Add("RIGHT", RightKeyword);
      KeywordTokens.Add("OUTER", OuterKeyword);
      KeywordTokens.Add("CROSS", CrossKeyword);
      KeywordTokens.Add("JOIN", JoinKeyword);
      KeywordTokens.Add("NULL", NullKeyword);
      KeywordTokens.Add("OR", OrKeyword);
      KeywordTokens.Add("ON", OnKeyword);
      KeywordTokens.Add("AND", AndKeyword);
      KeywordTokens.Add("INTO", IntoKeyword);
      KeywordTokens.Add("HAVING", HavingKeyword);
      KeywordTokens.Add("USING", UsingKeyword);
    }
  }
  #endregion
}
namespace Devart.Data.Sugar
{
  #region SugarDataReader2
	internal partial class SugarDataReader2 : JsonDataReader 
	{
		private SugarConnection connection;
		private string api_url;
		private int offset;
		private int pageSize;
		private ISchemaProvider table;

		internal SugarDataReader2(string url, ISugarConnection module, ISchemaProvider md, ColumnInfoCollection cols) : base(cols, 0)
		{
			this.connection = (SugarConnection)module;
			this.api_url = url;
			this.table = md;
			// Each page requests up to 500 records, starting at offset 0.
			pageSize = 500;
			offset = 0;

			Initialize();
		}

		#region overridden
		protected override void DisposeCore(bool disposing)
		{
			connection = null;
			base.DisposeCore(disposing);
		}

		public override string GetString(int i)
		{
      var method = table.GetTable(Schema[i].Name);
      // Fields of native type 14 hold JSON arrays: a single item is returned bare, while several
      // are returned as "[{a},{b}]".
      if (method.NativeType == 14)
      {
        var items = new List<string>();
        foreach (Newtonsoft.Json.Linq.JToken item in (Newtonsoft.Json.Linq.JArray)this.GetToken(i))
        {
          items.Add(this.ResolveEnumName(method, item.ToString()));
        }
        if (items.Count == 1)
          return items[0];
				return "[" + string.Join(",", items.ToArray().Select(s => "{" + s + "}")) + "]";
      }
      if (method.NativeType == 13 || method.NativeType == 15) { 
        return this.ResolveEnumName(method, this.GetToken(i).ToString());
      }
      // An e-mail array becomes "address,invalid,opt_out" entries separated by ';', with each flag
      // written as 1 or 0.
      if (Schema[i].Name == "email" && this.GetToken(i).Type == Newtonsoft.Json.Linq.JTokenType.Array)
      {
        return this.FormatEmails((Newtonsoft.Json.Linq.JArray)this.GetToken(i));
      }

			if (Schema[i].Name == "team_name" && this.GetToken(i).Type == Newtonsoft.Json.Linq.JTokenType.Array)
			{
				return this.JoinIds((Newtonsoft.Json.Linq.JArray)this.GetToken(i));
			}

			return base.GetString(i);
    }

    private string FormatEmails(Newtonsoft.Json.Linq.JArray j) {
      string s = "";
      foreach (Newtonsoft.Json.Linq.JToken item in j)
        if (!(bool)item["primary_address"]) {
          if (!string.IsNullOrEmpty(s))
            s += ";";
          s += string.Format("{0},{1},{2}", (string)item["email_address"], (bool)item["invalid_email"]? "1" : "0", (bool)item["opt_out"]? "1" : "0");
        }
      return s;
    }

    private string JoinIds(Newtonsoft.Json.Linq.JArray j)
		{
			string s = "";
			foreach (Newtonsoft.Json.Linq.JToken item in j)
			{
				if (!string.IsNullOrEmpty(s))
					s += ",";
				// The ids are joined with ',' and no spaces, e.g. "1,2"; an empty array gives an
				// empty string.
				s += (string)item["id"];
			}
      return s;
		}

		private Newtonsoft.Json.Linq.JObject LoadPage(int offset, int limit)
		{
			// Offset and limit are appended with '&', so api_url must already contain a query
			// string.
			var p = api_url + string.Format("&offset={0}&max_num={1}", offset, limit);
			return (Newtonsoft.Json.Linq.JObject)connection.GetResource(p);
		}
		#endregion
	}
  #endregion
}

#if SUGAR_COPIES // another version of 080's ColumnInfoCollection (built), which the Sugar reader and commands use
namespace Devart.Data
{
  internal sealed class ColumnList : Collection<ColumnInfo2>
  {
    private bool readOnly;

    internal ColumnList MakeReadOnly() {
      readOnly = true;
      return this;
    }

    /// <summary>
    /// This shared instance is read-only, so any attempt to change it throws
    /// InvalidOperationException.
    /// </summary>
    public static readonly ColumnList Empty = new ColumnList().MakeReadOnly();
    /// <summary>
    /// When no alias is given, the column name is used as its alias.
    /// </summary>
    internal void AddColumn(string name, string table, string alias, System.Data.DbType dbType)
    {
      if (string.IsNullOrEmpty(alias))
        alias = name;
      ColumnInfo2 column = new ColumnInfo2();
      column.Name = name;
      column.DbType = dbType;
      column.Table = table;
      column.Alias = alias;
      Add(column);
    }

		protected override void ClearItems() {
      this.asFalse();
      base.ClearItems();
    }

    protected override void InsertItem(int index, ColumnInfo2 item) {
      this.asFalse();
      base.InsertItem(index, item);
    }

    protected override void RemoveItem(int index) {
      this.asFalse();
      base.RemoveItem(index);
    }

    protected override void SetItem(int index, ColumnInfo2 item) {
      this.asFalse();
      base.SetItem(index, item);
    }

    private void asFalse()
		{
			if (readOnly)
				throw new InvalidOperationException("Collection is read-only.");
		}
  }
}
#endif

namespace Devart.Data.Sugar
{
  #region SugarConnection
  internal partial class SugarConnection : ConnectionBase, ISugarConnection, IClientContext, IDisposable
  {
    private RestConnectionOptions options;

    private string token;

    private Devart.Data.Rest.RestClient client;

    public SugarConnection(RestConnectionOptions sugarMetadataModule) : base(sugarMetadataModule, "sugar") {
      this.options = sugarMetadataModule;
    }

		internal string RestUrl
    {
      // GetServer() must end with '/' for this to form a valid path, and resource URLs passed in
      // are appended directly after "rest/v10".
      get { return options.GetServer() + "rest/v10"; }
    }

    #region overriden methods
    public string GetAccessToken()
    {
      return ExecuteWithRetry<string>(GetCurrentUserId);
    }
	#endregion

	#region api methods

	public IDataRecordReader CreateReader(string url, ISchemaProvider meta, ColumnInfoCollection cols)
	{
      return new SugarDataReader2(url, this, meta, cols);
    }

    public Newtonsoft.Json.Linq.JToken GetResource(string url)
    {
      return ExecuteWithRetry<Newtonsoft.Json.Linq.JToken>(() => {

				var headers = new Dictionary<string, string>();
				// Every request carries the token held in memory; RestoreState fills it in and
				// SaveState persists it.
				headers.Add("OAuth-Token", this.token);
				var res = client.SendRequest(this.RestUrl + url, "GET", null, null, headers, null,
				   CommandTimeout, null, null, null);
				return client.ParseResponseToken(res, false);
			});

    }

    public string GetText(string table, string sql)
    {
      return SaveRecord(table, sql, null);
    }

    public string GetTextAt(string table, string idtype, string sql)
    {
      return SaveRecord(table, sql, idtype.ToString());
    }

    public int CheckExists(string table, string sql)
    {
      var value = DeleteRecord(table, sql);
      // Returns 0 when the lookup yields null and 1 otherwise, not a count of records.
      if (value == null)
        return 0;
      return 1;
    }

    internal Newtonsoft.Json.Linq.o PostBulk(string payload)
    {
      return ExecuteWithRetry<Newtonsoft.Json.Linq.o>(() => {

				var headers = new Dictionary<string, string>();
				headers.Add("OAuth-Token", this.token);
				using (Stream stream = ToMemoryStream(payload))
				{
					// Bulk posts use the default command timeout, while GetResource uses the value
					// from d().
					var res = client.SendRequest(this.RestUrl + "/bulk", "POST", stream, "application/json;charset=\"utf-8\"", headers, null,
					   options.DefaultCommandTimeout, null, null, null);
					return client.ParseJsonArray(res, true);
				}
			});
    }
		#endregion

		#region class impliment
		public override IDataReaderCore Execute(SqlNode node, bool bs = false)
    {
      switch (node.Type)
			{
        case SqlNodeType.Union:
          return new SqlSelectQuery((ISugarConnection)this, (SqlUnion)node, bs);
				case SqlNodeType.Select:
				  return new SqlSelectQuery((ISugarConnection)this, (SqlSelect)node, bs);
				case SqlNodeType.Delete:
				  return new SugarDeleteCommand(this, (SqlDelete)node);
				case SqlNodeType.Insert:
				  return new SugarInsertCommand(this, (SqlInsert)node);
				case SqlNodeType.Update:
				  return new SugarUpdateCommand(this, (SqlUpdate)node);
				case SqlNodeType.StoredProcedure:
				  return new GetUserIdProcedureCommand(this, (SqlStoredProcedure)node);
			}
			return base.Execute(node, bs);
		}

		protected override void Disconnect()
		{
			client = null;
		}

    protected override Dictionary<string, string> GetHeaders()
    {
      var dic = new Dictionary<string, string>();
      dic["token"] = this.token;
      return dic;
    }

		protected override bool ValidateOptions(Dictionary<string, string> dic)
    {
      // State is restored only when a token was saved; a new REST client is then built with the
      // configured proxy.
      if (dic.TryGetValue("token", out token))
			{
        var handler = options.CreateProxy();
        client = new Devart.Data.Rest.RestClient(handler, false, false);
        return true;
      }
			return false;
		}

		protected override IColumnCollection CreateSession(INameMapper connection)
		{
			return new SugarSchemaBuilder(this, connection);
		}

		protected override bool IsSessionLost(System.Exception exception)
		{
			if (exception is Devart.Data.Rest.RestResponseException)
			{
        var httpError = ((Devart.Data.Rest.RestResponseException)exception).StatusCode();
        var error_message = ((Devart.Data.Rest.RestResponseException)exception).Response();
        // Only a 401 response carrying one of these two exact messages counts as an expired token,
        // so any other 401 is passed on as an ordinary error.
        if (httpError == HttpStatusCode.Unauthorized && error_message != null) {
          return ((string)error_message["error_message"] == "The access token provided is invalid." ||
          (string)error_message["error_message"] == "The access token provided has expired.");
        }
        return false;
			}
			return false;
		}

		protected override DbException WrapException(System.Exception exception)
		{
			if (exception is Devart.Data.Rest.RestResponseException)
			{
        Devart.Data.Rest.RestResponseException webError = (Devart.Data.Rest.RestResponseException)exception;
        string message = webError.Message;
        if (webError.Response() != null)
        {
          var errorToken = webError.Response()["error_message"];
          // The server's error_message replaces the exception text only when it is a string.
          if (errorToken != null && errorToken.Type == Newtonsoft.Json.Linq.JTokenType.String)
            message = (string)errorToken;
        }
				// For REST errors, the REST exception's own InnerException is wrapped rather than
				// the REST exception itself.
				return new SugarException(message, webError.InnerException);
			}
			return new SugarException(exception.Message, exception);
		}

		protected override int GetRetryLimit(ConnectionOptions key)
		{
			var connectionKey = (RestConnectionOptions)key;
			// The server, user id and password are combined with XOR, so the same credentials
			// always give the same key.
			return connectionKey.GetServer().GetHashCode() ^ connectionKey.GetUserId().GetHashCode() ^ connectionKey.GetPassword().GetHashCode();
		}
		#endregion
	  }
	#endregion
}
