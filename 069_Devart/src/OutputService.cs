/*
 * Keeps output panes by id in _panes, with a position-ordered copy in _sortedPanes. Panes come
 * from registry registrations (DetectRegisteredPanes) or from a cache stream (LoadFromCache).
 * SaveToCache detects registered panes, writes them in the same field order that ReadPane reads,
 * and then discards them. Per-user pane visibility and the active pane are kept in a CurrentUser
 * registry key by RestoreActivePane and SaveActivePane. Group start and end calls are marshalled
 * onto the synchronizing thread when needed and dispatched through DispatchOperation.
 */
using System;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Utils;

internal partial class OutputService : IOutputService, ICacheable
{
  #region Constructors

  public OutputService()
  {
    _panes = new Dictionary<string, OutputChannelBase>();
    _sortedPanes = new List<OutputChannelBase>();
  }

  #endregion

  #region Properties

  protected System.ComponentModel.ISynchronizeInvoke SyncInvoker
  {
    get { return _synchronizeInvoke; }
  }

  #endregion

  #region Virtual methods

  /// <summary>
  /// Creates pane object.
  /// </summary>
  protected virtual OutputChannelBase CreatePane(string id, string description, int iconIndex, int position, bool visible, bool canContainErrors)
  {
    return new OutputChannelBase(this, id, description, iconIndex, position, visible, canContainErrors);
  }

  /// <summary>
  /// A null or empty id, and an id that isn't registered, both give null.
  /// </summary>
  internal OutputChannelBase FindPane(string paneId)
  {
    if (string.IsNullOrEmpty(paneId))
      return null;

    OutputChannelBase pane = null;
    if (_panes.TryGetValue(paneId, out pane))
      return pane;

    return null;
  }

  /// <summary>
  /// Initialize output service members
  /// </summary>
  protected virtual void InitializeSync()
  {
    // The synchronizer and dispatch delegate are only set here, and this runs once from the first
    // LoadFromCache. Until then SyncInvoker is null, and group calls run directly on the caller's
    // thread.
    _synchronizeInvoke = ServiceManager.SyncInvoke;
    _invokeDelegate = new DispatchDelegate(DispatchOperation);
  }

  protected virtual void DispatchOperation(OutputAction action, string id, object[] parameters)
  {
    // Operations are dropped while no output window is attached. parameters holds the description,
    // then the bool flag.
    if (_window == null)
      return;

    if (action == OutputAction.StartGroup)
      StartGroupCore(id, (string)parameters[0], (bool)parameters[1]);
    else
      if (action == OutputAction.EndGroup)
        EndGroupCore(id, (string)parameters[0], (bool)parameters[1]);
  }
  #endregion

  #region Protected methods

  /// <summary>
  /// Restores the visibility of the panes and the active pane
  /// </summary>
  protected void RestoreActivePane()
  {
    Microsoft.Win32.RegistryKey registryKey = null;

    try
    {
      // A failure to open the per-user key is traced and ends the restore without changing the
      // active pane. A missing key just skips to choosing a default.
      registryKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.RegistryRoot + @"Output", false);
    }
    catch (Exception ex)
    {
      Tracer.WriteException(ex);
      return;
    }

    string activePaneName = null;
    if (registryKey != null)
    {
      try
      {
        foreach (OutputChannelBase pane in _panes.Values)
        {
          Microsoft.Win32.RegistryKey subKey = null;
          try
          {
            subKey = registryKey.OpenSubKey(pane.Id);
          }
          catch (Exception ex)
          {
            Tracer.WriteException(ex);
            continue;
          }

          if (subKey != null)
          {
            try
            {
              try
              {
                // A subkey without a stored value falls back to the default true. A value that
                // fails to parse is traced and leaves that pane's visibility as it was.
                pane.Visible = bool.Parse(subKey.GetValue("Visible", true) as string);
              }
              catch (Exception ex)
              {
                Tracer.WriteException(ex);
              }
            }
            finally
            {
              subKey.Close();
            }
          }
        }

        try
        {
          activePaneName = registryKey.GetValue("ActivePane", null) as string;
        }
        catch (Exception ex)
        {
          Tracer.WriteException(ex);
        }
      }
      finally
      {
        registryKey.Close();
      }
    }    


