/*
 * Backs the compare control. Two database-explorer nodes dropped as source and target are cloned
 * and shown as server and database names. Each is checked in the background by its own worker,
 * which calls DatabaseHelper.GetDatabaseState and turns any failure or non-online state into a
 * warning string. The compare command runs Compare, which creates a SytaTorServiceWrapper on first
 * use and awaits the COM service's data comparison with both connection strings, toggling
 * WaitVisibility around it. View must be assigned before any node is set, because the node setters
 * and the worker completion handler call it to start and stop its wait indicators.
 */
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

using Devart.SytaTor.Integration.Interfaces;
using Devart.SytaTor.Integration.UI;
using Devart.SytaTor.SqlDataCompare.Integration;
using Devart.SytaTor.Wcf;
using Devart.Shell;
using Devart.Shell.Common;
using System.Windows.Input;
using System.Windows.Forms;
using System.Windows;
using ICommand = System.Windows.Input.ICommand;
using Visibility = System.Windows.Visibility;

namespace Devart.SytaTor.Integration
{
  /// <summary>
  /// Represents view model for compare control.
  /// </summary>
  internal class AddInCompareControlViewModel : IAddInCompareControlViewModel, INotifyPropertyChanged, IDisposable
  {
    #region Constants

    /// <summary>
    /// Names passed to OnPropertyChanged; each must match its property's name exactly, because
    /// bindings match change notifications by name.
    /// </summary>
    public const string SourceServerProperty = "SourceServer";
    public const string SourceDatabaseProperty = "SourceDatabase";
    public const string SourceWarningProperty = "SourceWarning";
    public const string SourceWarningVisibleProperty = "SourceWarningVisible";
    public const string TargetServerProperty = "TargetServer";
    public const string TargetDatabaseProperty = "TargetDatabase";
    public const string TargetWarningProperty = "TargetWarning";
    public const string TargetWarningVisibleProperty = "TargetWarningVisible";
    public const string DataCompareExeFileName = "datacompare.exe";

    private const string NoSplashArgument = " /nosplash";
    private const string ComparisonDocumentFormat = "{0} vs {1}";

    #endregion

    #region Private fields

    private string sourceServer;
    private string sourceDatabase;
    private string targetServer;
    private string targetDatabase;
    private Visibility waitVisibility;
    private IDbExplorerNode sourceNode;
    private IDbExplorerNode targetNode;
    /// <summary>
    /// Created on the first Compare that gets past the node and warning checks, reused for later
    /// comparisons, and released by Dispose.
    /// </summary>
    private SytaTorServiceWrapper sytaTorService;
    /// <summary>
    /// Empty means the last background check found nothing wrong; Compare refuses to run while this
    /// holds any non-empty text.
    /// </summary>
    private string sourceWarning = string.Empty;
    private string targetWarning = string.Empty;
    /// <summary>
    /// One worker per side lets a source check and a target check run at the same time; both share
    /// the same DoWork and completion handlers, which tell them apart by sender.
    /// </summary>
    private BackgroundWorker sourceValidationWorker = new BackgroundWorker();
    private BackgroundWorker targetValidationWorker = new BackgroundWorker();

    #endregion

    #region Default constructors

