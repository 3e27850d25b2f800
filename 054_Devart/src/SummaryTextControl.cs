/*
 * Shows the text of a summary in a read-only code editor inside a tool window and serves that
 * editor's search and scope information to the host. The constructor replaces the designer's
 * placeholder TextBox with an editor from the text editor service. DisplayContents stores the
 * summary and sets the default database. If the explorer has a current connection, it also
 * attaches a parsed database source and a helper created once. It then fills the editor with the
 * summary text. The descriptor members read the explorer's current connection on every access.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.LanguageService;
using Devart.Shell.Utils;

[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
internal class SummaryTextControl : ToolWindowControl, ISummaryPanel, ITextSearchProvider, IZalbeLiaEnvironmentDescriptorEx
{
  /// <summary>
  /// Default owner names. DisplayContents sets the database entry from the summary or, failing
  /// that, from the connection.
  /// </summary>
  private DefaultNameMap defaultNames = new DefaultNameMap();

  private System.ComponentModel.Container components = null;

  private IZalbeLiaWindowHostHelper helper;

  /// <summary>
  /// Cleared and refilled by CreateScopes on each DisplayContents call made with a connection, and
  /// exposed as LegalScopes.
  /// </summary>
  private List<string> legalScopes = new List<string>();

  /// <summary>
  /// Starts as the designer's TextBox and is swapped for the code editor in the constructor. The
  /// rest of the class casts it to editor interfaces.
  /// </summary>
  private Control sourceControl;
  
  /// <summary>
  /// The last displayed summary, kept so GetDefaultOwners can fall back to its database name.
  /// </summary>
  private ISummaryInfo summaryInfo;

  public SummaryTextControl()
  {
    this.InitializeComponent();

    var editor = (ITextEditor)ServiceManager.TextEditors.CreateEditor(TextEditorType.CodeEditor);

    // The editor stays hidden until DisplayContents receives a non-null summary.
    MiscUtils.SubstituteControl(editor, ref this.sourceControl, true);
    editor.SetProperty("BorderVisible", false);
    this.sourceControl.Visible = false;
    editor.SetProperty("AllowSplit", false);
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing)
    {
      if (this.helper != null)
      {
        this.helper.Dispose();
        this.helper = null;
      }

      if (this.components != null)
      {
        this.components.Dispose();
      }
    }
    base.Dispose(disposing);
  }

  private void CreateScopes()
  {
    // Order: the fixed "SummaryObject" scope first. With a connection, its scope moniker and its
    // language service id follow, so there are three entries with a connection and one without.
    this.legalScopes.Clear();

    if (!String.IsNullOrEmpty(this.ActiveScope))
      this.legalScopes.Add(this.ActiveScope);

    var connectionSupport = this.ConnectionSupport;

    if (connectionSupport != null)
    {
      this.legalScopes.Add(ZalbeLiaUtils.GetConnectionScopeMoniker(connectionSupport));
      this.legalScopes.Add(connectionSupport.Factory.LanguageServiceId.ToString());
    }
  }

  #region ISummaryPanel Members

  public bool IsRefreshing
  {
    get { return false; }
  }

  public void ClearContents()
  {
    if (!ServiceManager.IsUnloading)
      ((ITextEditor)this.sourceControl).Text = String.Empty;
  }

  /// <summary>
  /// Refresh the Summary Editor with the new summary infomation.
  /// </summary>
  /// <param name="summaryInfo">SummaryInfo object.</param>
  /// <param name="objectNameToSelect">Name of the object to select.</param>
  public void DisplayContents(ISummaryInfo summaryInfo, string objectNameToSelect)
  {
    this.summaryInfo = summaryInfo;
    this.sourceControl.Text = String.Empty;
    if (summaryInfo != null)
    {
      // An empty database name on the summary falls back to the connection's database. With no
      // connection either, the previous entry is kept.
      if (String.IsNullOrEmpty(summaryInfo.DatabaseName))
      {
        if (this.ConnectionSupport != null)
          this.defaultNames[DeclarationType.Database] = this.ConnectionSupport.Database;
      }
      else
        defaultNames[DeclarationType.Database] = summaryInfo.DatabaseName;

      var explorerService = ServiceManager.GetService<IExplorerService>();
      // Without a current connection the text is still shown, but no source, parsing, helper or
      // scopes are set up.
      if (explorerService.CurrentConnection != null)
      {          
        var sourceControl = this.sourceControl as ICodeEditor;          
        var source = sourceControl.Source as IDbSource;
        // The source is created once, from the language service of the connection's provider, and
        // reused on later calls. Its moniker "SummaryObject" matches ActiveScope, and the editor
        // is made read-only only at creation.
        if (source == null)
        {
          source = ((ILanguageService)ServiceManager.GetContainer(this.ConnectionSupport.Provider).Resolve<IDbLanguageService>()).CreateSource() as IDbSource;
          sourceControl.Source = (IEditorSource)source;
          sourceControl.Source.Moniker = "SummaryObject";
          ((ITextEditor)sourceControl).ReadOnly = true;
        }

        // The source is parsed here, before the new summary text is assigned at the end of this
        // method.
        source.Parse(Devart.SytaTor.LanguageService.ParseOptions.Default, null);

        if (this.helper == null)
        {
          // The helper is built once, from the provider of the explorer's current connection, with
          // this control as its environment descriptor. Dispose releases it.
          this.helper = ServiceManager.GetContainer(explorerService.CurrentConnection.ConnectionSupport.Provider).Resolve<IZalbeLiaWindowHostHelper>(sourceControl, this, null);
          this.helper.CreateAdapter(null);
        }

        this.CreateScopes();

        var connectionSupport = this.ConnectionSupport;

        if (connectionSupport != null)
        {
          // The server property AnsiQuotes must hold a bool, or the unboxing cast throws.
          source.ScriptState.AnsiQuotes = (bool)connectionSupport.ServerInformation.GetProperty("AnsiQuotes");
          source.ScriptState.Database = connectionSupport.Database;

          // The server scope is added only while the connection is open.
          if (connectionSupport.IsOpen)
          {
            ZalbeLiaUtils.AddServerScope(this.ConnectionSupport, connectionSupport.Database, false, true);
          }
        }
      }

      this.sourceControl.Visible = true;
      this.sourceControl.Text = summaryInfo.Text;
    }
    else
    {
      this.sourceControl.Visible = false;
    }
  }

  public bool ReadyForUpdate()
  {
    return true;
  }

  public void Print()
  {
    // Printing sends the standard Print command to the editor. If no such command is registered,
    // nothing happens.
    ICommand printCommand = ServiceManager.Commands.FindCommand("Print", "Standard");
    if (printCommand != null)
    {
      ((ICommandTarget)this.sourceControl).InvokeCommand(printCommand, null);
    }
  }

  public void StartRefresh()
  {
  }

  public void StopRefresh()
  {
  }

  #endregion

  #region Component Designer generated code

  private void InitializeComponent()
  {
    this.sourceControl = new TextBox();
    this.SuspendLayout();
    // 
    // edSourceText
    // 
    this.sourceControl.Location = new System.Drawing.Point(0, 0);
    this.sourceControl.Dock = System.Windows.Forms.DockStyle.Fill;
    this.sourceControl.Name = "edSourceText";
    this.sourceControl.TabIndex = 0;
    this.sourceControl.Text = String.Empty;
    this.Controls.Add(this.sourceControl);
    this.Name = "SummaryEditorControl";
    this.ResumeLayout(false);
  }

  #endregion

  public int ItemCount
  {
    // The search members delegate to the editor, which must implement ITextSearchProvider.
    get { return ((ITextSearchProvider)this.sourceControl).ItemCount; }
  }

  public ITextSearchProvider NextTarget
  {
    get { return ((ITextSearchProvider)this.sourceControl).NextTarget; }
  }

  public ITextSearchProvider SearchTarget
  {
    get { return ((ITextSearchProvider)this.sourceControl).SearchTarget; }
  }

  public ITextSearchProvider GetSearchTargetByName(string targetName)
  {
    return ((ITextSearchProvider)this.sourceControl).SearchTarget;
  }

  public void SetSearchFilter(string filter)
  {
    // the built editor's search has no filter
  }

  #region IZalbeLiaEnvironmentDescriptorEx Members

  public IDataConnectionSupport ConnectionSupport
  {
    get
    {
      // Read on each access, so every descriptor member follows whatever connection the explorer
      // has at that moment. Returns null when there is none.
      var explorerService = ServiceManager.GetService<IExplorerService>();
      if (explorerService.CurrentConnection != null)
        return explorerService.CurrentConnection.ConnectionSupport;
      return null;
    }
  }

  public Guid FactoryId
  {
    get
    {
      var connectionSupport = this.ConnectionSupport;
      if (connectionSupport != null)
        return connectionSupport.Factory.Guid;
      return Guid.Empty;
    }
  }

  [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
  public string ActiveScope
  {
    get { return "SummaryObject"; }
  }

  public IList<string> LegalScopes
  {
    get { return this.legalScopes; }
  }

  /// <summary>
  /// The database comes from the script state at position, with quotes removed by the factory's
  /// name converter. If that is empty, the summary's database name is used, then the connection's
  /// database. A current connection is required, because its Factory is read without a check.
  /// </summary>
  public IDefaultNameMap GetDefaultOwners(System.Drawing.Point position)
  {
    var scriptState = this.GetScriptState(position);
    var objNameConveter = (ISchemaObjectNameConverter)((IFactory)this.ConnectionSupport.Factory).CreateObject("SchemaObjectNameConverter");
    var database = scriptState != null ? objNameConveter.ClearQuotes(scriptState.Database) : null;

    if (String.IsNullOrEmpty(database))
    {
      if (this.summaryInfo != null && !String.IsNullOrEmpty(this.summaryInfo.DatabaseName))
        database = this.summaryInfo.DatabaseName;
      else if (this.ConnectionSupport != null)
        database = this.ConnectionSupport.Database;
    }

    return new DefaultNameMap
    {
      [DeclarationType.Database] = database
    };
  }

  public ISqlScriptState GetScriptState(System.Drawing.Point position)
  {
    // Requires the IDbSource that DisplayContents attaches to the editor.
    var source = (IDbSource)(this.sourceControl as ICodeEditor).Source;
    return source.GetScriptState(position, default(TextAction));
  }

  #endregion
}
