/*
 * Supports an ADO.NET provider in the form designer. It resolves the provider's runtime assembly
 * by name, builds connections and data adapters from it by reflection, and opens SQL documents for
 * command or script components on a form. Each opened document is paired with its component in
 * dataSources. Designer and document events then keep each pair in step: component changes are
 * pushed into the document, the SQL is written back when the document is saved, and documents are
 * closed or saved when their component or designer goes away. Derived classes register assembly
 * sources with AddComponentsSource and supply parameter creation and stored procedure call text.
 */
namespace Devart.SytaTor
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Data;
    using System.Data.Common;
	using System.Drawing;
	using System.IO;
	using System.Reflection;
	using System.Windows.Forms;
	using Devart.Common;
	using Devart.Shell;
	using Devart.Shell.Utils;
    using Devart.Shell.Controls;
    using Devart.Shell.LanguageService;
	using Devart.SytaTor.DbObjects;
    using Devart.SytaTor.Utils;

	public abstract class AdoNetProviderSupport : IAdoNetProviderSupport
	{
		// Mapping datasource components to opened in designer
		private ArrayList dataSources = new ArrayList();
		/// <summary>
		/// Supplies provider objects by key ("ConnectionString", "DataConnectionSupport",
		/// "LanguageService") and the provider Guid used to match data connections. It must be set
		/// through Factory before any method that reads it.
		/// </summary>
		private IDatabaseProviderObjectFactory factory;

		/// <summary>
		/// Set on the first GetRuntimeAssembly call and never cleared, so resolution happens once
		/// and a failed lookup keeps the cached null assembly.
		/// </summary>
		private bool assemblyLoaded;
		private Assembly assembly;
		/// <summary>
		/// Prefix taken from the source that supplied the assembly; provider type names are built
		/// as this prefix plus "Connection" or "DataAdapter".
		/// </summary>
		private string namespascePrefix = "";

		// DdexProvider
		private Guid ddexProvider = Guid.Empty;

		// Component properties that affect the SQL text
		private static readonly string[] properties = new string[] { "CommandText", "CommandType", "Connection", "Parameters", "ScriptText", "SelectCommand" };

		/// <summary>
		/// Initializes a new instance and subscribes to document and designer events.
		/// </summary>
		protected AdoNetProviderSupport()
		{
			// Document close and save events remove pairs from dataSources and write edited SQL
			// back to the paired components.
			ServiceManager.Documents.DocumentClosed += new DocumentEventHandler(DocumentClosed);
			ServiceManager.Documents.DocumentSaved += new DocumentSavedEventHandler(SourceSaved);
			IFormDesignerService designerService = ServiceManager.GetService<IFormDesignerService>();
			// Designer events are wired only when a form designer service exists; without it,
			// component edits, deletions and designer closing are not reflected in open documents.
			if (designerService != null) {
				designerService.ComponentChanged += new ComponentChangedEventHandler(ComponentChanged);
				designerService.ComponentDeleted += new ComponentEventHandler(ComponentRemoved);
				designerService.DesignerClosing += new DesignerEventHandler(DesignerClosing);
			}
		}

		/// <summary>
		/// Creates the call text for the stored procedure command.
		/// </summary>
		/// <param name="command">Command to create the call for.</param>
		/// <returns>SQL text of the call.</returns>
		public abstract string CreateProcCall(IDbCommand command);

		/// <summary>
		/// Creates the provider specific parameter object.
		/// </summary>
		/// <returns>Parameter object.</returns>
		protected abstract IDbDataParameter CreateParameter();

		// IAdoNetProviderSupport Members
		
		/// <summary>
		/// Gets or sets the factory.
		/// </summary>
		/// <value>Object factory.</value>
		public IDatabaseProviderObjectFactory Factory
        {
		    get { return this.factory; }
		    set { this.factory = value; }
		}
		
		/// <summary>
		/// Converts the connection string to the ADO.NET related connection string.
		/// </summary>
		/// <param name="connectionString">Connection string to convert.</param>
		/// <returns>Converted connection string.</returns>
		public virtual string ConvertConnectionString(string connectionString)
		{
			return connectionString;
		}

        /// <summary>
        /// Gets the namespace prefix.
        /// </summary>
	    public string NamespascePrefix
        {
            get { return this.namespascePrefix; }
        }

        /// <summary>
        /// Gets or sets the ddex provider.
        /// </summary>
	    public Guid DdexProvider
        {
            get { return this.ddexProvider; }
            set { this.ddexProvider = value; }
        }

        /// <summary>
        /// Gets a value that indicates whether this instance can create a components required by the provider.
        /// </summary>
	    public bool CanCreateComponents
        {
            // Reading this property triggers the one-time assembly resolution, so the assembly
            // sources must already be registered.
            get { return GetRuntimeAssembly() != null; }
        }

        // Protected members
		/// <summary>
		/// Adds the assembly mapping.
		/// </summary>
		/// <param name="assemblyName">Provider assembly names.</param>
		/// <param name="namespascePrefix">Namespace prefix.</param>
		protected void AddComponentsSource(string assemblyName, string namespascePrefix)
		{
            // Sources are tried in the order added, and an earlier source wins even if a later one
            // is already loaded. Add them before the first GetRuntimeAssembly call, because its
            // result is cached.
            sources.Add(new KeyValuePair<string, string>(assemblyName, namespascePrefix));
		}
		private List<KeyValuePair<string, string>> sources = new List<KeyValuePair<string,string>>();

		/// <summary>
		/// Rebuilds the parameters of dst, which may be a parameter collection or a command, from
		/// the parameters enumerated in src. Each target parameter is created through
		/// CreateParameter so it has the provider's own type. Existing target parameters are
		/// cleared first, so the result mirrors src.
		/// </summary>
		private void CreateParams(object src, object dst)
		{
			if (dst is IDataParameterCollection)
				((IDataParameterCollection)dst).Clear();
			else if (dst is IDbCommand)
				((IDbCommand)dst).Parameters.Clear();

			IDbDataParameter targetParam;
			PropertyDescriptor sourceDbTypeProp, targetDbTypeProp;
			int sourceDbTypeValue;
			object targetDbTypeValue;

			foreach (IDbDataParameter sourceParam in (IEnumerable)src) {
				targetParam = CreateParameter();
				targetParam.Direction = sourceParam.Direction;
				targetParam.ParameterName = sourceParam.ParameterName;
				targetParam.Size = sourceParam.Size;
				targetParam.SourceColumn = sourceParam.SourceColumn;
				targetParam.SourceVersion = sourceParam.SourceVersion;
								
				// The provider-specific type enum is matched by integer value: if the source's
				// enum holds 8, the target enum field whose value is 8 is assigned. If no field
				// matches, the target keeps the type it was created with.
				sourceDbTypeProp = GetDbTypeProperty(sourceParam);
				targetDbTypeProp = GetDbTypeProperty(targetParam);
				sourceDbTypeValue = (int)sourceDbTypeProp.GetValue(sourceParam);
				
				foreach (FieldInfo field in targetDbTypeProp.PropertyType.GetFields(BindingFlags.Static | BindingFlags.Public)) {
					targetDbTypeValue = field.GetValue(null);
					if ((int)targetDbTypeValue == sourceDbTypeValue) {
						targetDbTypeProp.SetValue(targetParam, targetDbTypeValue);
						break;
					}
				}

				targetParam.Value = sourceParam.Value;

				if (dst is IDataParameterCollection)
					((IDataParameterCollection)dst).Add(targetParam);
				else if (dst is IDbCommand)
					((IDbCommand)dst).Parameters.Add(targetParam);
			}
		}

		/// <summary>
		/// Picks the first property whose type is an enum declared in the same assembly as the
		/// parameter's class. This selects the provider's own type property rather than System.Data
		/// enums such as DbType or ParameterDirection. Returns null when there is none.
		/// </summary>
		private PropertyDescriptor GetDbTypeProperty(IDbDataParameter param)
		{
			foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(param)) {
				if (property.PropertyType.IsEnum && property.PropertyType.Assembly == param.GetType().Assembly)
					return property;
			}
			return null;
		}
		/// <summary>
		/// Gets the runtime assembly.
		/// </summary>
		/// <returns>Provider runtime assembly.</returns>
		protected Assembly GetRuntimeAssembly()
		{
			// The flag is set before searching, so a failed resolution is not retried on later
			// calls.
			if (!this.assemblyLoaded) {
				this.assemblyLoaded = true;
				Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                // For each registered source in order, an already loaded assembly with the same
                // simple name is preferred; otherwise Assembly.Load is tried. A load failure is
                // traced and the next source is tried. The first success ends the search and fixes
                // the namespace prefix.
                for (int i = 0; i < sources.Count; i++)
                {
                    string assemblyName = sources[i].Key;
                    foreach (Assembly asm in assemblies)
                    {
                        if (asm.GetName().Name == assemblyName)
                        {
                            this.assembly = asm;
                            this.namespascePrefix = sources[i].Value;
                            return this.assembly;
                        }
                    }
					if (this.assembly == null) {
						try {
							this.assembly = Assembly.Load(assemblyName);
							this.namespascePrefix = sources[i].Value;
						}
						catch(ArgumentException e) {
							Tracer.WriteException(e);
							continue;
						}
						catch(FileNotFoundException e) {
							Tracer.WriteException(e);
							continue;
						}
						catch(FileLoadException e) {
							Tracer.WriteException(e);
							continue;
						}
						catch(BadImageFormatException e) {
							Tracer.WriteException(e);
							continue;
						}
						break;
					}
				}
			}
			return this.assembly;
		}

        /// <summary>
        /// Gets the data connection object assiciated with the specified connection object.
        /// </summary>
        /// <param name="dbConnection">Database connection object.</param>
        /// <param name="forceCreate">Determines whether the connection must be created if it does not exist.</param>
        /// <returns>Data connection object.</returns>
        protected IDataConnection GetDataConnection(IDbConnection dbConnection, bool forceCreate)
        {
            // Lookup order: first, an existing data connection of this provider whose login
            // matches the given connection string. Failing that, a new one is created if
            // forceCreate is set and the user agrees. When dbConnection is null, the first data
            // connection of this provider is used. Null is returned when none of these applies.
            IDataConnection dataConnection = null;
            IDataConnectionService ss = ServiceManager.GetService<IDataConnectionService>();
            bool passwordInConnectionString = false;

            if (dbConnection != null)
            {
                Devart.Common.DbConnectionStringBuilder csBuilder = (Devart.Common.DbConnectionStringBuilder)this.factory.CreateObject("ConnectionString");
                csBuilder.ConnectionString = dbConnection.ConnectionString;
                // Records whether the component's string carried a non-empty password, so a newly
                // created data connection can have its stored password blanked.
                passwordInConnectionString = ((string)csBuilder["Password"] != "");
                foreach (IDataConnection dc in ss)
                {
                    if (dc.Provider == this.factory.Guid && 
                        dc.ConnectionSupport.LoginEquivalentTo(dbConnection.ConnectionString))
                    {
                        dataConnection = dc;
                        break;
                    }
                }
            }
            if (dataConnection == null && dbConnection != null)
            {
                if (forceCreate && ServiceManager.Messages.AskQuestion(null, SR.NoSuitableConnection))
                {
                    IDataConnectionSupport dataConnectionSupport = (IDataConnectionSupport)this.factory.CreateObject("DataConnectionSupport");
                    dataConnectionSupport.ConnectionString = dbConnection.ConnectionString;
                    dataConnection = ss.AddConnection(dataConnectionSupport);
                    // The password is cleared in the new connection's security info before
                    // SaveConnections persists it.
                    if (passwordInConnectionString)
                        dataConnection.SecurityInfo["Password"] = string.Empty;
                    ss.SaveConnections();
                }
            }
            else if (dataConnection == null)
            {
                // try to find any connection with current Provider
                foreach (IDataConnection dc in ss) {
                    if (dc.Provider == this.factory.Guid) {
                        dataConnection = dc;
                        break;
                    }
                }
            }
            return dataConnection;
        }
        
        /// <summary>
        /// Gets the database connection object associated with the specified component.
        /// </summary>
        /// <param name="component">Component to search the connection for.</param>
        /// <returns>Database connection object.</returns>
        protected IDbConnection GetComponentConnection(IComponent component)
        {
            IDbConnection dbConnection = null;
            // Reads the first public property named exactly "Connection" by reflection. Components
            // without one yield null, which GetDataConnection treats as a request for any
            // connection of this provider.
            PropertyInfo[] properties = component.GetType().GetProperties();
			for (int i = 0; i < properties.Length; ++i) {
				if (properties[i].Name == "Connection") {
                    dbConnection = (IDbConnection)properties[i].GetValue(component, null);
					break;
				}
			}
            return dbConnection;
        }

        // File name for data
		private string GetName(IComponent component)
		{
			// Joins the root component name and the component name with a dot, so "Form1" and
			// "cmdSelect" give "Form1.cmdSelect". Unsited components get an empty name.
			ISite site = component.Site;
			if (site != null) {
                IDesignerHost host = (IDesignerHost)site.GetService(typeof(IDesignerHost));
				return host.RootComponent.Site.Name + "." + site.Name;
			}
			return "";
		}

		private void ComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			// Change notifications without a member are ignored.
			if (e.Member != null) {
				// A rename only retitles the documents paired with the component; their SQL is not
				// refreshed.
				if (e.Member.Name == "Name") {
					foreach (DictionaryEntry dse in dataSources) {
						if (dse.Value == e.Component)
							((IDocument)dse.Key).Name = GetName((IComponent)e.Component);
					}
					return;
				}

				bool found = false;
				foreach (string property in properties) {
                    // The member name is matched case-insensitively against the static list of
                    // SQL-affecting properties.
                    if (string.Compare(e.Member.Name, property, true) == 0)
					{
						found = true;
						break;
					}
				}
				
				// Connection components are handled whatever member changed, since they can affect
				// the commands that use them.
				if (found || e.Component is IDbConnection) {
					foreach (DictionaryEntry dse in dataSources) {
						// A pair is refreshed when its component is the changed one, when the
						// changed adapter's SelectCommand is the paired command, or when the
						// changed connection belongs to the paired command.
						if (dse.Value != e.Component &&
							!(e.Component is IDbDataAdapter && ((IDbDataAdapter)e.Component).SelectCommand == dse.Value) &&
							!(e.Component is IDbConnection && dse.Value is IDbCommand && ((IDbCommand)dse.Value).Connection == e.Component))
						{
							continue;
						}

						if (!(dse.Key is ISqlDocument))
							continue;

						Type type = dse.Value.GetType();
						ISqlDocument document = dse.Key as ISqlDocument;
						IDbCommand cmd = null;
						string sqlText;

						if (dse.Value is IDbCommand) {
							cmd = dse.Value as IDbCommand;
							// Text commands show their own text. TableDirect wraps the table name,
							// so "Orders" becomes "SELECT * FROM Orders". Any other type gets
							// provider-built call text from CreateProcCall.
							if (cmd.CommandType == CommandType.Text)
								sqlText = cmd.CommandText;
							else if (cmd.CommandType == CommandType.TableDirect)
								sqlText = "SELECT * FROM " + cmd.CommandText;
							else
                                sqlText = CreateProcCall(cmd);
						}
						else {
							PropertyInfo propScript = type.GetProperty("ScriptText");
							if (propScript == null) {
								ServiceManager.Messages.ShowWarning(null, FusionCommonSR.AdoNetProviderSupport_UnknownObject);
								// Returning here also stops processing of the remaining pairs for
								// this change.
								return;
							}

							sqlText = (string)propScript.GetValue(dse.Value, null);
						}
							
						// No connection is created here (forceCreate is false), so the document
						// loses its connection support when no matching data connection exists.
						IDataConnection dataConnection = GetDataConnection(GetComponentConnection((IComponent)dse.Value), false);
						if (dataConnection == null)
							document.ConnectionSupport = null;
						else
							document.ConnectionSupport = dataConnection.ConnectionSupport;

						// Only a real text difference replaces the document's SQL. A modified
						// document is replaced only if the user agrees; otherwise its window is
						// brought forward and this pair is skipped.
						if (document.Sql != sqlText) {
							if (document.Modified && !ServiceManager.Messages.AskQuestion(null, SR.AskReloadSql, document.Name)) {
								document.Window.Activate();
								continue;
							}
							
							document.Sql = sqlText;
							// After the SQL is replaced, command parameters are copied into the
							// document's operation and the document is marked unmodified, since it
							// now matches the component.
							if (cmd != null && cmd.Parameters.Count > 0)
								CreateParams(cmd, document.AsyncSqlOperation.Parameters);

							((Document)document).SetModified(false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Closes, without saving, every document paired with the removed component or with the
		/// SelectCommand of a removed adapter.
		/// </summary>
		private void ComponentRemoved(object sender, ComponentEventArgs e)
		{
            ArrayList list = new ArrayList();
			foreach (DictionaryEntry dse in dataSources) {
				if (dse.Value == e.Component || 
					(e.Component is IDbDataAdapter && ((IDbDataAdapter)e.Component).SelectCommand == dse.Value))
				{
					list.Add(dse.Key);
				}
			}
			ServiceManager.Documents.CloseDocuments(list, SaveOptions.DontSaveChanges);
		}
		
		/// <summary>
		/// When a designer closes, modified documents whose component lives in that designer are
		/// offered for saving with a prompt; untitled ones are not saved.
		/// </summary>
		private void DesignerClosing(object sender, DesignerEventArgs e)
		{
            ArrayList list = new ArrayList();
			foreach (DictionaryEntry dse in dataSources) {
                // The designer host is taken from each paired component's site, so paired
                // components are expected to stay sited.
                IDesignerHost host = (IDesignerHost)((IComponent)dse.Value).Site.GetService(typeof(IDesignerHost));
				if (e.Designer == host) {
					IDocument document = (IDocument)dse.Key;
					if (document.Modified)
                        list.Add(document.Name);
				}
			}
            if (list.Count > 0)
                ServiceManager.Documents.SaveDocuments(list, SaveOptions.PromptUser | SaveOptions.DontSaveUntitled);
		}

		/// <summary>
		/// Writes a saved document's SQL back into its paired component: CommandText for commands,
		/// ScriptText for other components, or nothing if the component lacks that property.
		/// </summary>
		private void SourceSaved(IDocument document, string fileName)
		{
			foreach (DictionaryEntry dse in dataSources) {
                if (dse.Key == document)
                {
                    IComponentChangeService componentChangeService = (IComponentChangeService)((IComponent)dse.Value).Site.GetService(typeof(IComponentChangeService));
                    IDbCommand cmd = dse.Value as IDbCommand;
                    PropertyInfo propSql;
                    if (cmd != null)
                        propSql = cmd.GetType().GetProperty("CommandText");
                    else
                        propSql = dse.Value.GetType().GetProperty("ScriptText");
					
					if (propSql != null && document is ISqlDocument) {
						propSql.SetValue(dse.Value, ((ISqlDocument)document).Sql, null);
						if (cmd != null) {
							// The document holds plain SQL, so the command is switched to Text; a
							// TableDirect command saved as "SELECT * FROM Orders" becomes a Text
							// command with that text. Parameters are then copied back from the
							// document, and the CommandType change is reported to the designer
							// with its old and new values.
							CommandType oldType = cmd.CommandType;
							cmd.CommandType = CommandType.Text;
							CreateParams(((ISqlDocument)document).AsyncSqlOperation.Parameters, cmd);
							componentChangeService.OnComponentChanged(cmd, TypeDescriptor.GetProperties(cmd)["CommandType"], 
								oldType, CommandType.Text);
						}
					}
				}
			}
		}

		/// <summary>
		/// Drops the pairs for a closed document, so later component events no longer touch it.
		/// </summary>
		private void DocumentClosed(IDocument document)
		{
			for (int i = 0; i < dataSources.Count; ++i)
				if (((DictionaryEntry)dataSources[i]).Key == document)
					dataSources.RemoveAt(i);
		}

		// IAdoNetProviderSupport
		
		/// <summary>
		/// Creates the provider specific database connection object.
		/// </summary>
		/// <returns>Database connection object.</returns>
		public IDbConnection CreateConnection()
		{
			// An empty string leaves the new connection's ConnectionString unset.
			return CreateConnection("");
		}

		// Search for managed connection with currect Provider
		/// <summary>
		/// Gets all data connections.
		/// </summary>
		/// <returns>IDataConnection collection.</returns>
		public IDataConnection[] GetConnections()
		{
			// Makes two passes over the data connection service: one counts this provider's
			// connections, the other fills an array of exactly that size. An empty array is
			// returned when there are none.
			int i;
			IDataConnectionService ss = ServiceManager.GetService<IDataConnectionService>();
            int count = ss.Count;
			int countConnections = 0;
			for (i = 0; i < count; ++i) {
				if (ss[i].Provider == factory.Guid)
					countConnections++;
			}
			IDataConnection[] connections = new IDataConnection[countConnections];
			if (countConnections > 0) {
				int j = 0;
				for (i = 0; i < count; ++i) {
					if (ss[i].Provider == factory.Guid) {
						connections[j] = ss[i];
						j++;
					}
				}
			}
			return connections;
		}

		/// <summary>
		/// Creates the provider specific database connection object.
		/// </summary>
		/// <param name="connectionString">ADO.Net connection string to use.</param>
		/// <returns>Database connection object.</returns>
		public IDbConnection CreateConnection(string connectionString)
		{
            // Returns null when no runtime assembly could be resolved. The connection class is
            // found by name (prefix plus "Connection") and created with its parameterless
            // constructor. A non-empty string is passed through ConvertConnectionString first.
            Assembly assembly = GetRuntimeAssembly();
            if (assembly != null)
            {
                Type connectionType = assembly.GetType(this.namespascePrefix + "Connection");
                IDbConnection connection = (IDbConnection)Activator.CreateInstance(connectionType);
                if (!string.IsNullOrEmpty(connectionString))
                    connection.ConnectionString = ConvertConnectionString(connectionString);
                return connection;
            }
            return null;
		}

		/// <summary>
		/// Creates the data adapter object.
		/// </summary>
		/// <param name="selectComandText">Sql used to select data. May by empty.</param>
		/// <returns>Data adapter component.</returns>
		public IDbDataAdapter CreateDataAdapter(string selectComandText)
		{
			return CreateDataAdapter(selectComandText, "");
		}

		/// <summary>
		/// Creates the data adapter object.
		/// </summary>
		/// <param name="selectComandText">Sql used to select data. May by empty.</param>
		/// <param name="connectionString">Connection string to use.</param>
		/// <returns>Data adapter component.</returns>
		public IDbDataAdapter CreateDataAdapter(string selectComandText, string connectionString)
		{
            // The adapter class (prefix plus "DataAdapter") must have a constructor taking the
            // select text and a connection, which comes from CreateConnection with the given
            // string. The adapter's SelectCommand is then hidden on the design surface.
            Assembly assembly = GetRuntimeAssembly();
            if (assembly != null)
            {
                Type type = assembly.GetType(this.namespascePrefix + "DataAdapter");
			    IDbDataAdapter result = (IDbDataAdapter)Activator.CreateInstance(type, new object[] {selectComandText, CreateConnection(connectionString)});
                DesignUtils.SetDesignTimeVisible(result.SelectCommand, false);
			    return result;
            }
            return null;
		}

		// Simple Sql Editor
		/// <summary>
		/// Creates a simple SQL editor with or witout the specified connection.
		/// </summary>
		/// <param name="connection">Database connection to associate the editor with.</param>
		/// <returns>ITextEditor object.</returns>
		public Control CreateSqlEditor(IDbConnection connection)
		{
			// Creates an inplaced code editor without a gutter; an SQL source is attached only
			// when a data connection is found.
			ITextEditor txtEditor = (ITextEditor)ServiceManager.TextEditors.CreateEditor(TextEditorType.CodeEditor);
			txtEditor.SetProperty("Inplaced", true);
			txtEditor.SetProperty("GutterVisible", false);

            SetSqlEditorConnection((Control)txtEditor, connection);

			return (Control)txtEditor;
		}

        /// <summary>
        /// Associates the SQL editor with the specified connection.
        /// </summary>
        /// <param name="editor">SQL editor to change properties for.</param>
        /// <param name="connection">The database connection to associate the editor with.</param>
        /// <returns>Whether the method operates successfully.</returns>
        public bool SetSqlEditorConnection(Control editor, IDbConnection connection)
        {
            // Succeeds only for ITextEditor controls with a matching data connection, which is
            // looked up without creating one. A null connection falls back to the first data
            // connection of this provider. The editor then gets a new source from the provider's
            // language service.
            ITextEditor txtEditor = (ITextEditor)(editor as ITextEditor);
            if (txtEditor != null)
            {
                IDataConnection dataConnection = GetDataConnection(connection, false);
                if (dataConnection != null)
                {
                    ILanguageService service = factory.CreateObject("LanguageService") as ILanguageService;
                    ((ICodeEditor)txtEditor).Source = service.CreateSource();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Edits the database object associated with the specified component.
        /// </summary>
        /// <param name="component">Component with associated database object to edit.</param>
        public virtual void EditDatabaseObject(IComponent component)
        {
            // Only commands with a non-empty CommandText are handled; a missing connection may be
            // created after asking the user.
            ISite site = component.Site;

            IDbCommand cmd = component as IDbCommand;
            if (cmd == null)
                return;

            if (string.IsNullOrEmpty(cmd.CommandText))
            {
                ServiceManager.Messages.ShowWarning(null, FusionCommonSR.AdoNetProviderSupport_NoObjectName);
                return;
            }

            IDataConnection dataConnection = GetDataConnection(cmd.Connection, true);
            if (dataConnection == null)
            {
                ServiceManager.Messages.ShowWarning(null, DbErrorsRes.NoConnection);
                return;
            }
            
            // Text commands and unsited commands stop after the connection step. TableDirect names
            // are looked up as a table or view, other types as a procedure or function, and the
            // object found is opened for editing without being executed.
            if (site != null && cmd.CommandType != CommandType.Text)
            {
                IDbObject dbObject;
                if (cmd.CommandType == CommandType.TableDirect)
                {
                    dbObject = (DbObject)dataConnection.ConnectionSupport.DescribeDatabaseObject(cmd.CommandText, false, "Table", "View");
                    if (dbObject == null)
                    {
                        ServiceManager.Messages.ShowWarning(null, SR.UnknownTable, cmd.CommandText);
                        return;
                    }
                }
                else
                {
                    dbObject = (DbObject)dataConnection.ConnectionSupport.DescribeDatabaseObject(cmd.CommandText, false, "Procedure", "Function");
                    if (dbObject == null)
                    {
                        ServiceManager.Messages.ShowWarning(null, SR.UnknownStoredProc, cmd.CommandText);
                        return;
                    }
                }
                DocumentUtils.EditObject((IDbObjectNode)null, dbObject, false /*execute*/);
            }
        }

		/// <summary>
		/// Opens a new document to edit the SQL for the component.
		/// </summary>
		/// <param name="component">Component with associated SQL to edit.</param>
		/// <param name="asQuery">Whether to open the SQL as a query in Query Editor (true), or as a SQL script in Source Editor (false).</param>
		public void EditSql(IComponent component, bool asQuery)
		{
			// Unsited components are ignored; the connection may be created after asking the user,
			// and a component already paired with an SQL document just has that document's window
			// activated.
			ISite site = component.Site;

			if (site != null) {
                Type type = component.GetType();

                // Get connection
                IDataConnection dataConnection = GetDataConnection(GetComponentConnection(component), true);
                if (dataConnection == null)
                {
                    ServiceManager.Messages.ShowWarning(null, DbErrorsRes.NoConnection);
                    return;
                }

                // Find existing document if loaded for this component
                foreach (DictionaryEntry dse in dataSources) {
                    if (dse.Value == component && dse.Key is ISqlDocument)
                    {
                        ((ISqlDocument)dse.Key).Window.Activate();
                        return;
                    }
                }

                IDesignerHost host = (IDesignerHost)site.GetService(typeof(IDesignerHost));
                IFormDesignerService designerService = ServiceManager.GetService<IFormDesignerService>();
                // The component's designer host is registered with the form designer service
                // before the document is created.
                designerService.RegisterFormDesigner(host);

                // Open Source Editor and enter sql text
                ISqlDocument document = null;

                bool saveSql = false;
                string commandText = null;
                IDbCommand cmd = component as IDbCommand;
                if (cmd != null) {
                    // An empty CommandText stays empty whatever the command type; otherwise the
                    // text is built as in ComponentChanged.
                    if (cmd.CommandText == "")
                        commandText = "";
                    else if (cmd.CommandType == CommandType.Text)
                        commandText = cmd.CommandText;
                    else if (cmd.CommandType == CommandType.TableDirect)
                        commandText = "SELECT * FROM " + cmd.CommandText;
                    else
                        commandText = CreateProcCall(cmd);

                    // Only a non-procedure command opened as a query gets a "Design" document;
                    // stored procedures and script components get a "Code" document.
                    if (asQuery && cmd.CommandType != CommandType.StoredProcedure)
                        saveSql = true;
                }
                else {
                    PropertyInfo propText = type.GetProperty("ScriptText");
                    if (propText == null) {
                        ServiceManager.Messages.ShowWarning(null, FusionCommonSR.AdoNetProviderSupport_UnknownObject);
                        return;
                    }
                    commandText = (string)propText.GetValue(component, null);
                }

                if (saveSql)
                    document = (ISqlDocument)ServiceManager.Documents.CreateDocument(DocumentUtils.GenerateSqlMoniker(string.Empty, "Design"), "Design", this.factory.Guid, 
															 true /* loaded */, null, null, null);
                else
                    document = (ISqlDocument)ServiceManager.Documents.CreateDocument(DocumentUtils.GenerateSqlMoniker(string.Empty, "Code"), "Code", this.factory.Guid,
                                                             true /* loaded */, null, null, null);
                
				// Set Connection for new document
                document.ConnectionSupport = dataConnection.ConnectionSupport;
				document.Sql = commandText;

				document.Virtual = true;

				if (cmd != null && cmd.Parameters.Count > 0)
					CreateParams(cmd, document.AsyncSqlOperation.Parameters);

                document.Name = GetName(component);
                // The document–component pair is recorded before the window is created, so the
                // change, save and close handlers can find it.
                dataSources.Add(new DictionaryEntry(document, component));
                ServiceManager.Windows.CreateDocumentWindow(document);
			}
		}

		/// <summary>
		/// Synchronizes the provider explorer with data connection.
		/// </summary>
		/// <param name="component">Component to synchronize.</param>
		public virtual void SynchronizeWithExplorer(IComponent component)
		{
			// A connection component is used directly, and any other component contributes the
			// value of its Connection property. The data connection may be created after asking
			// the user.
			IDbConnection connection = component as IDbConnection;
            if (connection == null)
    			connection = GetComponentConnection(component);
            IDataConnection dataConnection = GetDataConnection(connection, true);

            IExplorerService exploerService = ServiceManager.GetService<IExplorerService>();
            IToolWindow window = (IToolWindow)exploerService.Window;
			// The explorer is activated and the node selected, then opened and expanded. Any
			// failure, such as a failed open, is shown as an error over the explorer window.
			try {
                if (dataConnection != null) {
                    window.Activate();
                    exploerService.HierarchyWindow.SelectNode(dataConnection, true);
					dataConnection.Open();
	                exploerService.HierarchyWindow.ExpandNode(dataConnection);
				}
			}
			catch (Exception ex) {
                ServiceManager.Messages.ShowError(window.HostedControl, ex);
			}
		}
	}
}