    /// <summary>
    /// Creates new instance of <see cref="AddInCompareControlViewModel"/> class.
    /// </summary>
    public AddInCompareControlViewModel(IProductInfo productInfo)
    {
      ProductLogo = XamlImage.LoadFrameworkElement(Resource.DevartLogo, 65, 75);

      // Each image is resolved from the shell's image service in its light skin and loaded at the
      // fixed pixel size given.
      SourceImage = XamlImage.LoadFrameworkElement(Shell.ServiceManager.Images.GetXaml(1006, SkinColors.Light), 64, 64);
      TargetImage = XamlImage.LoadFrameworkElement(Shell.ServiceManager.Images.GetXaml(1818, SkinColors.Light), 64, 64);
      ArrowImage = XamlImage.LoadFrameworkElement(Shell.ServiceManager.Images.GetXaml(837, SkinColors.Light), 32, 32);

      string productName = productInfo.GetString(ProductInfoString.ProductName);
      // The Devart and help links get no product name, so their URLs stay as returned; the other
      // four get the tracking query that OpenUrlCommand appends when a product name is given.
      DevartCommand = new OpenUrlCommand(null, productInfo.GetString(ProductInfoString.DevartUrl));
      HelpCommand = new OpenUrlCommand(null, productInfo.GetString(ProductInfoString.OnlineHelpUrl));
      SupportCommand = new OpenUrlCommand(productName, productInfo.GetString(ProductInfoString.SupportUrl));
      ForumCommand = new OpenUrlCommand(productName, productInfo.GetString(ProductInfoString.ForumUrl));
      BlogCommand = new OpenUrlCommand(productName, productInfo.GetString(ProductInfoString.BlogUrl));
      OrderCommand = new OpenUrlCommand(productName, productInfo.GetString(ProductInfoString.OrderUrl));

      CompareCommand = new ExecuteCompareCommand(Compare);

      // Handlers are attached here, before any node setter can start a worker.
      sourceValidationWorker.DoWork += databaseState_DoWork;
      targetValidationWorker.DoWork += databaseState_DoWork;

      sourceValidationWorker.RunWorkerCompleted += databaseState_RunWorkerCompleted;
      targetValidationWorker.RunWorkerCompleted += databaseState_RunWorkerCompleted;

      // Set on the field rather than the property, so no change notification is raised during
      // construction; Hidden keeps the wait area's layout space while it is invisible.
      this.waitVisibility = Visibility.Hidden;
    }

    #endregion

    #region IDisposable members

    /// <summary>
    /// Disposes view model's internal resources.
    /// </summary>
    public void Dispose()
    {
      // Each field is nulled after disposal, so a second Dispose call skips it.
      if (sytaTorService != null)
      {
        sytaTorService.Dispose();
        sytaTorService = null;
      }

      if (sourceValidationWorker != null)
      {
        sourceValidationWorker.Dispose();
        sourceValidationWorker = null;
      }

      if (targetValidationWorker != null)
      {
        targetValidationWorker.Dispose();
        targetValidationWorker = null;
      }
    }

    #endregion

    #region Public properties

    /// <summary>
    /// Gets target control image.
    /// </summary>
    [Bindable(true)]
    public object TargetImage { get; private set; }

    /// <summary>
    /// Gets arrow image.
    /// </summary>
    [Bindable(true)]
    public object ArrowImage { get; private set; }

    /// <summary>
    /// Gets source control image.
    /// </summary>
    [Bindable(true)]
    public object SourceImage { get; private set; }

    /// <summary>
    /// Gets product logo.
    /// </summary>
    [Bindable(true)]
    public object ProductLogo { get; private set; }

    /// <summary>
    /// Hidden rather than Collapsed when Edition is null or empty, so the edition area keeps its
    /// place in the layout.
    /// </summary>
    [Bindable(true)]
    public Visibility EditionVisible
    {
      get
      {
        if (!string.IsNullOrEmpty(Edition))
        {
          return Visibility.Visible;
        }
        else
        {
          return Visibility.Hidden;
        }
      }
    }

    [Bindable(true)]
    public string Edition { get; set; }

    [Bindable(true)]
    public string ProductNameLine1 { get; set; }

    [Bindable(true)]
    public string ProductNameLine2 { get; set; }

    /// <summary>
    /// Gets and sets data comparison wait visibility.
    /// </summary>
    public Visibility WaitVisibility
    {
      get
      {
        return this.waitVisibility;
      }
      set
      {
        // The equality check stops PropertyChanged from being raised when the value is unchanged;
        // the other setters follow the same pattern.
        if (this.waitVisibility != value)
        {
          this.waitVisibility = value;
          this.OnPropertyChanged("WaitVisibility");
        }
      }
    }

    public UI.AddInCompareControl View { get; set; }
    #endregion

    #region Commands

    /// <summary>
    /// Gets devart command.
    /// </summary>
    public ICommand DevartCommand { get; set; }

