using System;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.Controls;

/// <summary>
/// Represents the control which allows to select a database of a connection as destination.
/// </summary>
public partial class DatabaseDestination : ConnectionDestination
{
  private bool FIsDisposed;
  /// <summary>
  /// Name of the selected database; null or empty means none is chosen, which IsComplete treats as
  /// incomplete.
  /// </summary>
  private string highlight;

  /// <summary>
  /// Creates a new instance of the DatabaseDestination class
  /// </summary>
  public DatabaseDestination() 
    : base()
  {
    // The combo is created before InitializeComponent, which configures it and hooks its events; a
    // subclass can supply its own through CreateDatabaseCombo.
    cbDatabase = CreateDatabaseCombo();
    InitializeComponent();
    SetupControl();
  }

  /// <summary>
  /// Releases the resources used by this class
  /// </summary>
  /// <param name="disposing"></param>
  protected override void Dispose(bool disposing)
  {  
    // Only records disposal; the base class releases the shared resources.
    if (!FIsDisposed && disposing)
      FIsDisposed = true;

    base.Dispose(disposing);
  }

  /// <summary>
  /// Returns the database selector
  /// </summary>
  protected DatabaseComboBox GetDatabaseCombo()
  {
    return cbDatabase;
  }
  
  /// <summary>
  /// Returns the database label
  /// </summary>
  protected DevExpress.XtraEditors.LabelControl GetSchemaLabel()
  {
    return lbDatabase;
  }

  /// <summary>
  /// Returns whether a connection and a database are selected
  /// </summary>
  public override bool IsComplete()
  {
    return base.IsComplete() && !String.IsNullOrEmpty(highlight);
  }

  /// <summary>
  /// Sets the text of the database label
  /// </summary>
  /// <param name="AText">Label text</param>
  public void SetSchemaLabel(string AText)
  {
    this.lbDatabase.Text = AText;
  }

  /// <summary>
  /// Determines whether the specified property is supported
  /// </summary>
  /// <param name="AProperty">Specified property</param>
  /// <returns>True if property is supported; otherwise False</returns>
  public override bool IsPropertySupported(DestinationProperty AProperty)
  {
    return (AProperty == DestinationProperty.SchemaName) || base.IsPropertySupported(AProperty);
  }

  /// <summary>
  ///  Returns the specified property
  /// </summary>
  /// <param name="AProperty">Specified property</param>
  /// <returns>Value of specified property</returns>
  public override object GetProperty(DestinationProperty AProperty)
  {
    switch (AProperty)
    { 
      case DestinationProperty.SchemaName:
        return highlight;
      default:
        return base.GetProperty(AProperty);
    }
  }


  /// <summary>
  /// Sets the specified property
  /// </summary>
  /// <param name="AProperty">Specified property</param>
  /// <param name="AValue">Value of specified property</param>
  public override void SetProperty(DestinationProperty AProperty, object AValue)
  {
    bool LWasChanged = false;
    switch (AProperty)
    { 
      case DestinationProperty.SchemaName:
        // Non-string values become null, which clears the selection.
        string LValue = AValue as String;
        if (highlight != LValue)
        {
          cbDatabase.Clear();
          highlight = LValue;
          // Suspended so setting the combo does not run cbDatabase_SelectedIndexChanged and raise
          // a second SchemaName change.
          BeginSuspend();
          try
          {
            ((IComboSelector)cbDatabase).SetObject(highlight);
          }
          finally
          {
            EndSuspend();
          }
          LWasChanged = true;
        }
        break;
      default:
        base.SetProperty(AProperty, AValue);
        break;
    }

    if (LWasChanged)
      OnPropertyChanged(new DestinationPropertyEventArgs(AProperty));
  }

  /// <summary>
  /// Updates the specified property
  /// </summary>
  /// <param name="AProperty">Specified property</param>
  public override void UpdateProperty(DestinationProperty AProperty)
  {
    if (AProperty != DestinationProperty.SchemaName)
      base.UpdateProperty(AProperty);
    else
    {
      // Read back from the combo only with an open connection and an existing name, so a closed
      // connection cannot wipe the stored name.
      if (GetConnection() != null && !String.IsNullOrEmpty(highlight) && GetConnectionSupport().IsOpen)
      {
        BeginSuspend();
        try
        {
          highlight = cbDatabase.GetObject();
        }
        finally
        {
          EndSuspend();
        }
      }
    }
  }

  /// <summary>
  /// Returns whether the server version label is visible
  /// </summary>
  public override bool GetVisible()
  {
    return base.GetVisible();
  }

  /// <summary>
  /// Sets whether the server version label is visible and moves the database controls accordingly
  /// </summary>
  /// <param name="AValue">True to show the label</param>
  public override void SetVisible(bool AValue)
  {
    // Moves the database controls only when visibility actually changes, by 20 pixels down when
    // the version label appears, so repeated calls do not shift them twice.
    if (AValue != GetVisible())
    {
      lbDatabase.Top = AValue ? lbDatabase.Top + 20 : lbDatabase.Top - 20;
      cbDatabase.Top = AValue ? cbDatabase.Top + 20 : cbDatabase.Top - 20;
    }
    base.SetVisible(AValue);
  }

