/*
 * Builds DDL scripts for chosen database objects in two phases. Callers register objects with
 * AddObjectInfo, which stores them in objectsInfo, a nested sorted map keyed by group, then owner,
 * then schema. GenerateDdl first walks that map and runs the describer for each group and owner
 * pair. The describer's events feed back into this class: they cancel groups or objects, pick up
 * table triggers, record errors and report progress. It may then sort the objects by dependencies
 * and build each object's text, inserting USE and delimiter switches and formatting. Each finished
 * item goes to the ObjectDdlGenerated event and, when requested, into a DdlCollection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

using Devart.Shell;
using Devart.Shell.Utils;
using Devart.SytaTor;
using Devart.SytaTor.Data;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.Utils;
using Devart.SytaTor.CodeDom;

namespace Devart.SytaTor.Wizards {
	// Описывает и генерирует ДДЛ для указанных объектов
	public abstract class DdlGenerator : IDdlGenerator {
		/// <summary>
		/// CreateDescriber is abstract and is called here from the base constructor, so it runs
		/// before any derived constructor body and can't rely on fields set there. The handlers
		/// subscribed below are the only way describing reports back to this class.
		/// </summary>
		protected DdlGenerator() {
			describer = CreateDescriber();
			describer.Failed += new EventHandler<AsyncExceptionEventArgs>(_describer_Failed);
			describer.ObjectDescribed += new EventHandler<ObjectDescribedEventArgs>(_describer_ObjectDescribed);
			describer.ObjectDescribing += new EventHandler<ObjectDescribingEventArgs>(_describer_ObjectDescribing);
			describer.GroupDescribing += new EventHandler<GroupDescribingEventArgs>(_describer_GroupDescribing);
			describer.Progress += new EventHandler<DescribeProgressEventArgs>(_describer_Progress);
			describer.Error += new EventHandler<DbObjectErrorEventArgs>(_describer_Error);
		}
		
		// наследники должны в дочернем классе создавать дескрайбер для ДДЛ объекта
		private IDbObjectDescriber describer;
		
		/// <summary>
		/// Both are passed on to the describer and are also used directly to look up databases by
		/// name.
		/// </summary>
		private IDataConnectionSupport connectionSupport;
		private IDbCommandExtension command;
		
		private bool analyseDependencies;
		/// <summary>
		/// Set by Abort and reset at the start of each run; while set, OnOperationProgress raises
		/// no events.
		/// </summary>
		private bool aborted;
		// used during describing/generating objects, to read properties values
		protected bool useIncludeTriggers;
		
		/// <summary>
		/// Taken from the language service in the ConnectionSupport setter and used to quote bare
		/// object names in header comments.
		/// </summary>
		private SchemaObjectNameConverter nameConverter;
		private bool useDefaultErrorHandler = true;
		/// <summary>
		/// Becomes true once an error is answered with IgnoreAll, so later describer errors get
		/// IgnoreAll without a prompt; reset on each run.
		/// </summary>
		private bool ignoreAllErrors;
		/// <summary>
		/// groupCount is the number of group and owner pairs in objectsInfo, and groupIndex counts
		/// those finished; together they drive the first half of the progress range.
		/// </summary>
		private int groupCount;
		private int groupIndex;
		private IOptionGroup options;
		/// <summary>
		/// Objects whose describing raised an error, mapped to the first exception seen. In the
		/// build phase these get a commented error message instead of DDL. Created lazily and
		/// cleared at the start and end of each run.
		/// </summary>
		private Dictionary<IDbObject, Exception> failedObjects;
		// catalogs, schemas and other object list for describing
		protected SortedList<string, SortedList<string, SortedList<string, IList>>> objectsInfo =
			new SortedList<string, SortedList<string, SortedList<string, IList>>>(ObjectNameComparer.Create());
		/// <summary>
		/// The last reported progress values, kept so that an identical progress report is not
		/// raised twice.
		/// </summary>
		private string lastOwnerName = string.Empty;
		private string lastObjectName = string.Empty;
		private string lastGroupName = string.Empty;
		private string lastSubgroupName = string.Empty;
		private int lastPosition = -1;
		

		private bool generateComments = true;

		/// <summary>
		/// Commented messages for errors reported against a whole group rather than against
		/// objects; emitted as a single trailing item after all objects.
		/// </summary>
		private StringBuilder groupErrors;


		// object list that was described
		protected List<IDbObject> describedObjects;
		// used in AfterObjectDescribed function 
		protected List<IDbObject> tempDescribedObjects;
		/// <summary>
		/// Shared scratch buffer; it is emptied before each object and each appendix is built.
		/// </summary>
		protected StringBuilder text = new StringBuilder();

		/// <summary>
		/// Receives described objects bucketed by GetSortGroupName; its returned list replaces
		/// describedObjects, so that list's order becomes the script order.
		/// </summary>
		protected abstract List<IDbObject> SortByDependencies(IDictionary<string, IList<IDependencySortProvider>> objectsByTypes);
		protected abstract string GetSortGroupName(string type);
		/// <summary>
		/// Created from the language service whenever ConnectionSupport changes; every formatting
		/// call below relies on it.
		/// </summary>
		protected ICodeFormatter sqlFormatter;
		/// <summary>
		/// Written by the describer's Failed handler during Invoke and checked right after Invoke
		/// returns.
		/// </summary>
		private Exception describeException;

		protected abstract IDbObjectDescriber CreateDescriber();

		/// <summary>
		/// When true, the run emits every described object with empty DDL text and skips building,
		/// dropping and formatting.
		/// </summary>
		private bool noDdlGenerate;
		public bool NoDdlGenerate {
			get { return noDdlGenerate; }
			set { noDdlGenerate = value; }
		}
		#region Events

		/// <summary>
		/// The Synchronized accessors lock on the instance while handlers are added or removed.
		/// </summary>
		private EventHandler<DescribeProgressEventArgs> progress;

		public event EventHandler<DescribeProgressEventArgs> Progress {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { progress += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { progress -= value; }
		}
		
		private EventHandler<ObjectDdlGeneratedEventArgs> objectDdlGenerated;

		public event EventHandler<ObjectDdlGeneratedEventArgs> ObjectDdlGenerated {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { objectDdlGenerated += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { objectDdlGenerated -= value; }
		}

		private EventHandler<DbObjectErrorEventArgs> error;

		public event EventHandler<DbObjectErrorEventArgs> Error {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { error += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { error -= value; }
		}
		#endregion

		#region Properties
		/// <summary>
		/// Acts only when the value changes. It pushes the connection to the describer, then takes
		/// the name converter and a new formatter from the language service named by the factory.
		/// </summary>
		public IDataConnectionSupport ConnectionSupport {
			get { return connectionSupport; }
			set {
				if (connectionSupport != value) {
					connectionSupport = value;
					describer.ConnectionSupport = connectionSupport;
					IDbLanguageService languageService = Devart.Shell.ServiceManager.Languages.GetLanguageService(ConnectionSupport.Factory.LanguageServiceId) as IDbLanguageService;
					nameConverter = languageService.NameConverter as SchemaObjectNameConverter;
					sqlFormatter = languageService.CreateFormatter();
				}
			}
		}

		/// <summary>
		/// SchemaOnly is stored in the describer as SchemaAndData, so after setting through here
		/// the getter never returns SchemaOnly.
		/// </summary>
		public SchemaType SchemaType {
			get { return describer.SchemaType; }
			set { describer.SchemaType = value == SchemaType.SchemaOnly ? SchemaType.SchemaAndData : value; }
		}

		public IDbCommandExtension Command {
			get { return command; }
			set {
				command = value;
				describer.Command = command;
			}
		}

		/// <summary>
		/// When true, described objects are reordered by SortByDependencies, and appendices from
		/// DependencySorter are emitted after their objects.
		/// </summary>
		public bool AnalyseDependencies {
			get { return analyseDependencies; }
			set {
				if (analyseDependencies != value) {
					analyseDependencies = value;
				}
			}
		}

		/// <summary>
		/// True shows a message box for each describer error; false routes errors to the Error
		/// event instead.
		/// </summary>
		public bool UseDefaultErrorHandler {
			get { return useDefaultErrorHandler; }
			set { useDefaultErrorHandler = value; }
		}

		public bool ForceRefresh {
			get { return describer.ForceRefresh; }
			set { describer.ForceRefresh = value; }
		}

		/// <summary>
		/// The same option group is shared with the describer; GenerateDdl reads its values as
		/// booleans by name.
		/// </summary>
		public IOptionGroup Options {
			get { return options; }
			set {
				options = value;
				describer.Options = options;
			}
		}
		#endregion // Properties

		#region Public methods
		/// <summary>
		/// Splits the objects by SchemaName and registers each bucket as one list criterion. For
		/// example, objects in schemas A, A and B give two calls: one with two objects and one with
		/// one.
		/// </summary>
		public void AddObjectInfo(string owner, string objectType, ICollection<IDbObject> dbObjects) {
			Dictionary<string, IList<IDbObject>> dbObjectsBySchema = new Dictionary<string, IList<IDbObject>>();

			foreach (DbObject dbObject in dbObjects) {
				if (!dbObjectsBySchema.ContainsKey(dbObject.SchemaName)) {
					dbObjectsBySchema.Add(dbObject.SchemaName, new List<IDbObject>());
				}

				dbObjectsBySchema[dbObject.SchemaName].Add(dbObject);
			}

			foreach (KeyValuePair<string, IList<IDbObject>> keyValuePair in dbObjectsBySchema) {
				AddObjectInfo(owner, objectType, keyValuePair.Key, (object)keyValuePair.Value);
			}
		}

		public void AddObjectInfo(string owner, string objectType, string schema, ICollection<string> names) {
			AddObjectInfo(owner, objectType, schema, (object)names);
		}

		public void AddObjectInfo(string owner, string objectType, string schema, string name) {
			AddObjectInfo(owner, objectType, schema, (object)name);
		}

		public void AddObjectInfo(string owner, string objectType, IDbObject dbObject) {
			AddObjectInfo(owner, objectType, dbObject.SchemaName, (object)dbObject);
		}

		/// <summary>
		/// objectsInfo keeps its entries across runs until this is called.
		/// </summary>
		public void ClearObjectInfo() {
			objectsInfo.Clear();
		}

		/// <summary>
		/// The describer's cancel makes CancelRequested true after Invoke. GenerateDdl turns that
		/// into an OperationAbortedException and returns null.
		/// </summary>
		public void Abort() {
			aborted = true;
			describer.Cancel();
		}

		public void GenerateDdl() {
			GenerateDdl(false);
		}

		/// <summary>
		/// The same run as GenerateDdl, but the items are also collected and returned.
		/// </summary>
		public IDdlCollection GetDdlCollection() {
			return GenerateDdl(true);
		}
		#endregion // Public methods

		#region Overridable methods/properties

		/// <summary>
		/// Prefix for each line of the error comments that are written into the script.
		/// </summary>
		protected virtual string StartCommentString {
			get { return "--"; }
		}

		/// <summary>
		/// Returns null by default. When AnalyseDependencies is on, its Appendices are read for
		/// every generated object.
		/// </summary>
		protected virtual IDependencySorter DependencySorter {
			get { return null; }
		}

		// возвращает DdlCollection если fillCollection = true
		protected virtual IDdlCollection GenerateDdl(bool fillCollection) {
			// The hook runs before any option is read or any state is reset.
			PreGenerateDDL();
			// Read once per run; AfterObjectDescribed uses it to decide whether to pull in table
			// triggers.
			useIncludeTriggers = Options != null && (bool)Options.GetValue("IncludeTriggers");

			groupCount = 0;
			groupIndex = 0;

			// Clears error state left by a previous run, including one that ended in an exception.
			if(failedObjects != null)
				failedObjects.Clear();
			groupErrors = null;

			// Each owner under a group counts once. For example, Table with owners A and B plus
			// View with owner A gives 3.
			foreach (ICollection collection in objectsInfo.Values) {
				groupCount += collection.Count;
			}

			IDdlCollection ddlCollection = fillCollection ? new DdlCollection() : null;
			if(describedObjects == null)
				describedObjects = new List<IDbObject>();
			else
				describedObjects.Clear();

			ignoreAllErrors = false;
			aborted = false;
			try {
				// The outer loop is over groups and the inner loop over owners. The inner key is
				// the owner, and it is what is passed as DatabaseName.
				foreach(KeyValuePair<string, SortedList<string, SortedList<string, IList>>> objectGroup in objectsInfo) {
					string groupName = objectGroup.Key;
					foreach (KeyValuePair<string, SortedList<string, IList>> schema in objectGroup.Value) {
						object[] criteria = null;
						// A null value means all objects for that owner, so criteria stay null.
						// Otherwise the lists of all schemas are flattened into one array,
						// skipping null lists.
						if(schema.Value != null) {
							ArrayList list = new ArrayList();
							foreach (KeyValuePair<string, IList> keyValue in schema.Value) {
								if(keyValue.Value == null)
									continue;
								list.AddRange(keyValue.Value);
							}
							criteria = list.ToArray();
						}
						try {
							// The Database group bypasses the describer. Its criteria are either
							// database names, resolved through FindDatabase, or database objects,
							// and each is described directly.
							if(groupName != "Database") {
								if(tempDescribedObjects == null)
									tempDescribedObjects = new List<IDbObject>();
								// Filled by AfterObjectDescribed during Invoke with extra
								// triggers, and appended after the describer's own results.
								tempDescribedObjects.Clear();

								describer.DatabaseName = schema.Key;
								describer.GroupName = groupName;
								describer.Criteria = criteria;

								describeException = null;
								// Invoke runs synchronously here. A Failed event or a cancellation
								// becomes an exception that leaves both loops.
								describer.Invoke();
								if(describer.CancelRequested)
									describeException = new OperationAbortedException();
								if(describeException != null)
									throw describeException;

								// With trigger inclusion, an object may already be in the list
								// from an earlier group, so duplicates are skipped.
								if(useIncludeTriggers && objectsInfo.ContainsKey("Trigger")) {
									foreach(DbObject describedObject in describer.DescribedObjects) {
										if(describedObjects.Contains(describedObject))
											continue;
										describedObjects.Add(describedObject);
									}
								} else {
									foreach (IDbObject dbObject in describer.DescribedObjects)
										describedObjects.Add(dbObject);
								}
								describedObjects.AddRange(tempDescribedObjects);
							} else if(criteria != null) {
								foreach (object criterion in criteria) {
									string databaseName = criterion as string;
									IDbObject dbObject = databaseName != null ? connectionSupport.FindDatabase(databaseName, command) : (IDbObject)criterion;
									// A name that matches no database stops the run with
									// NotExistedException.
									if(dbObject == null && criterion != null)
										throw new NotExistedException(criterion.ToString());
									dbObject.Describe(true);
									describedObjects.Add(dbObject);
								}
							}
						} finally {
							// Runs in finally so the counter advances even when a pair fails. This
							// phase maps to 0–50%; for example, after 2 of 3 pairs, 66 halves to
							// 33.
							OnOperationProgress((int) (++groupIndex/(float) groupCount*100f)/2, string.Empty, string.Empty, string.Empty, string.Empty, 0, 0);
						}
					}
				}

				//Dependency sorting
				if(AnalyseDependencies) {
					// Buckets the objects by sort group name, because SortByDependencies expects
					// objects grouped by type.
					Dictionary<string, IList<IDependencySortProvider>> objectsByType = new Dictionary<string, IList<IDependencySortProvider>>();
					foreach (DbObject dbObject in describedObjects) {
						string groupName = GetSortGroupName(dbObject.ObjectType);
						if(!objectsByType.ContainsKey(groupName))
							objectsByType.Add(groupName, new List<IDependencySortProvider>());
						objectsByType[groupName].Add(dbObject);
					}
					describedObjects = SortByDependencies(objectsByType);
				}
				generateComments = Options != null && (bool)Options.GetValue("GenerateComments");
				// By default this emits the general header comment before any object item.
				PreProcessDdlCollection(ddlCollection);

				// USE statements are considered only if the option group supports
				// IncludeUseDatabase at all.
				bool includeUseDatabase = Options != null && Options.IsOptionSupported("IncludeUseDatabase") &&
				            (bool)Options.GetValue("IncludeUseDatabase");
				// In this path at most one USE is emitted, for the first object that has an owner.
				// Progress runs over the full 0–100 range.
				if(noDdlGenerate) {
					bool useUseStatement = false;
					for(int index = 0; index < describedObjects.Count; index++) {
						IDbObject dbObject = describedObjects[index];
						if (dbObject != null && !useUseStatement && includeUseDatabase && !string.IsNullOrEmpty(dbObject.Owner)) {
							SetUse(dbObject.Owner, ";", generateComments, ddlCollection);
							useUseStatement = true;
						}
						if(dbObject != null) {
							OnOperationProgress(index*100/describedObjects.Count, dbObject.Owner, dbObject.Name, string.Empty, string.Empty, index, describedObjects.Count);
							BuildDdl(dbObject, null, string.Empty, ddlCollection);
						}
					}
					return ddlCollection;
				}

				bool formatDdlText = Options != null && (bool)Options.GetValue("FormatDdlText");
				bool includeDrop = Options != null && (bool)Options.GetValue("IncludeDrop");
				// A Database object gets drop text whenever IncludeDrop is on. After the first
				// one, includeDropText is false for every later object.
				bool includeDropText = includeDrop;
				// Tracks whether the server-specific delimiter is currently active in the script,
				// so that a switch is emitted only at transitions.
				bool delimiterSet = false;
				// The server-specific delimiter comes from the connection's server information
				// properties.
				string delimiter = (string)((IPropertyProvider)ConnectionSupport.ServerInformation).GetProperty("Delimiter");
				bool useDelimiter = false;
				bool databaseDropped = false;
				string currentOwner = string.Empty;

				// UseDelimiter is forced to true while objects are built, and the caller's value
				// is restored in the finally below.
				if (Options != null) {
					useDelimiter = (bool)Options.GetValue("UseDelimiter");
					Options.SetValue("UseDelimiter", true);
				}

				try {
					for(int index = 0; index < describedObjects.Count; index++) {
						IDbObject dbObject = describedObjects[index];
						if(dbObject == null)
							continue;
						Exception objectException = null;
						// A failed object takes the else branch below and gets an error comment
						// instead of DDL.
						if(failedObjects != null && failedObjects.ContainsKey(dbObject))
							objectException = failedObjects[dbObject];
						text.Length = 0;
						if(objectException == null) {
							string owner = dbObject.Owner;
							// A USE is emitted whenever the owner changes. It ends with whichever
							// delimiter is active at that moment.
							if (string.IsNullOrEmpty(owner) == false && currentOwner != owner) {
								currentOwner = owner;
								if (includeUseDatabase) {
									SetUse(dbObject.Owner, delimiterSet ? delimiter : ";", generateComments, ddlCollection);
								}
							}
							if(includeDrop && dbObject.ObjectType == "Database") {
								includeDropText = true;
								databaseDropped = true;
							}
							// Source objects need the server delimiter. For example, table, proc,
							// proc, table sets it before the first proc and resets it to ";"
							// before the second table.
							bool isSourceObject = DbSourceObject.IsSourceObject(dbObject);
							if(isSourceObject && delimiterSet == false) {
								SetDelimiter(delimiter, ddlCollection);
								delimiterSet = true;
							} else if(isSourceObject == false && delimiterSet) {
								SetDelimiter(";", ddlCollection);
								delimiterSet = false;
							}
							// Appends the header comment, the optional drop text and the DDL into
							// text.
							BuildDdl(dbObject, text, generateComments, includeDropText);
							if(databaseDropped)
								includeDropText = false;

							string ddl = text.ToString();
							bool ansiQuotes = false;
							if(((IPropertyProvider)ConnectionSupport.ServerInformation).IsPropertySupported("AnsiQuotes"))
								ansiQuotes = (bool)((IPropertyProvider)ConnectionSupport.ServerInformation).GetProperty("AnsiQuotes");
							// Source objects are formatted with the server delimiter and the third
							// flag false; other objects are formatted with no delimiter and the
							// flag true.
							if(formatDdlText) {
								if(isSourceObject)
									ddl = sqlFormatter.FormatText(ddl, null, false, StartParseRule.Default, delimiter, ansiQuotes);
								else
									ddl = sqlFormatter.FormatText(ddl, null, true, StartParseRule.Default, null, ansiQuotes);
							}
							BuildDdl(dbObject, null, ddl, ddlCollection);
							// This phase maps to 50–100%; for example, index 3 of 10 gives 50 +
							// 300/10/2 = 65.
							OnOperationProgress(50 + index*100/describedObjects.Count/2, dbObject.Owner, dbObject.Name, string.Empty, string.Empty, index, describedObjects.Count);

							// Appendices are extra DDL items attached to this object by the
							// sorter. They are emitted right after it, always under the ";"
							// delimiter.
							if(AnalyseDependencies && DependencySorter.Appendices.ContainsKey((IDependencySortProvider)describedObjects[index])) {
								foreach (IObjectInfo appendix in DependencySorter.Appendices[(IDependencySortProvider)describedObjects[index]]) {
									text.Length = 0;
									if(delimiterSet) {
										SetDelimiter(";", ddlCollection);
										delimiterSet = false;
									}
									ObjectInfo appendixInfo = (ObjectInfo)appendix;
									if(!string.IsNullOrEmpty(appendixInfo.Owner) && currentOwner != appendixInfo.Owner) {
										currentOwner = appendixInfo.Owner;
										if(includeUseDatabase)
											SetUse(appendixInfo.Owner, delimiterSet ? delimiter : ";", generateComments, ddlCollection);
									}
									// The formatted appendix text is written back into
									// appendixInfo.Ddl before it is emitted.
									text.Append(sqlFormatter.FormatText(appendixInfo.Ddl));
									appendixInfo.Ddl = text.ToString();
									ProcessReadyDdl(appendixInfo, ddlCollection);
								}
							}
						} else {
							// Error items keep the header comment, then a line naming the object
							// and the commented exception message.
							if(generateComments)
								text.Append(GetComment("ScriptCommentCreateObject", dbObject));
							text.Append(StartCommentString).AppendFormat(CultureInfo.InvariantCulture, DbErrorsRes.GenerateDdlError, dbObject.Name).AppendLine();
							text.Append(MiscUtils.CommentString(objectException.Message, StartCommentString));
							BuildDdl(dbObject, objectException, text.ToString(), ddlCollection);
						}
					}
					// The script always ends with ";" as the active delimiter.
					if(delimiterSet) {
						SetDelimiter(";", ddlCollection);
						delimiterSet = false;
					}
					// Group errors form a single item with empty owner, type, schema and name.
					if(groupErrors != null) {
						ObjectInfo objectInfo = new ObjectInfo(string.Empty, string.Empty, string.Empty, string.Empty, groupErrors.ToString());
						ProcessReadyDdl(objectInfo, ddlCollection);
					}
				} finally {
					// Restores the caller's UseDelimiter even if building fails.
					if(Options != null)
						Options.SetValue("UseDelimiter", useDelimiter);
				}
			} catch (OperationAbortedException) {
				// Only an abort is caught, and it yields a null collection; any other exception
				// propagates to the caller.
				ddlCollection = null;
			}

			// The same cleanup as at the start of the run, so failures don't leak into the next
			// run.
			if(failedObjects != null)
				failedObjects.Clear();
			groupErrors = null;
			return ddlCollection;
		}

		/// <summary>
		/// Sets delimiter
		/// </summary>
		protected void SetDelimiter(string delimiter, IDdlCollection ddlCollection) {
			// An empty statement means nothing is emitted. Because the base GetDelimiterStatement
			// returns empty, no delimiter items appear unless it is overridden.
			string setDelimiterStatement = GetDelimiterStatement(delimiter);
			if(string.IsNullOrEmpty(setDelimiterStatement))
				return;
			setDelimiterStatement = sqlFormatter.FormatText(setDelimiterStatement);
			var objectInfo = new ObjectInfo(string.Empty, "Delimiter", string.Empty, string.Empty, setDelimiterStatement);
			ProcessReadyDdl(objectInfo, ddlCollection);
		}

		protected virtual string GetDelimiterStatement(string delimiter) {
			return string.Empty;
		}

		/// <summary>
		/// Sets 'USE' statement
		/// </summary>
		protected void SetUse(string databaseName, string delimiter, bool useGenerateComments, IDdlCollection ddlCollection) {
			// Like SetDelimiter, an empty statement emits nothing. The comment is prepended after
			// formatting, so FormatText never sees it.
			string result = GetUseStatement(databaseName, delimiter);
			if(string.IsNullOrEmpty(result))
				return;
			result = sqlFormatter.FormatText(result);
			if (useGenerateComments) {
				result = GetUseComment() + result;
			}
			var objectInfo = new ObjectInfo(string.Empty, "UseStatement", string.Empty, string.Empty, result);
			ProcessReadyDdl(objectInfo, ddlCollection);
		}

		/// <summary>
		/// Gets 'USE' statement.
		/// </summary>
		protected virtual string GetUseStatement(string databaseName, string delimiter) {
			return string.Empty;
		}

		/// <summary>
		/// Gets comment for set 'USE' statement.
		/// </summary>
		protected virtual string GetUseComment() {
			return string.Empty;
		}

		protected virtual void PreGenerateDDL() {}

		// вызвается перед добавлением первого итема в ddlCollection. Может использоваться для добавления info = "SET ANSI NULLS, QUOTED_IDENTIFIER OFF"
		protected virtual void PreProcessDdlCollection(IDdlCollection ddlCollection) {
			// The item has null owner, schema and name, and its DDL is the general comment.
			ProcessReadyDdl(new ObjectInfo(null, "ScriptCommentGeneral", null, null, GetComment("ScriptCommentGeneral", null)), ddlCollection);
		}

		/// <summary>
		/// ScriptCommentDropping gives a fixed text. ScriptCommentCreateObject builds a
		/// type-specific header, falling back to a generic header for unlisted types. Any other
		/// type gives an empty string.
		/// </summary>
		protected virtual string GetComment(string commentType, IDbObject dbObject) {
			switch (commentType) {
				case "ScriptCommentDropping":
					return SR.CommentDropping;
				case "ScriptCommentCreateObject":
					{
						string str = string.Empty;
						// With UseSchemaNamePrefix on, or with no options at all, the full name is
						// used; otherwise the bare name is quoted through the name converter.
						string fullName = ((Options == null || (bool)Options.GetValue("UseSchemaNamePrefix")) ? dbObject.FullName : nameConverter.Validate(dbObject.Name, ValidateOptions.QuoteIfEmptySchemaName | ValidateOptions.QuoteIfNotCaseSensitive | ValidateOptions.QuoteIfKeyword));
						// Keeps a multi-line name on the single comment line.
						fullName = RemoveLineBreaks(fullName);
						if (dbObject.ObjectType == "Table") {
							str = SR.ForTable;
                        } else if (dbObject.ObjectType == "View") {
                            str = SR.ForView;
                        } else if (dbObject.ObjectType == "Procedure") {
                            str = SR.ForProcedure;
                        } else if (dbObject.ObjectType == "Function") {
                            str = SR.ForFunction;
                        } else if (dbObject.ObjectType == "Trigger") {
                            str = SR.ForTrigger;
                        } else if (dbObject.ObjectType == "Package") {
                            str = SR.ForPackage;
                        } else if (dbObject.ObjectType == "Sequence") {
                            str = SR.ForSequence;
                        } else if (dbObject.ObjectType == "Materialized View") {
                            str = SR.ForMaterializedView;
                        } else if (dbObject.ObjectType == "Materialized View Log") {
                            str = SR.ForMaterializedViewLog;
                        } else if (dbObject.ObjectType == "Synonym") {
                            str = SR.ForSynonym;
                        } else if (dbObject.ObjectType == "Cluster") {
                            str = SR.ForCluster;
                        } else if (dbObject.ObjectType == "Database Link") {
                            str = SR.ForDbLink;
                        } else if (dbObject.ObjectType == "User") {
                            str = SR.ForUser;
                        } else if (dbObject.ObjectType == "Role") {
                            str = SR.ForRole;
                        } else if (dbObject.ObjectType == "Profile") {
                            str = SR.ForProfile;
                        } else if (dbObject.ObjectType == "Event") {
                            str = SR.ForEvent;
                        } else if (dbObject.ObjectType == "Udf") {
                            str = GlossaryRes.Udf;
                        } else if (dbObject.ObjectType == "Database") {
                            str = SR.ForDatabase;
                        } else {
                            return string.Format(CultureInfo.CurrentCulture, SR.CommentDefinition, fullName);
                        }
                        return string.Format(CultureInfo.CurrentCulture, SR.CommentDefinitionPattern, str, fullName);
					}
            }
            return string.Empty;
        }

		// используется при описании объетов, чтобы пропустить проверки загрузки DDL некоторых типов
		protected virtual bool IsGroupValid(string group, string prevInvalidGroup) {
			return true;
		}

		// если bool = true, объекти этого типа будут описаны
		protected virtual bool CanDescribe(string groupName) {
			switch (groupName) {
				case "Constraint":
				case "ForeignKey":
					return Options == null || (!(bool)Options.GetValue("IncludeColumnsOnly") && 
						(bool)Options.GetValue("IncludeConstraints"));

				case "Index":
					return Options == null || (!(bool)Options.GetValue("IncludeColumnsOnly") && (bool)Options.GetValue("IncludeIndexes"));

				case "Trigger":
					return Options != null && !(bool)Options.GetValue("IncludeColumnsOnly") && (bool)Options.GetValue("IncludeTriggers");

				case "ObjectPrivileges":
					return Options == null || (!(bool)Options.GetValue("IncludeColumnsOnly") && (bool)Options.GetValue("IncludeObjectGrants"));

				case "Comment":
					return Options == null || (!(bool)Options.GetValue("IncludeColumnsOnly") && (bool)Options.GetValue("IncludeComments"));

				case "PartitionInfo":
					return Options == null || !(bool)Options.GetValue("IncludeColumnsOnly");
			}
			return true;
		}

		// переопределяется в случае, если некоторые информационные группы объектов, не обязательно задававиемся в objectNames, генерируются для объекта в целом
		protected virtual string GetGroupName(string objectName) {
			return objectName;
		}

		// вызывается когда готов объект или группа объектов. Может использоваться для добавления комментариев и т.д
		protected void ProcessReadyDdl(ObjectInfo info, IDdlCollection ddlCollection) {
			OnObjectDdlGenerated(null, null, info);
			if(ddlCollection != null)
				ddlCollection.AddObject(info.Owner, info.ObjectType, info.Schema, info.Name, info.Ddl);
		}

		/// <summary>
		/// CRLF is removed first, then LF; a lone CR stays. For example, "A\r\nB\nC" becomes "ABC".
		/// </summary>
		internal static string RemoveLineBreaks (string value) {
			if (value.Contains("\r\n")) {value = value.Replace("\r\n", string.Empty);}
			if (value.Contains("\n")) {value = value.Replace("\n", string.Empty);}
			return value;
		}

		/// <summary>
		/// Runs from the describer's ObjectDescribed event. For the Trigger group with trigger
		/// inclusion, the triggers of a described table that are not yet in describedObjects are
		/// queued in tempDescribedObjects.
		/// </summary>
		protected virtual void AfterObjectDescribed(IDbObject dbObject, string groupName) {
			if(useIncludeTriggers && groupName == "Trigger") {
				DbTable dbTable = dbObject as DbTable;
				if(dbTable != null) {
					foreach (IDbObject obj in dbTable.Triggers) {
						if(!describedObjects.Contains(obj))
							tempDescribedObjects.Add(obj);
					}
				}
			}
		}
		#endregion // Overridable methods/properties

		#region Support methods
		/// <summary>
		/// The builder must not be null. The order is header comment, then drop text and a newline,
		/// then the DDL text.
		/// </summary>
		private void BuildDdl(IDbObject dbObject, StringBuilder builder, bool useGenerateComments, bool useIncludesDropText) {
			if(useGenerateComments)
				builder.Append(GetComment("ScriptCommentCreateObject", dbObject));
			if(useIncludesDropText) {
				builder.Append(dbObject.GetDropText(Options));
				builder.Append(Environment.NewLine);
			}
			builder.Append(dbObject.GetDdlText(Options));
		}

		/// <summary>
		/// A null objectType means a whole database. The owner is resolved as a database, and each
		/// of its schema info groups is registered with null criteria, meaning all objects. If no
		/// database is found, nothing is added.
		/// </summary>
		private void AddObjectInfo(string owner, string objectType, string schema, object criteria) {
			if (objectType != null) {
				AddToObjectsInfo(owner, objectType, schema, criteria);
				return;
			}

			IDbObject dbObject = connectionSupport.FindDatabase(owner, command);
			if(dbObject != null) {
				string[] schemaGroups = dbObject.GetSchemaInfoGroups(options);
				foreach (string group in schemaGroups) {
					AddToObjectsInfo(owner, group, null, null);
				}
			}
		}

		/// <summary>
		/// Entries are stored as group, then owner, then schema, then a list. A collection
		/// criterion is added element by element; anything else, including a string, is added as
		/// one item. For example, owner X, schema null and names {a, b} give objectsInfo[G][X][""]
		/// = [a, b].
		/// </summary>
		private void AddToObjectsInfo(string owner, string objectType, string schema, object criteria) {
			SortedList<string, SortedList<string, IList>> schemas = null;
			ICollection collection = criteria as ICollection;
			string toAdd = GetGroupName(objectType);
			if(objectsInfo.ContainsKey(toAdd))
				schemas = objectsInfo[toAdd];
			else {
				schemas = new SortedList<string, SortedList<string, IList>>();
				objectsInfo.Add(toAdd, schemas);
			}

			// Null criteria mean all objects of the type for this owner. It replaces any list
			// already stored for that owner, and later lists for that owner are already covered by it.
			if (criteria == null) {
				schemas[owner] = null;
				return;
			}

			if(!schemas.ContainsKey(owner)) {
				schemas.Add(owner, new SortedList<string, IList>());
			}
			else if(schemas[owner] == null) {
				return;
			}

			SortedList<string, IList> schemaValues = schemas[owner];
			// A null or empty schema is stored under the empty key.
			string toAdd2 = string.IsNullOrEmpty(schema) ? string.Empty : schema;
			if(!schemaValues.ContainsKey(toAdd2))
				schemaValues.Add(toAdd2, new ArrayList());

			if (collection == null) {
				schemaValues[toAdd2].Add(criteria);
				return;
			}

			IList list = schemaValues[toAdd2];
			foreach (object objAdd in collection) {
				list.Add(objAdd);
			}
		}

		/// <summary>
		/// Object errors are recorded in failedObjects, keeping the first exception per object.
		/// Group errors are appended as commented text. Every error is written to the General
		/// output pane, and then an action is chosen.
		/// </summary>
		private void _describer_Error(object sender, DbObjectErrorEventArgs e) {
			string message = null;
			if(e.DbObjects != null) {
				if(failedObjects == null) {
					failedObjects = new Dictionary<IDbObject, Exception>();
					for (int index = 0; index < e.DbObjects.Length; index++) {
						failedObjects.Add(e.DbObjects[index], e.Exception);
					}
				} else {
					for (int index = 0; index < e.DbObjects.Length; index++) {
						IDbObject dbObject = e.DbObjects[index];
						if(failedObjects.ContainsKey(dbObject) == false)
							failedObjects.Add(dbObject, e.Exception);
					}
				}
			} else if(!string.IsNullOrEmpty(e.GroupName)) {
				if(groupErrors == null)
					groupErrors = new StringBuilder();
				else
					groupErrors.AppendLine().AppendLine();

				message = string.Format(CultureInfo.CurrentCulture, DbErrorsRes.GenerateDdlGroupError, SytaTorUtils.GetStringResourceByType(e.GroupName, true), e.Exception.Message);
				message = MiscUtils.CommentString(message, StartCommentString);

				groupErrors.Append(message);
			}
			// The object's name appears in the output message only when exactly one object is
			// involved.
			IDbObject dbObject2 = e.DbObjects != null && e.DbObjects.Length == 1 ? e.DbObjects[0] : null;
			message = dbObject2 == null ?
				string.Format(CultureInfo.CurrentCulture, DbErrorsRes.ErrorDDLDescribe, e.Exception.Message) :
				string.Format(CultureInfo.CurrentCulture, DbErrorsRes.ErrorObjectDDLDescribe, dbObject2.FullName, e.Exception.Message);

			ServiceManager.Output.OutputString("General", message.Replace("\r\n", " "), false);

			// Once IgnoreAll has been chosen, later errors skip both the dialog and the Error
			// event.
			if (ignoreAllErrors) {
				e.Action = ErrorAction.IgnoreAll;
				return;
			}
			_describer_ErrorInternal(e);
			// The flag becomes sticky only when the error was handled and the chosen action is
			// IgnoreAll.
			if (!e.Handled || e.Action != ErrorAction.IgnoreAll)
				return;
			ignoreAllErrors = true;
		}

		/// <summary>
		/// This overload emits a finished object: it raises the event with the object and any
		/// exception, then adds the item to the collection if there is one.
		/// </summary>
		private void BuildDdl(IDbObject dbObject, Exception exception, string message, IDdlCollection ddlCollection) {
			OnObjectDdlGenerated(dbObject, exception, new ObjectInfo(dbObject.Owner, dbObject.ObjectType, dbObject.SchemaName, dbObject.Name, message));
			if(ddlCollection != null && dbObject != null)
				ddlCollection.AddObject(dbObject.Owner, dbObject.ObjectType, dbObject.SchemaName, dbObject.Name, message);
		}

		// fires ObjectDdlGenerated event
		private void OnObjectDdlGenerated(IDbObject dbObject, Exception exception, ObjectInfo info) {
			var args = new ObjectDdlGeneratedEventArgs(dbObject, info.Owner, info.ObjectType, info.Schema, info.Name, info.Ddl, exception);
			OnObjectDdlGenerated(args);
		}
		protected void OnObjectDdlGenerated(ObjectDdlGeneratedEventArgs e) {
			if(objectDdlGenerated != null)
				objectDdlGenerated(this, e);
		}

		/// <summary>
		/// A report identical to the previous one is dropped. After an abort, no event is raised,
		/// but the last values are still updated.
		/// </summary>
		private void OnOperationProgress(int position, string ownerName, string objectName, string groupName, string subgroupName, int indexFrom, int indexTo) {
			if (lastOwnerName == ownerName && lastObjectName == objectName && lastGroupName == groupName && lastSubgroupName == subgroupName && lastPosition == position)
				return;
			if (!aborted) {
				var args = new DescribeProgressEventArgs(position, ownerName, objectName, groupName, subgroupName, indexFrom,
				                                      indexTo);
				OnGenerateProgress(args);
			}
			lastOwnerName = ownerName;
			lastObjectName = objectName;
			lastGroupName = groupName;
			lastSubgroupName = subgroupName;
			lastPosition = position;
		}

		protected void OnGenerateProgress(DescribeProgressEventArgs e) {
			if(progress != null)
				progress(this, e);
		}

		/// <summary>
		/// With the default handler, the dialog decides. With no Error subscribers, the error is
		/// ignored. Otherwise subscribers get a copy, and their Action is applied only if they set
		/// Handled; if not, the error is ignored.
		/// </summary>
		private void _describer_ErrorInternal(DbObjectErrorEventArgs e) {
			DbObjectErrorEventArgs errorArgs = new DbObjectErrorEventArgs(false, e.Exception, e.DbObjects, e.Action);
			if (UseDefaultErrorHandler) {
				e.Handled = true;
				e.Action = _describer_ErrorAction(errorArgs);
				return;
			}
			if (error == null) {
				e.Action = ErrorAction.Ignore;
				return;
			}
			errorArgs.Action = e.Action;
			error(this, errorArgs);
			if (errorArgs.Handled) {
				e.Action = errorArgs.Action;
				return;
			}
			e.Action = ErrorAction.Ignore;
		}

		/// <summary>
		/// The buttons map to actions by index: Yes (0) is Abort, No (1) is Ignore, Retry (2) is
		/// Retry and Ignore All (3) is IgnoreAll; any other result is Ignore.
		/// </summary>
		private static ErrorAction _describer_ErrorAction(DbObjectErrorEventArgs e) {
			IDbObject dbObject = e.DbObjects != null && e.DbObjects.Length == 1 ? e.DbObjects[0] : null;
			string message = dbObject == null
			                 	? string.Format(CultureInfo.CurrentCulture, DbErrorsRes.ErrorDDLDescribe, e.Exception.Message)
			                 	: string.Format(CultureInfo.CurrentCulture, DbErrorsRes.ErrorObjectDDLDescribe, dbObject.FullName,
			                 	                e.Exception.Message);
			int num = ServiceManager.Messages.ShowCustomMessage(null,
			                                                    string.Format(CultureInfo.CurrentCulture, SR.ErrorGeneratingDDL, message),
			                                                    ServiceManager.Messages.DefaultCaption,
			                                                    new string[]
			                                                    {
			                                                        GlossaryRes.YesButton, GlossaryRes.NoButton, GlossaryRes.RetryButton,
			                                                        GlossaryRes.IgnoreAllErrors
			                                                    }, 0, 1, MessageBoxIcon.Exclamation);
			switch(num) {
				case 0:
					return ErrorAction.Abort;
				case 2:
					return ErrorAction.Retry;
				case 3:
					return ErrorAction.IgnoreAll;
				default:
					return ErrorAction.Ignore;
			}
		}

		private void _describer_ObjectDescribed(object sender, ObjectDescribedEventArgs e) {
			AfterObjectDescribed(e.DbObject, e.GroupName);
		}

		/// <summary>
		/// With no previous invalid group, groups are filtered by CanDescribe from the options;
		/// otherwise IsGroupValid decides.
		/// </summary>
		private void _describer_GroupDescribing(object sender, GroupDescribingEventArgs e) {
			if(e.PreviousInvalidGroupName == null)
				e.Cancel = !CanDescribe(e.GroupName);
			else
				e.Cancel = !IsGroupValid(e.GroupName, e.PreviousInvalidGroupName);
		}

		/// <summary>
		/// Skips objects already described in this run, for example an object reached through two
		/// groups.
		/// </summary>
		private void _describer_ObjectDescribing(object sender, ObjectDescribingEventArgs e) {
			e.Cancel = describedObjects.Contains(e.DbObject);
		}

		/// <summary>
		/// Scales the describer's position within the current pair into that pair's share, then
		/// halves it into the first half of progress. For example, with 4 pairs, groupIndex 1 and
		/// position 50: (0.125 + 0.25) × 100 = 37, halved to 18.
		/// </summary>
		private void _describer_Progress(object sender, DescribeProgressEventArgs e) {
			int position = (int) ((e.Position/100f/groupCount + groupIndex/(float) groupCount)*100f);
			position /= 2;
			OnOperationProgress(position, e.OwnerName, e.ObjectName, e.GroupName, e.SubGroupName, e.IndexFrom, e.IndexTo);
		}

		/// <summary>
		/// Only stored here; GenerateDdl rethrows it after Invoke returns.
		/// </summary>
		private void _describer_Failed(object sender, AsyncExceptionEventArgs e) {
			describeException = e.Exception;
		}
		#endregion
	}
}