    /// <summary>
    /// Gets help command.
    /// </summary>
    public ICommand HelpCommand { get; set; }

    /// <summary>
    /// Gets support command.
    /// </summary>
    public ICommand SupportCommand { get; set; }

    /// <summary>
    /// Gets forum command.
    /// </summary>
    public ICommand ForumCommand { get; set; }

    /// <summary>
    /// Gets blog command.
    /// </summary>
    public ICommand BlogCommand { get; set; }

    /// <summary>
    /// Gets order command.
    /// </summary>
    public ICommand OrderCommand { get; set; }

    /// <summary>
    /// Gets compare command.
    /// </summary>
    public ICommand CompareCommand { get; set; }

    #endregion

    #region IAddInCompareControlViewModel members

    /// <summary>
    /// Gets or sets source server.
    /// </summary>
    [Bindable(true)]
    public string SourceServer
    {
      get
      {
        return this.sourceServer;
      }
      set
      {
        if (this.sourceServer != value)
        {
          this.sourceServer = value;
          this.OnPropertyChanged(AddInCompareControlViewModel.SourceServerProperty);
        }
      }
    }


    [Bindable(true)]
    public string SourceWarning
    {
      get
      {
        return this.sourceWarning;
      }
      set
      {
        if (this.sourceWarning != value)
        {
          // SourceWarningVisible is derived from this text, so its change is raised too, making
          // bindings re-read that getter.
          this.sourceWarning = value;
          this.OnPropertyChanged(AddInCompareControlViewModel.SourceWarningProperty);
          this.OnPropertyChanged(AddInCompareControlViewModel.SourceWarningVisibleProperty);
        }
      }
    }

    /// <summary>
    /// Gets or sets source database.
    /// </summary>
    [Bindable(true)]
    public string SourceDatabase
    {
      get
      {
        return this.sourceDatabase;
      }
      set
      {
        if (this.sourceDatabase != value)
        {
          this.sourceDatabase = value;
          this.OnPropertyChanged(AddInCompareControlViewModel.SourceDatabaseProperty);
        }
      }
    }

    /// <summary>
    /// Gets or sets target server.
    /// </summary>
    [Bindable(true)]
    public string TargetServer
    {
      get
      {
        return this.targetServer;
      }
      set
      {
        if (this.targetServer != value)
        {
          this.targetServer = value;
          this.OnPropertyChanged(AddInCompareControlViewModel.TargetServerProperty);
        }
      }
    }

    /// <summary>
    /// Gets or sets target database.
    /// </summary>
    [Bindable(true)]
    public string TargetDatabase
    {
      get
      {
        return this.targetDatabase;
      }
      set
      {
        if (this.targetDatabase != value)
        {
          this.targetDatabase = value;
          this.OnPropertyChanged(AddInCompareControlViewModel.TargetDatabaseProperty);
        }
      }
    }


    [Bindable(true)]
    public string TargetWarning
    {
      get
      {
        return this.targetWarning;
      }
      set
      {
        if (this.targetWarning != value)
        {
          // Same pairing as SourceWarning: the derived visibility property is notified together
          // with the text.
          this.targetWarning = value;
          this.OnPropertyChanged(AddInCompareControlViewModel.TargetWarningProperty);
          this.OnPropertyChanged(AddInCompareControlViewModel.TargetWarningVisibleProperty);
        }
      }
    }

    [Bindable(true)]
    public bool SourceWarningVisible
    {
      // True whenever the warning text is non-empty; the setter discards what it receives, so the
      // getter is the only source of the value.
      get { return !String.IsNullOrEmpty(SourceWarning); }
      set { }
    }

    [Bindable(true)]
    public bool TargetWarningVisible
    {
      get { return !String.IsNullOrEmpty(TargetWarning); }
      set { }
    }

    [Bindable(true)]
    public bool SourceControlInstalled
    {
      get
      {
        // Constant false; nothing in this class changes it, and no change notification is raised
        // for it.
        return false;
      }
    }

