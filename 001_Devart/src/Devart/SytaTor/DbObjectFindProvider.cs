/*
 * Searches database objects either by their DDL text or by the data in their tables, and reports
 * each hit as a FindObjectResult. SearchOperation turns NameFilter and FindWhat into a regex and a
 * SQL LIKE pattern and, in full-text mode, prepares the DDL generator. FullTextSearch scans each
 * object's generated DDL line by line. LookForData builds a WHERE clause over a table's columns,
 * reads the rows it selects and checks each value again with the regex. Every hit goes through an
 * AddResult overload, which stores preview text in a shared cache and hands the result to the
 * AddResultItem subscribers through the synchronizer, while operation.CancelRequested is polled
 * throughout.
 */
using Devart.SytaTor.CodeDom;
namespace Devart.SytaTor
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data;
	using System.Data.Common;
	using System.Globalization;
	using System.IO;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Threading;
	using System.Xml;
	using System.Xml.Serialization;

	using Devart.SytaTor.DbObjects;
	using Devart.SytaTor.Utils;

	using Devart.Shell;
	using Devart.Shell.Common.AsyncOperation;

	using Devart.Shell.Controls;
	using Devart.Shell.Interfaces;
	using Devart.Shell.Common.Utils;

	public abstract partial class DbObjectFindProvider : IDbObjectFindProvider
	{
		#region Fields

		private string findWhat;
		private string filter;
		private string[] ownerObjects;
		private FindOptions findOptions;

		private List<string> findTypes;
		private IDataConnectionSupport connectionSupport;
		private ISynchronizeInvoke synchronizer;
		private IFindObjectResultsControl findObjectResultsControl;
		private EventHandler<AsyncExceptionEventArgs> exceptionEventHandler;
		/// <summary>
		/// Shared with every FindObjectResult created here; the full DDL or the serialized table
		/// text is stored against the result's object so a preview can be shown later.
		/// </summary>
		private ITextCache searchResultCache = new TextCache();

		protected IDdlGenerator ddlGenerator;
		protected FindObjectOperation operation;
		/// <summary>
		/// When true, every match is reported on its own as it is found; when false, matches are
		/// gathered and reported once per object or table.
		/// </summary>
		private bool showOnlyPreview = true;

		/// <summary>
		/// Regex built from the name filter by SearchOperation; it is empty when the filter holds
		/// only asterisks.
		/// </summary>
		protected string objectSearchPattern;
		protected string dataSearchPattern;
		/// <summary>
		/// SQL LIKE form of FindWhat with each single quote doubled, so it can sit inside a quoted
		/// SQL literal.
		/// </summary>
		protected string dataSearchPatternConverted;
		/// <summary>
		/// {0} takes the table's full name and {1} the clause from GenerateWhereClause; TOP 500
		/// caps the rows read from each table.
		/// </summary>
		protected string selectClausePattern = "SELECT TOP 500 * FROM {0} {1}";

		private ICodeFormatter codeFormatter;

		private EventHandler operationStart;
		private EventHandler<EventArgs<bool>> operationStop;
		private DelegateAddItem addItemHandler;
		private ICollection<string> objectNames;

		#endregion

		#region Abstract Methods

		public abstract List<string> GetSearchObjectTypes(ObjectSearchMode mode);

		public abstract string[] GetAvailableDatabases();

		#endregion

		#region Constructor

		protected DbObjectFindProvider()
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Looks up the results tool window on first use; if it is missing or the lookup throws
		/// InvalidOperationException, null is returned and the lookup is tried again on the next
		/// access.
		/// </summary>
		protected IFindObjectResultsControl ResultsControl
		{
			get
			{
				if (findObjectResultsControl == null)
				{
					try
					{
						IToolWindow toolWindow =
							ServiceManager.Windows.FindToolWindow(ToolWindows.FindObjectResults);

						if (toolWindow != null)
						{
							findObjectResultsControl = (IFindObjectResultsControl)toolWindow.HostedControl;
						}
					}
					catch (InvalidOperationException)
					{
					}
				}

				return findObjectResultsControl;
			}
		}

		/// <summary>
		/// Created on first use from the provider's container, so ConnectionSupport must be set
		/// before any text is formatted.
		/// </summary>
		private ICodeFormatter TextFormatter
		{
			get
			{
				if (codeFormatter == null)
				{
					IIocContainer container = ServiceManager.GetContainer(ConnectionSupport.Provider);
					codeFormatter = container.ResolveDbLanguage().CreateFormatter();
				}
				return codeFormatter;
			}
		}

		public IDataConnectionSupport ConnectionSupport
		{
			get
			{
				return connectionSupport;
			}
			// The value must not be null, because the setter subscribes to its Closing event; the
			// handler is moved off the previous connection so that only the current one can cancel
			// the search.
			set
			{
				if (connectionSupport != null)
					connectionSupport.Closing -= DataConnectionSupport_Closing;

				connectionSupport = value;
				connectionSupport.Closing += DataConnectionSupport_Closing;
			}
		}

		/// <summary>
		/// Closing the connection cancels a search that is still running, so it does not go on
		/// querying a closed connection.
		/// </summary>
		private void DataConnectionSupport_Closing(object sender, EventArgs e)
		{
			if (operation != null && !operation.IsDone)
				operation.Cancel();
		}

		public string FindWhat
		{
			get { return findWhat; }
			// Clearing the derived patterns makes SearchOperation rebuild them from the new text.
			set
			{
				findWhat = value;
				dataSearchPattern = String.Empty;
				dataSearchPatternConverted = String.Empty;
			}
		}

		public string NameFilter
		{
			get { return filter; }
			set
			{
				filter = value;
				objectSearchPattern = String.Empty;
			}
		}

		public ICollection<string> ObjectNames
		{
			get
			{
				return this.objectNames;
			}
			set
			{
				this.objectNames = value;
			}
		}

		public string[] OwnerObjects
		{
			get { return ownerObjects; }
			set { ownerObjects = value; }
		}

		public FindOptions FindOptions
		{
			get
			{
				return findOptions;
			}
			set
			{
				findOptions = value;
			}
		}

		public List<string> FindTypes
		{
			get
			{
				return this.findTypes;
			}
			set
			{
				this.findTypes = value;
			}
		}

		public virtual string GetTypeGroupName(string typeName)
		{
			return null;
		}
		#endregion

		#region IDbObjectFindProvider Members

		/// <summary>
		/// The DDL generator is aborted first so that generation stops, and then the operation
		/// itself is flagged as cancelled.
		/// </summary>
		public void CancelOperation()
		{
			if (ddlGenerator != null)
			{
				ddlGenerator.Abort();
			}
			if (operation != null)
			{
				operation.Cancel();
			}
		}

		public virtual List<string> GetAllObjects(string database, string type, IAsyncOperation asyncCallback)
		{
			return new List<string>();
		}

		public virtual bool IsSystemDatabase(string database)
		{
			return false;
		}

		#endregion

		#region Protected Members

		/// <summary>
		/// Needs filter, findWhat and operation to be set. A filter such as "*" or "**" trims to
		/// empty, which gives an empty object pattern. In Names mode the user's wildcard and
		/// whole-word options are used; in other modes wildcards are always on, and whether the
		/// filter contains a wildcard is passed in the argument position that Names mode uses for
		/// whole-word matching.
		/// </summary>
		protected virtual void SearchOperation()
		{
			objectSearchPattern = filter;
			dataSearchPattern = findWhat;

			if (filter.Trim(new char[] { '*' }) == String.Empty)
				objectSearchPattern = String.Empty;
			else
				if (operation.SearchMode == ObjectSearchMode.Names)
					objectSearchPattern = Devart.Shell.Common.Utils.MiscUtils.GetRegexpPattern(objectSearchPattern, FindOptions.UseWildCards, FindOptions.MatchWholeWord, true);
				else
				{
					bool useWildCards = Devart.Shell.Common.Utils.MiscUtils.WildCardExist(objectSearchPattern);
					objectSearchPattern = Devart.Shell.Common.Utils.MiscUtils.GetRegexpPattern(objectSearchPattern, true, useWildCards, true);
				}

			// Upper-casing the text pairs with the UPPER(column) LIKE condition that
			// GetSubCondition returns when case is ignored.
			if (!FindOptions.MatchCase)
				dataSearchPattern = dataSearchPattern.ToUpper();

			dataSearchPatternConverted = Devart.Shell.Common.Utils.MiscUtils.GetSqlPattern(dataSearchPattern, FindOptions.UseWildCards, false).Replace("'", "''");
			dataSearchPattern = Devart.Shell.Common.Utils.MiscUtils.GetRegexpPattern(dataSearchPattern, FindOptions.UseWildCards, FindOptions.MatchWholeWord, true);

			// Only the full-text search needs a DDL generator.
			if (operation.SearchMode == ObjectSearchMode.FullText)
			{
				PrepareDdlGenerator();
			}
		}

		protected void FullTextSearch()
		{
			int line = 0;
			char[] carret = new char[] { '\n' };
			char[] trim = new char[] { '\n', '\r', '\0' };
			ISchemaObjectNameConverter nameConverter =
				ServiceManager.GetContainer(connectionSupport.Provider).Resolve<ISchemaObjectNameConverter>();

			// Runs once per generated object. Throwing OperationCanceledException is what stops
			// GenerateDdl; a plain return would only skip this one object.
			EventHandler<ObjectDdlGeneratedEventArgs> handler = delegate(object sender, ObjectDdlGeneratedEventArgs e)
			{
				if (operation.CancelRequested)
				{
					throw new OperationCanceledException();
				}

				if (String.IsNullOrEmpty(e.Name))
				{
					return;
				}

				string ddl = e.Ddl;
				line = 0;

				Match match;
				string matchLineText = String.Empty;
				RegexOptions rgOptions = RegexOptions.None;

				if (!FindOptions.MatchCase)
				{
					rgOptions = RegexOptions.IgnoreCase;
				}

				StringBuilder matches = new StringBuilder();

				// Formatting happens before the split, so line numbers refer to the formatted
				// text, which is also the text cached for the preview.
				ddl = FormatObjectText(e.DbObject, ddl);

				List<Tuple<int, string>> matchTuples = new List<Tuple<int, string>>();

				foreach (string s in ddl.Split(carret))
				{
					// Only the first line passes through GetCorrectedFirstDdlString, where
					// subclasses can adjust it for the object type.
					matchLineText = (line == 0) ?
						GetCorrectedFirstDdlString(s, e.ObjectType) : s;

					line++;

					// The trim removes the \r left behind when splitting \r\n text. Each match
					// gives its own entry, so two matches on one line give two results with the
					// same line number.
					match = Regex.Match(matchLineText.Trim(trim), dataSearchPattern, rgOptions);
					while (match.Success)
					{
						if (operation.CancelRequested)
						{
							// This return leaves only the current object's handler; the handler
							// throws OperationCanceledException on the next object.
							return;
						}

						if (showOnlyPreview == true)
						{
							DbObjectInfo info = new DbObjectInfo(e.Owner, e.Schema, e.Name, e.ObjectType, null, null, nameConverter);
							// Save match data in catche to be able show text preview.
							AddResult(info, line, matchLineText.Trim(trim));
						}
						else
						{
							matchTuples.Add(new Tuple<int, string>(line, matchLineText));
						}

						match = match.NextMatch();
					}
				}

				// The list is filled only when showOnlyPreview is false, so this reports one
				// result per object with all its matching lines.
				if (matchTuples.Count > 0)
				{
					operation.StatusBarText(e.Owner, e.Name, true);

					DbObjectInfo info = new DbObjectInfo(e.Owner, e.Schema, e.Name, e.ObjectType, null, null, nameConverter);

					AddResult(info, (IEnumerable<Tuple<int, string>>)matchTuples, ddl);
				}
			};

			ddlGenerator.ObjectDdlGenerated += handler;
			try
			{
				ddlGenerator.GenerateDdl();
			}
			finally
			{
				// Detaching the handler and clearing the generator's object info in finally, even
				// after a cancel or an error, keeps a later search from attaching a second
				// handler.
				ddlGenerator.ObjectDdlGenerated -= handler;
				ddlGenerator.ClearObjectInfo();
			}
		}

		/// <summary>
		/// Returns true only when one match covers the whole string: pattern "ab" matches "ab" but
		/// not "abc".
		/// </summary>
		protected bool IsMatch(string s, string searchPattern, bool ignoreCase)
		{
			Match match;

			if (ignoreCase)
			{
				match = Regex.Match(s, searchPattern, RegexOptions.IgnoreCase);
			}
			else
			{
				match = Regex.Match(s, searchPattern);
			}

			return match.Success && match.Length == s.Length;
		}

		/// <summary>
		/// Hook that lets subclasses correct the first DDL line; the base returns it unchanged.
		/// </summary>
		protected virtual string GetCorrectedFirstDdlString(string str, string type)
		{
			return str;
		}

		/// <summary>
		/// For owner "db" and databases a and b this gives "db in ('a', 'b')", with each name's
		/// quotes doubled by the converter. It returns an empty string when there are no databases
		/// or CheckAllOwners is set.
		/// </summary>
		protected string GetSchemaSearchString(string owner, string[] dataBases, ISchemaObjectNameConverter nameConverter)
		{
			bool flag = false;

			StringBuilder searchString = new StringBuilder();

			string schemaSearchString = String.Empty;

			if (dataBases != null && dataBases.Length > 0 && !FindOptions.CheckAllOwners)
			{
				flag = false;

				foreach (string d in dataBases)
					searchString.Append(
					GetObjectSearchString(ref flag, owner,
					String.Format(CultureInfo.InvariantCulture, "{0}{1}{0}",
					"\u0027", nameConverter.DoubleStringQuote(d))));
			}

			schemaSearchString = searchString.ToString();

			if (schemaSearchString != String.Empty)
				schemaSearchString += ")";

			return schemaSearchString;
		}

		/// <summary>
		/// flag tracks whether the opening "field in (" has been written yet; callers must add the
		/// closing parenthesis themselves.
		/// </summary>
		protected string GetObjectSearchString(ref bool flag, string field, string meaning)
		{
			string objectSearchString = String.Empty;

			if (!flag)
			{
				flag = true;
				objectSearchString = field + " in (" + meaning;
			}
			else
				objectSearchString += ", " + meaning;

			return objectSearchString;
		}

		protected virtual string GetSchemaTableQuery(string tableName)
		{
			return String.Format(CultureInfo.InvariantCulture, "SELECT * FROM {0}", tableName);
		}

		/// <summary>
		/// Renames the given table to "CacheTable" and writes it as indented XML under a "data"
		/// root element.
		/// </summary>
		protected string DataTableToString(DataTable dataTable)
		{
			string text = String.Empty;

			using (StringWriter sw = new StringWriter())
			{
				using (XmlTextWriter tw = new XmlTextWriter(sw))
				{
					dataTable.TableName = "CacheTable";

					tw.Formatting = System.Xml.Formatting.Indented;

					tw.WriteStartDocument();
					tw.WriteStartElement("data");

					((IXmlSerializable)dataTable).WriteXml(tw);

					tw.WriteEndElement();
					tw.WriteEndDocument();

					tw.Flush();
					tw.Close();

					sw.Flush();
					text = sw.ToString();
				}
			}

			return text;
		}

		/// <summary>
		/// Tables whose full name contains "xml" in any case are skipped. A failure while reading
		/// the schema ends the search of this table silently unless ConnectionSupport judges it
		/// fatal, in which case it is rethrown.
		/// </summary>
		protected void LookForData(DbObjectInfo info)
		{
			IDataReader reader = null;
			DataTable schemaTable = null;

			try
			{
				if (operation.CancelRequested || info.FullName.ToLower().IndexOf("xml") >= 0)
					return;

				schemaTable = QueryHelper.GetSchemaTable(ConnectionSupport, GetSchemaTableQuery(info.FullName));
			}
			catch (Exception exc)
			{
				if (ConnectionSupport.IsFatalError(exc))
					throw;

				return;
			}

			string whereClause = GenerateWhereClause(dataSearchPatternConverted, schemaTable.Rows,
				schemaTable.Columns.IndexOf("ColumnName"));

			// An empty clause means no column passed CheckColumnType, so no query is run.
			if (whereClause == String.Empty)
				return;
			try
			{

				if (operation.CancelRequested)
					return;

				reader = QueryHelper.ExecuteReader(operation.Command,
					String.Format(selectClausePattern, info.FullName, whereClause),
					this.ConnectionSupport.ServerInformation);

				if (reader == null || operation.CancelRequested)
					return;


				// The schema is replaced by the reader's own schema so that row i lines up with
				// reader column i.
				schemaTable = reader.GetSchemaTable();

				int matchColumnCount = 0;

				int matchesGlobalCount = 0;
				DataTable resultData = null;

				while (reader.Read())
				{
					// The result table is built on the first row read, with one column for each
					// reader column.
					if (resultData == null)
					{
						resultData = new DataTable();

						for (int i = 0; i < reader.FieldCount; ++i)
						{
							resultData.Columns.Add().ColumnName = schemaTable.Rows[i]["ColumnName"].ToString();
						}
					}

					bool foundMatch = false;
					string matchedColumnName = String.Empty;
					string matchedColumnCondition = String.Empty;
					string matchText = String.Empty;
					List<object> matchDataRow = new List<object>();

					for (int i = 0; i < reader.FieldCount; ++i)
					{
						matchText = string.Empty;
						if (operation.CancelRequested)
							return;
						// Skipped columns still add an empty string, so each stored row keeps one
						// value per column.
						if (reader.GetValue(i) == null || !CheckColumnType(Convert.ToInt32(schemaTable.Rows[i]["ProviderType"])))
						{
							matchDataRow.Add(matchText);
							continue;
						}

						// Newlines are removed so that the value previews as one line.
						matchText = GetValueSafe(reader, i).Replace("\r\n", "").Replace("\n", "");

						// Add data even for not math columns.
						matchDataRow.Add(matchText);

						RegexOptions rgOptions = RegexOptions.Multiline;

						if (!FindOptions.MatchCase)
						{
							rgOptions |= RegexOptions.IgnoreCase;
						}

						MatchCollection match = Regex.Matches(matchText, dataSearchPattern, rgOptions);
						if (match.Count > 0)
						{
							// Process search data.
							matchedColumnName = schemaTable.Rows[i]["ColumnName"].ToString();
							// The condition for the matching column, built the same way as in the
							// WHERE clause, is kept with the result.
							matchedColumnCondition = String.Format(
									GetSubCondition(Convert.ToInt32(schemaTable.Rows[i]["ProviderType"])),
									info.NameConverter.Validate(matchedColumnName, ValidateOptions.Full),
									dataSearchPatternConverted
								);

							if (operation.CancelRequested)
								return;

							// Show status bar's working info.
							operation.StatusBarText(info.Database, info.Name, true);

							if (showOnlyPreview == true)
							{
								DbObjectInfo objectInfo = new DbObjectInfo(info.Database, info.Schema, matchedColumnName, "Column", info.Name, info.DbType, info.NameConverter);

								// Save match data in cache to be able to show text preview.
								AddResult(objectInfo, matchColumnCount, matchedColumnCondition, matchText);
							}

							// Remember result table for full mode.
							foundMatch = true;

							// Get count result matches.
							matchesGlobalCount += match.Count;
						}
					}

					// Process result of SQL query.
					if (foundMatch)
					{
						// Counts matching rows; its value before the increment is the location
						// given to preview results, so hits in the first matching row get location
						// 0.
						matchColumnCount++;
						// Remember result value for full mode.
						resultData.Rows.Add(matchDataRow.ToArray());
					}

					if (operation.CancelRequested)
						return;
				}

				// In gathered mode each table gives one result that holds its matching rows as XML
				// and the total number of regex matches.
				if (showOnlyPreview == false && matchColumnCount > 0)
				{
					DbObjectInfo objectInfo = new DbObjectInfo(info.Database, info.Schema, info.Name, info.DbType, null, null, info.NameConverter);

					AddResult(objectInfo, DataTableToString(resultData), matchesGlobalCount);
				}
			}
			catch (Exception exc)
			{
				// Non-fatal errors end this table's search quietly; the reader is closed in every
				// case.
				if (ConnectionSupport.IsFatalError(exc))
					throw;
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}
		}

		/// <summary>
		/// For accepted columns A and B with case ignored and pattern %X%, this builds " WHERE
		/// UPPER(A) LIKE '%X%' OR UPPER(B) LIKE '%X%'", with the column names as returned by
		/// Validate. It returns empty when no column is accepted.
		/// </summary>
		protected string GenerateWhereClause(string pattern, DataRowCollection rows, int columnNumber)
		{
			StringBuilder result = new StringBuilder();
			bool multiColumn = false;
			int dataTypeNumber;

			ISchemaObjectNameConverter nameConverter =
				ServiceManager.GetContainer(connectionSupport.Provider).Resolve<ISchemaObjectNameConverter>();

			foreach (DataRow column in rows)
			{
				dataTypeNumber = Convert.ToInt32(column["ProviderType"]);
				if (CheckColumnType(dataTypeNumber) == true)
				{
					result.Append(multiColumn ? " OR " : " ");
					result.AppendFormat(GetSubCondition(dataTypeNumber),
						nameConverter.Validate(column[columnNumber] as string, ValidateOptions.Full),
						pattern);

					multiColumn = true;
				}
			}

			if (result.Length > 0)
			{
				result.Insert(0, " WHERE");
			}

			return result.ToString();
		}

		/// <summary>
		/// Hook that lets subclasses exclude column types by provider type id; the base accepts
		/// every type.
		/// </summary>
		protected virtual bool CheckColumnType(int type)
		{
			return true;
		}

		/// <summary>
		/// Builds the object info with an empty schema and the connection's name converter.
		/// </summary>
		protected void AddResult(string database, string owner, string ownerType, string objectName, string objectType, int location, string matchData)
		{
			DbObjectInfo info = new DbObjectInfo(database, String.Empty, objectName, objectType, owner, ownerType,
				ServiceManager.GetContainer(this.connectionSupport.Provider).Resolve<ISchemaObjectNameConverter>());

			// Adds a result with the given location and match text; owner and ownerType only
			// go into the DbObjectInfo.
			AddResult(info, location, matchData);
		}

		/// <summary>
		/// Stores the serialized data in the cache under the result's object and then invokes the
		/// subscribers through the synchronizer. The 10 ms pause happens even when there are no
		/// subscribers.
		/// </summary>
		protected void AddResult(DbObjectInfo info, string matchData, int matchesCount)
		{
			if (addItemHandler != null)
			{
				FindObjectResult fo = new FindObjectResult(connectionSupport, info, matchesCount, searchResultCache);
				this.searchResultCache.AddObject(fo.CreateDbObject(), matchData);

				synchronizer.Invoke(addItemHandler, new object[] { fo });
			}
			Thread.Sleep(10);
		}

		/// <summary>
		/// Trailing \n and \0 characters are trimmed from the match text before the result is
		/// created.
		/// </summary>
		protected void AddResult(DbObjectInfo info, int location, string sqlPattern, string matchData)
		{
			if (addItemHandler != null)
			{
				this.synchronizer.Invoke(this.addItemHandler, new object[] {
					 new FindObjectResult(this.connectionSupport, info, location, sqlPattern, matchData.TrimEnd(new char[] { '\n', '\0' }), this.searchResultCache) });
			}
			Thread.Sleep(10);
		}

		/// <summary>
		/// Caches the whole DDL for the object and then reports one result that holds every
		/// matching line.
		/// </summary>
		protected void AddResult(DbObjectInfo info, IEnumerable<Tuple<int, string>> matches, string ddl)
		{
			if (addItemHandler != null)
			{
				FindObjectResult fo = new FindObjectResult(this.connectionSupport, info, matches, this.searchResultCache);
				this.searchResultCache.AddObject(fo.CreateDbObject(), ddl);

				this.synchronizer.Invoke(this.addItemHandler, new object[] { fo });
			}
			Thread.Sleep(10);
		}

		/// <summary>
		/// Reports a match with an empty SQL pattern, as the full-text search does.
		/// </summary>
		protected void AddResult(DbObjectInfo info, int location, string matchData)
		{
			AddResult(info, location, String.Empty, matchData);
		}
		#endregion

		#region Private methods

		/// <summary>
		/// {0} is the validated column name and {1} the converted pattern. The UPPER form relies on
		/// SearchOperation having upper-cased the pattern when case is ignored.
		/// </summary>
		protected virtual string GetSubCondition(int typeId)
		{
			if (FindOptions.MatchCase)
				return "{0} LIKE '{1}'";
			else
				return "UPPER({0}) LIKE '{1}'";
		}
		/// <summary>
		/// The generator is resolved and subscribed to only once, but its connection is set again
		/// on every call so it follows the current ConnectionSupport.
		/// </summary>
		private void PrepareDdlGenerator()
		{
			if (ddlGenerator == null)
			{
				ddlGenerator = ServiceManager.GetContainer(ConnectionSupport.Provider).Resolve<IDdlGenerator>();
				ddlGenerator.UseDefaultErrorHandler = false;
				ddlGenerator.AnalyseDependencies = false;
				ddlGenerator.Error += ddlGenerator_Error;
			}
			ddlGenerator.ConnectionSupport = connectionSupport;
		}

		/// <summary>
		/// Leading control characters are removed before formatting. DbSourceObject text is
		/// returned as it is unless a subclass overrides CanFormatObjectText.
		/// </summary>
		private string FormatObjectText(IDbObject dbObject, string text)
		{
			if (CanFormatObjectText(dbObject))
			{
				int start = 0;
				for (; start < text.Length; start++)
					if (!char.IsControl(text[start]))
						break;
				text = TextFormatter.FormatText(text.Substring(start));
			}
			return text;
		}
		protected virtual bool CanFormatObjectText(IDbObject dbObject)
		{
			return !(dbObject is DbSourceObject);
		}
		/// <summary>
		/// Byte arrays are decoded with the system default encoding; Convert.ToString turns DBNull
		/// into an empty string.
		/// </summary>
		private string GetValueSafe(IDataReader matchDataReader, int i)
		{
			object value = matchDataReader.GetValue(i);
			if (!Convert.IsDBNull(value) && value is byte[])
				return Encoding.Default.GetString(value as byte[]);
			else
				return Convert.ToString(value);
		}
		/// <summary>
		/// Exceptions are reported only when the operation was not cancelled, so errors raised by a
		/// cancel are ignored.
		/// </summary>
		private void OperationExceptionHandler(object sender, AsyncExceptionEventArgs e)
		{
			if (!((Devart.Shell.Common.AsyncOperation.AsyncOperation)sender).CancelRequested)
			{
				ServiceManager.HandleException(sender, e.Exception);
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// The event accessors combine delegates into private fields, which the Call methods and
		/// AddResult check for null before invoking.
		/// </summary>
		public event EventHandler OperationStart
		{
			add { this.operationStart = (EventHandler)Delegate.Combine(this.operationStart, value); }
			remove { this.operationStart = (EventHandler)Delegate.Remove(this.operationStart, value); }
		}

		public event EventHandler<EventArgs<bool>> OperationStop
		{
			add { this.operationStop = (EventHandler<EventArgs<bool>>)Delegate.Combine(this.operationStop, value); }
			remove { this.operationStop = (EventHandler<EventArgs<bool>>)Delegate.Remove(this.operationStop, value); }
		}

		public event DelegateAddItem AddResultItem
		{
			add { this.addItemHandler = (DelegateAddItem)Delegate.Combine(this.addItemHandler, value); }
			remove { this.addItemHandler = (DelegateAddItem)Delegate.Remove(this.addItemHandler, value); }
		}

		private void CallOperationStart()
		{
			if (this.operationStart != null)
				this.operationStart(this, EventArgs.Empty);
		}

		/// <summary>
		/// Tells subscribers whether the search was cancelled, and then brings the results tool
		/// window forward when a window service is available.
		/// </summary>
		private void CallOperationStop(bool isCanceled)
		{
			if (this.operationStop != null)
				this.operationStop(this, new EventArgs<bool>(isCanceled));

			IWindowService windowService = ServiceManager.TryGetService<IWindowService>();
			if (windowService != null)
			{
				try
				{
					IToolWindow toolWindow = ServiceManager.Windows.FindToolWindow(ToolWindows.FindObjectResults);
					if (toolWindow != null)
					{
						toolWindow.Activate();
					}
				}
				catch (InvalidOperationException)
				{
				}
			}
		}

		private void Operation_Stopped(object sender, AsyncOperationEventArgs e)
		{
			CallOperationStop(e.AsyncOperation.CancelRequested);
		}

		/// <summary>
		/// Marks each generation error as handled and asks the generator to continue, so one
		/// failing object does not stop the scan.
		/// </summary>
		private void ddlGenerator_Error(object sender, DbObjectErrorEventArgs e)
		{
			e.Handled = true;
			e.Action = ErrorAction.Continue;
		}
		#endregion
	}
}