  /// <summary>
  /// Returns the selected database name
  /// </summary>
  protected string GetDatabaseName()
  {
    return highlight;
  }

  /// <summary>
  /// Creates the database selector
  /// </summary>
  protected virtual DatabaseComboBox CreateDatabaseCombo()
  {
    return new DatabaseComboBox();
  }

  #region Protected

  /// <summary>
  /// Reloads the list of connections
  /// </summary>
  protected override void ReloadConnections()
  {
    base.ReloadConnections();
    cbDatabase.Clear();
    // A new connection id invalidates the old database name.
    highlight = String.Empty;
  }

  /// <summary>
  /// Clears the current selection
  /// </summary>
  protected override void ClearSelection()
  {
    base.ClearSelection();
    cbDatabase.SelectedItem = null;
    cbDatabase.Enabled = false;
  }

  /// <summary>
  /// Raises the PropertyChanged event
  /// </summary>
  /// <param name="AEventArgs">Specifies the property which has been changed</param>
  protected internal override void OnPropertyChanged(DestinationPropertyEventArgs AEventArgs)
  {
    // Suspended for the whole notification so combo updates made by listeners or by Initialize do
    // not re-enter the selection handler.
    BeginSuspend();
    try
    {
      base.OnPropertyChanged(AEventArgs);
      lbDatabase.Enabled = true;
      if (AEventArgs.DestinationProperty == DestinationProperty.Connection)
      {
        IDataConnectionSupport LConnectionSupport = (GetConnection() == null) ? null : GetConnection().ConnectionSupport;
        // Reinitializing is skipped when the support is unchanged or while an edited connection is
        // being reported, keeping the current list and name.
        if ((LConnectionSupport == cbDatabase.DataConnectionSupport) || IsChanging())
          return;
        string LOldHighlight = highlight;
        cbDatabase.Initialize(LConnectionSupport);
        // The old name is passed so it stays selected if the new connection offers it; a different
        // result raises SchemaName recursively, still within suspension.
        highlight = cbDatabase.GetObject(LOldHighlight);
        cbDatabase.Enabled = (GetConnection() != null);
        if (LOldHighlight != highlight)
          OnPropertyChanged(new DestinationPropertyEventArgs(DestinationProperty.SchemaName));
      }
    }
    finally
    {
      EndSuspend();
    }
  }

  /// <summary>
  /// Selects the specified connection in the list
  /// </summary>
  /// <param name="AConnection">Specified connection</param>
  protected override void SelectConnection(IDataConnection AConnection)
  {
    base.SelectConnection(AConnection);
    cbDatabase.IsUpdating = false;
    // An empty connection default database leaves no selection (null) rather than an empty string.
    if (!String.IsNullOrEmpty(AConnection.ConnectionSupport.Database))
      highlight = AConnection.ConnectionSupport.Database;
    else
      highlight = null;
  }

  #endregion


  #region Event Handlers

  private void cbDatabase_SelectedIndexChanged(object sender, EventArgs e)
  {
    if (IsSuspended())
      return;

    highlight = (string)cbDatabase.SelectedItem;
    OnPropertyChanged(new DestinationPropertyEventArgs(DestinationProperty.SchemaName));
  }

  void SchemaMetaData_Error(object sender, DatabaseListEventArgs e)
  {
    // Load errors not handled elsewhere are reported as a SchemaName change so listeners re-check
    // the state.
    if (!e.Handled)
      OnPropertyChanged(new DestinationPropertyEventArgs(DestinationProperty.SchemaName));
  }

  private void cbDatabase_PopupFormClosed(object AObject, CancelEventArgs AArgs)
  {
    highlight = cbDatabase.Text;
  }

  #endregion

  #region Overridden Methods

  /// <summary>
  /// Determines whether the specified output provider does not correspond to database destination or connections
  /// have different providers
  /// </summary>
  /// <param name="AProvider">Destination output provider</param>
  /// <returns>True if destination does not correspond to database; otherwise false</returns>
  public override bool NeedChangeProvider(IMetadataProvider AProvider)
  {
    if (AProvider == null || AProvider.Type != Devart.SytaTor.StorageTypes.Database)
      return true;
    IDatabaseMetadataProvider LProvider = (IDatabaseMetadataProvider)AProvider;
    // A different schema name requires a new provider even when the connection is the same.
    return base.NeedChangeProvider(AProvider) || (((IMetadataProvider)LProvider).SchemaName != highlight);
  }

  /// <summary>
  /// Determines whether the specified destination has the same content as this one
  /// </summary>
  /// <param name="ADestination">Destination which should be compared</param>
  public override bool ContentEquals(IDestination ADestination)
  {
    return base.ContentEquals(ADestination) && (highlight == (string)ADestination.GetProperty(DestinationProperty.SchemaName));
  }

  /// <summary>
  /// Copies the content of specified destination into this one
  /// </summary>
  /// <param name="ADestination">Specified destination which will be copied to this one</param>
  public override void SetupContent(IDestination ADestination)
  {
    base.SetupContent(ADestination);
    SetProperty(DestinationProperty.SchemaName, 
      ADestination.GetProperty(DestinationProperty.SchemaName));
  }

  #endregion
}