    public IDbExplorerNode SourceNode
    {
      set
      {
        // Reference comparison against the stored clone, so handing in the same explorer node
        // again counts as a change and re-runs the check. A null value is ignored here; Reset is
        // what clears a side.
        if (this.sourceNode != value)
        {
          if (value != null)
          {
            // A clone is stored instead of the caller's instance; the node must implement
            // ICloneable, or this cast throws.
            this.sourceNode = (IDbExplorerNode)((ICloneable)value).Clone();
            this.SourceServer = this.sourceNode.InstanceName;
            this.SourceDatabase = this.sourceNode.DatabaseName;

            // The worker gets the pair [connection string, database name], the layout
            // databaseState_DoWork reads. RunWorkerAsync throws InvalidOperationException while
            // this worker is still busy, which IsSourceBusy lets callers test first.
            this.sourceValidationWorker.RunWorkerAsync(new String[] { GetConnectionString(this.sourceNode), this.sourceNode.DatabaseName });
            // Needs View to be set; databaseState_RunWorkerCompleted later calls the matching
            // EndSourceWait.
            this.View.BeginSourceWait();
          }
        }
      }
    }

    public IDbExplorerNode TargetNode
    {
      set
      {
        if (this.targetNode != value)
        {
          if (value != null)
          {
            this.targetNode = (IDbExplorerNode)((ICloneable)value).Clone();
            this.TargetServer = this.targetNode.InstanceName;
            this.TargetDatabase = this.targetNode.DatabaseName;

            // Same flow as SourceNode, using the target worker and the target wait indicator.
            this.targetValidationWorker.RunWorkerAsync(new String[] { GetConnectionString(this.targetNode), this.targetNode.DatabaseName });
            this.View.BeginTargetWait();
          }
        }
      }
    }

    /// <summary>
    /// isTarget selects the side: false clears the source and true clears the target. Only the node
    /// and its displayed names are cleared; the warning text is left as it is.
    /// </summary>
    public void Reset(bool isTarget)
    {
      if (!isTarget)
      {
        if (this.sourceNode != null)
        {
          this.sourceNode = null;
          this.SourceServer = null;
          this.SourceDatabase = null;
        }
      }
      else
      {
        if (this.targetNode != null)
        {
          this.targetNode = null;
          this.TargetServer = null;
          this.TargetDatabase = null;
        }
      }
    }

    /// <summary>
    /// Reports whether that side's state check is still running.
    /// </summary>
    public bool IsSourceBusy { get { return sourceValidationWorker.IsBusy; } }
    public bool IsTargetBusy { get { return targetValidationWorker.IsBusy; } }

    #endregion

    public void BeginWait()
    {
      this.WaitVisibility = System.Windows.Visibility.Visible;
    }

    public void EndWait()
    {
      // Collapsed, unlike the constructor's Hidden, so after a comparison the wait area also gives
      // up its layout space.
      this.WaitVisibility = System.Windows.Visibility.Collapsed;
    }