    // If the stored name is missing or no longer matches a pane, the first pane in sorted order is
    // used. With no panes, the stored name is assigned as read.
    if (FindPane(activePaneName) == null && _sortedPanes.Count > 0)
      activePaneName = _sortedPanes[0].Id;

    ActivePane = activePaneName;
  }

  protected void SaveActivePane()
  {
    Microsoft.Win32.RegistryKey registryKey = null;

    try
    {
      // CreateSubKey opens or creates the per-user key. Each failure is traced, and the remaining
      // panes are still written.
      registryKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(ServiceManager.Shell.RegistryRoot + @"Output");
    }
    catch (Exception ex)
    {
      Tracer.WriteException(ex);
    }

    if (registryKey == null)
      return;

    try
    {
      foreach (OutputChannelBase pane in _panes.Values)
      {
        Microsoft.Win32.RegistryKey subKey = null;
        try
        {
          subKey = registryKey.CreateSubKey(pane.Id);
        }
        catch (Exception ex)
        {
          Tracer.WriteException(ex);
        }

        if (subKey != null)
        {
          try
          {
            try
            {
              subKey.SetValue("Visible", pane.Visible.ToString());
            }
            catch (Exception ex)
            {
              Tracer.WriteException(ex);
            }
          }
          finally
          {
            subKey.Close();
          }
        }
      }

      try
      {
        if (ActivePane != null)
          registryKey.SetValue("ActivePane", ActivePane);
      }
      catch (Exception ex)
      {
        Tracer.WriteException(ex);
      }
    }
    finally
    {
      registryKey.Close();
    }
  }

  /// <summary>
  /// The field order must match ReadPane exactly: id, description, position, icon index, default
  /// visibility, error flag, image.
  /// </summary>
  protected virtual void WritePane(OutputChannelBase outputPane, System.IO.Stream stream)
  {
    StreamHelper.WriteString(stream, outputPane.Id);
    StreamHelper.WriteString(stream, outputPane.Description);
    StreamHelper.WriteInt(stream, outputPane.Position);
    StreamHelper.WriteInt(stream, outputPane.IconIndex);
    StreamHelper.WriteBool(stream, outputPane.DefaultVisible);
    StreamHelper.WriteBool(stream, outputPane.CanContainErrors);
    StreamHelper.WriteImage(stream, outputPane.Image);
  }

  protected virtual OutputChannelBase ReadPane(System.IO.Stream stream)
  {
    OutputChannelBase pane = null;

    string paneId = StreamHelper.ReadString(stream);
    string description = StreamHelper.ReadString(stream);
    int position = StreamHelper.ReadInt(stream);
    int iconId = StreamHelper.ReadInt(stream);
    bool visible = StreamHelper.ReadBool(stream);
    bool canContainErrors = StreamHelper.ReadBool(stream);

    // The image is read last, after the pane exists, because CreatePane takes no image.
    pane = CreatePane(paneId, description, iconId, position, visible, canContainErrors);

    pane.SetImage(StreamHelper.ReadImage(stream));

    return pane;
  }

  protected void OnUnregisteredPaneActivated(string paneId)
  {
    Tracer.WriteInfoLine("Unregistered pane activation");
  }

  #endregion

  #region Private methods

  /// <summary>
  /// Detects the registered panes
  /// </summary>
  private void DetectRegisteredPanes()
  {
    // Detect known panes
    Microsoft.Win32.RegistryKey outputKey = null;
    try
    {
      // Registrations are read from LocalMachine, with one subkey per pane id. A missing key
      // leaves _panes untouched and skips sorting.
      outputKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.RegistryRoot + @"Output", false);
    }
    catch (Exception ex)
    {
      Tracer.WriteException(ex);
    }
    if (outputKey == null)
      return;

    string[] paneNames = null;
    try
    {
      paneNames = outputKey.GetSubKeyNames();
    }
    catch (Exception ex)
    {
      Tracer.WriteException(ex);
    }

    try
    {
      if (paneNames != null)
      {
        foreach (string id in paneNames)
        {
          Microsoft.Win32.RegistryKey paneKey = null;
          try
          {
            paneKey = outputKey.OpenSubKey(id, false);
          }
          catch (Exception ex)
          {
            Tracer.WriteException(ex);
          }

          if (paneKey != null)
          {
            try
            {
              try
              {
                // Any exception while reading one registration is traced, and only that pane is
                // skipped. A nonzero ShowTime makes the pane visible by default, and the Name
                // resource falls back to the id.
                int iconId = int.Parse(paneKey.GetValue("IconId", "-1") as string);
                int showTime = (int)paneKey.GetValue("ShowTime", false);
                int position = (int)paneKey.GetValue("Position", -1);
                bool canContainErrors = bool.Parse((string)paneKey.GetValue("canContainErrors", "False"));

                string paneId = id;
                string descrption = MiscUtils.GetStringResource(paneKey, "Name", paneId);

                // The indexer overwrites rather than throwing, so re-detecting a pane id replaces
                // the earlier pane object.
                _panes[paneId] =
                  CreatePane(paneId, descrption, iconId, position, !(showTime == 0), canContainErrors);
              }
              catch (Exception ex)
              {
                Tracer.WriteException(ex);
              }
            }
            finally
            {
              paneKey.Close();
            }
          }
        }
      }
    }
    finally
    {
      outputKey.Close();
    }

    SortPanes();
  }

  /// <summary>
  /// Each pane is inserted after all non-negative positions that are less than or equal to its own,
  /// and negative positions go to the end. For example, panes with positions 2, -1, 0, 2 in
  /// dictionary order end up as 0, 2, 2, -1, and equal positions keep their enumeration order.
  /// DiscardLoadedData clears the list.
  /// </summary>
  private void SortPanes()
  {
    ICollection<OutputChannelBase> panes = _panes.Values;

    foreach (OutputChannelBase pane in panes)
    {
      int i = 0;

      if (pane.Position < 0)
      {
        i = _sortedPanes.Count;
      }
      else
      {
        while (i < _sortedPanes.Count && _sortedPanes[i].Position >= 0 && pane.Position >= _sortedPanes[i].Position) ++i;
      }

      _sortedPanes.Insert(i, pane);
    }
  }
  #endregion

  #region IOutputService Members

  string IOutputService.ActivePane
  {
    get
    {
      return null;
    }
    set
    {
    }
  }

  IWindow IOutputService.Window
  {
    get { return _window; }
  }
  #endregion

  #region IOutput Members

  /// <summary>
  /// Outputs simple string output.
  /// </summary>
  /// <param name="paneId">Output pane name</param>
  /// <param name="message">A string object to be written.</param>
  public virtual void Output(string paneId, string message)
  {
    OutputString(paneId, message, false);
  }

  /// <summary>
  /// Outputs simple string output with additional color property.
  /// </summary>
  /// <param name="paneId">Output pane name</param>
  /// <param name="message">A string object to be written.</param>
  /// <param name="errorColor">A bool value to determine whether the color font should be used.</param>
  public virtual void OutputString(string paneId, string message, bool errorColor)
  {
  }

  /// <summary>
  /// Outputs to the output pane the error that may contain additional description in addition to the message.
  /// </summary>
  /// <param name="paneId">Output pane name</param>
  /// <param name="message">Error message.</param>
  /// <param name="error">A reference to the error instance.</param>
  public virtual void OutputErrorString(string paneId, string message, IError error)
  {      
  }

  /// <summary>
  /// Clears the specified output pane.
  /// </summary>
  /// <param name="paneId">Output pane name</param>
  public virtual void Clear(string paneId)
  {
  }

  public virtual void SetScroll(string paneId, bool scroll)
  {
  }


  /// <summary>
  /// Starts a new grouping in the output pane.
  /// </summary>
  /// <param name="paneId">Output pane name.</param>
  /// <param name="description">Short title of grouping.</param>
  /// <param name="allwaysShow">true if this group should always be printed, otherwise - false.</param>
  public void StartGroup(string paneId, string description, bool allwaysShow)
  {
    // Off the synchronizing thread, the call is queued with BeginInvoke and returns without
    // waiting. Otherwise it is dispatched immediately.
    if (SyncInvoker != null && SyncInvoker.InvokeRequired)
    {
      SyncInvoker.BeginInvoke(_invokeDelegate, new object[] {
					OutputAction.StartGroup, paneId, new object[] { description, allwaysShow } });
      return;
    }

    DispatchOperation(OutputAction.StartGroup, paneId, new object[] { description, allwaysShow });
  }

  /// <summary>
  /// Finish the grouping
  /// </summary>
  /// <param name="paneId">Output pane name.</param>
  /// <param name="description">Short title of grouping.</param>
  /// <param name="skipGroupIfEmpty">true if this group should NOT be printed if no message
  /// were printed between start &amp; End groups; otherwise - false.</param>
  public void EndGroup(string paneId, string description, bool skipGroupIfEmpty)
  {
    if (SyncInvoker != null && SyncInvoker.InvokeRequired)
    {
      SyncInvoker.BeginInvoke(_invokeDelegate, new object[] {
					OutputAction.EndGroup, paneId, new object[] { description, skipGroupIfEmpty } });
      return;
    }

    DispatchOperation(OutputAction.EndGroup, paneId, new object[] { description, skipGroupIfEmpty });
  }

  /// <summary>
  /// Detaching the window makes later dispatched group operations do nothing before the pane data
  /// is released.
  /// </summary>
  public virtual void Unload()
  {
    _window = null;
    DiscardLoadedData();
  }

  #endregion

  #region Protected methods
  private void StartGroupCore(string paneId, string description, bool allwaysShow)
  {
    // An unknown pane id is only logged through OnUnregisteredPaneActivated. The description is
    // written before the pane's group is started.
    OutputChannelBase pane = FindPane(paneId);
    if (pane == null)
    {
      OnUnregisteredPaneActivated(paneId);
      return;
    }

    OutputString(paneId, description, allwaysShow);

    pane.StartGroup();
  }

  private void EndGroupCore(string paneId, string description, bool skipGroupIfEmpty)
  {
    OutputChannelBase pane = FindPane(paneId);
    if (pane == null)
    {
      OnUnregisteredPaneActivated(paneId);
      return;
    }

    OutputString(paneId, description, skipGroupIfEmpty);

    pane.EndGroup();
  }

	/// <summary>
	/// Discards all the data that is collected in persistent state.
	/// This method is called when existing session of Shell is closed. 
	/// </summary>
	public virtual void DiscardLoadedData()
	{
		// Panes are disposed and both collections emptied, so a following load or detection starts
		// from nothing.
		_sortedPanes.Clear();

		foreach (OutputChannelBase pane in _panes.Values)
			pane.Dispose();
		_panes.Clear();
	}

	public virtual void LoadFromCache(System.IO.Stream stream)
	{
		if (!_bInitialized)
		{
			_bInitialized = true;
			InitializeSync();
		}

		// The stream starts with the pane count written by SaveToCache. Dictionary.Add throws if
		// the stream holds the same id twice.
		int count = StreamHelper.ReadInt(stream);

		for (int i = 0; i < count; ++i)
		{
			OutputChannelBase pane = ReadPane(stream);
			_panes.Add(pane.Id, pane);
		}

		SortPanes();
	}

	public virtual void SaveToCache(System.IO.Stream stream)
	{
		// The cache is built from fresh registry detection, and the in-memory panes are discarded
		// after writing.
		DetectRegisteredPanes();

		ICollection<OutputChannelBase> panes = _panes.Values;

		StreamHelper.WriteInt(stream, panes.Count);

		foreach (OutputChannelBase pane in panes)
			WritePane(pane, stream);

		DiscardLoadedData();
	}
  #endregion

  #region Fields

  private Dictionary<string, OutputChannelBase> _panes;
  private List<OutputChannelBase> _sortedPanes;
  private IWindow _window;
  private DispatchDelegate _invokeDelegate;
  private System.ComponentModel.ISynchronizeInvoke _synchronizeInvoke;
  /// <summary>
  /// Guards InitializeSync so it runs only on the first LoadFromCache.
  /// </summary>
  private bool _bInitialized;

  #endregion
}