    /// <summary>
    /// Checks run in this order: source node, target node, source warning, target warning. Only the
    /// first failing one is shown. Of the comparison's exceptions, only SytaTorServiceNotFound is
    /// shown as a message.
    /// </summary>
    private async void Compare()
    {
      string instructions = String.Empty;
      if (this.sourceNode == null)
      {
        instructions = "Source database is not specified. Please drop a database node from database explorer tree to the compare window.";
      }
      else if (this.targetNode == null)
      {
        instructions = "Target database is not specified. Please drop a database node from database explorer tree to the compare window.";
      }
      else if (!string.IsNullOrEmpty(this.SourceWarning))
      {
        instructions = this.SourceWarning;
      }
      else if (!string.IsNullOrEmpty(this.TargetWarning))
      {
        instructions = this.TargetWarning;
      }

      if (!string.IsNullOrEmpty(instructions))
      {
        System.Windows.MessageBox.Show(instructions);
        return;
      }

      // The wrapper is created at most once. If creation throws InvalidComObjectException, the
      // message is shown and the comparison does not start, and the field stays null, so the next
      // Compare tries again.
      try
      {
        if (this.sytaTorService == null)
        {
          this.sytaTorService = new SytaTorServiceWrapper(new Guid("C2CE8619-311B-46FE-8F52-A8DA35BA21E8"));
        }
      }
      catch (InvalidComObjectException e)
      {
        System.Windows.Forms.MessageBox.Show(e.Message);
        return;
      }

      // The wait indicator is shown only after the checks and service creation succeed, so the
      // early returns never leave it visible.
      this.BeginWait();

      try
      {
        // Connection strings are rebuilt from the stored clones at this point, with the node's
        // user and password applied. Because the method is async void, the UI thread is released
        // during the await.
        await ((IDataComparisonFeature)this.sytaTorService.Service).CompareData(this.GetConnectionString(this.sourceNode), this.sourceNode.DatabaseName, this.GetConnectionString(this.targetNode), this.targetNode.DatabaseName);
      }
      catch (SytaTorServiceNotFound e)
      {
        System.Windows.MessageBox.Show(e.Message);
      }
      finally
      {
        // Runs however the await ends, so the wait indicator is always collapsed again.
        EndWait();
      }
    }

    /// <summary>
    /// Starts from the node's own connection string and overlays User ID and Password from the node
    /// when each is non-null. Authentication is read by reflection; if the builder type has no such
    /// property, the chain yields null, which differs from the string, so the overlay still
    /// applies. Example: a string with Authentication=ActiveDirectoryIntegrated is returned without
    /// the overlay, while a node with User set and Password null gets only its User ID replaced.
    /// </summary>
    private string GetConnectionString(IDbExplorerNode node)
    {
      SqlConnectionStringBuilder csbuilder = new SqlConnectionStringBuilder(node.ConnectionString);

      if (csbuilder.GetType()?.GetProperty("Authentication")?.GetValue(csbuilder)?.ToString() != "ActiveDirectoryIntegrated")
      {
        if (node.Password != null)
        {
          csbuilder.Password = node.Password;
        }

        if (node.User != null)
        {
          csbuilder.UserID = node.User;
        }
      }

      return csbuilder.ToString();
    }

    #region Events

    /// <summary>
    /// The event is null when nothing is subscribed, hence the check before raising it.
    /// </summary>
    private void OnPropertyChanged(string name)
    {
      if (this.PropertyChanged != null)
      {
        this.PropertyChanged(this, new PropertyChangedEventArgs(name));
      }
    }

    #endregion

    /// <summary>
    /// Runs on a worker thread and touches no view-model state; it only reads the argument array
    /// and sets e.Result. Null means online and a string is the warning. Exceptions from
    /// GetDatabaseState are not caught here and arrive as e.Error in the completion handler.
    /// </summary>
    private void databaseState_DoWork(object sender, DoWorkEventArgs e)
    {
      String[] arguments = (String[])e.Argument;

      if (DatabaseHelper.GetDatabaseState(arguments[0], arguments[1]) != DatabaseState.Online)
      {
        e.Result = "Database is under invalid state.";
      }
      else
      {
        e.Result = null;
      }
    }

    /// <summary>
    /// Any sender that is not the source worker is treated as the target. The warning is cleared
    /// first, then set from e.Error's message or from the result string, so a passing check removes
    /// an earlier warning.
    /// </summary>
    private void databaseState_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      if (sender == this.sourceValidationWorker)
      {
        this.SourceWarning = String.Empty;

        if (e.Error != null)
        {
          this.SourceWarning = e.Error.Message;
        }
        else if (e.Result != null)
        {
          this.SourceWarning = e.Result.ToString();
        }

        // Ends the wait indicator the SourceNode setter started, whatever the outcome of the
        // check.
        this.View.EndSourceWait();
      }
      else
      {
        this.TargetWarning = String.Empty;

        if (e.Error != null)
        {
          this.TargetWarning = e.Error.Message;
        }
        else if (e.Result != null)
        {
          this.TargetWarning = e.Result.ToString();
        }

        this.View.EndTargetWait();
      }
    }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
  }
}
