/*
 * Keeps the shell's output panes and routes group start and end requests to them. SaveToCache
 * reads pane definitions from the LocalMachine registry (DetectPanes), orders them (SortPanes),
 * writes them to a stream and then drops them. LoadFromCache runs Initialize once and rebuilds the
 * panes from that stream. LoadUserSettings and SaveUserSettings keep each pane's visibility and
 * the active pane under the CurrentUser registry. StartGroup and EndGroup move onto the
 * synchronizing object's thread when needed, then go through OnOutputAction to OnStartGroup or
 * OnEndGroup, which write the text and open or close a group on the pane.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using Microsoft.Win32;

using Devart.Shell.Common;
using Devart.Shell.Common.Utils;

namespace Devart.Shell
{
  #region OutputService

  internal class OutputService : IOutputService, IService, ICacheable
  {
    internal const string RegistryKeyName = "Output";

    protected IToolWindow outputWindow;
    /// <summary>
    /// Panes keyed by name, in any case as registry key names are (Mono's registry gives them in
    /// lower case); sortedPanes holds the same objects ordered by Position, so both must be
    /// cleared and refilled together.
    /// </summary>
    protected Dictionary<string, OutputPane> panes = new Dictionary<string,OutputPane>(StringComparer.OrdinalIgnoreCase);
    protected List<OutputPane> sortedPanes = new List<OutputPane>();

    protected OutputActionDelegate outputActionHandler;

    bool initialized;

// - initialize
//   - instance constructor

    public OutputService()
    {
    }

// - properties
//   - internal

    ISynchronizeInvoke synchronizingObject;

    /// <summary>
    /// Set only by Initialize, so it is null until LoadFromCache has run; while null, group calls
    /// run directly on the caller's thread.
    /// </summary>
    protected ISynchronizeInvoke SynchronizingObject
    {
      get { return synchronizingObject; }
    }

// - methods
//   - protected virtual

    protected virtual OutputPane CreateOutputPane(string name, string caption, int iconIndex,
      int position, bool showTime, bool canContainErrors)
    {
      return new OutputPane(this, name, caption, iconIndex, position, showTime, canContainErrors);
    }

//   - internal

    internal OutputPane GetPane(string paneName)
    {
      // A null name must be caught here, since Dictionary.TryGetValue throws ArgumentNullException
      // on a null key.
      if (string.IsNullOrEmpty(paneName)) return null;
      OutputPane result = null;
      if (panes.TryGetValue(paneName, out result))
        return result;
      return null;
    }

//   - protected virtual

    protected virtual void Initialize()
    {
      synchronizingObject = ServiceManager.SyncInvoke;
      // Saved as a field so StartGroup and EndGroup can pass it to BeginInvoke for the call back
      // onto the synchronizing thread.
      outputActionHandler = new OutputActionDelegate(OnOutputAction);
    }

// - event handlers
//   - protected virtual

    protected virtual void OnOutputAction(OutputAction action, string paneName, object[] args)
    {
      // Group requests are dropped while no output window is attached. args holds the text and the
      // activate flag, packed by StartGroup and EndGroup.
      if (outputWindow == null) return;
      if (action == OutputAction.StartGroup)
        OnStartGroup(paneName, (string)args[0], (bool)args[1]);
      else if (action == OutputAction.EndGroup)
        OnEndGroup(paneName, (string)args[0], (bool)args[1]);
    }

// - methods
//   - protected

    protected void LoadUserSettings()
    {
      RegistryKey key = null;
      try
      {
        key = Registry.CurrentUser.OpenSubKey(
          ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + RegistryKeyName, false);
      }
      catch (Exception exception)
      {
        Tracer.WriteException(exception);
        // If the root key cannot be opened, ActivePane is left unchanged. A key that is simply
        // absent (null) still falls through to the default pick below.
        return;
      }

      string activePane = null;

      if (key != null)
      {
        try
        {
          foreach (OutputPane pane in panes.Values)
          {
            RegistryKey paneKey = null;

            try
            {
              paneKey = key.OpenSubKey(pane.Name);
            }
            catch (Exception exception)
            {
              Tracer.WriteException(exception);
              continue;
            }

            if (paneKey != null)
            {
              try
              {
                // A missing value returns the boxed default true, which is not a string, so "as
                // string" yields null and bool.Parse throws; the catch logs it and the pane keeps
                // its current visibility.
                pane.Visible = bool.Parse(paneKey.GetValue("Visible", true) as string);
              }
              catch (Exception exception)
              {
                Tracer.WriteException(exception);
              }
              finally
              {
                paneKey.Close();
              }
            }
          }

          try
          {
            activePane = key.GetValue("ActivePane", null) as string;
          }
          catch (Exception exception)
          {
            Tracer.WriteException(exception);
          }
        }
        finally
        {
          key.Close();
        }
      }

      // A stored name that is null or no longer matches a pane falls back to the first pane in
      // Position order; with no panes, the value is passed on as read.
      if ((GetPane(activePane) == null) && (sortedPanes.Count > 0))
        activePane = sortedPanes[0].Name;

      ActivePane = activePane;
    }

    protected void SaveUserSettings()
    {
      RegistryKey key = null;
      try
      {
        // CreateSubKey opens the key, or creates it if it does not exist. If this fails, nothing
        // is saved.
        key = Registry.CurrentUser.CreateSubKey(
          ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + RegistryKeyName);
      }
      catch (Exception exception)
      {
        Tracer.WriteException(exception);
      }

      if (key == null)
        return;

      try
      {
        foreach (OutputPane pane in panes.Values)
        {
          RegistryKey paneKey = null;

          try
          {
            paneKey = key.CreateSubKey(pane.Name);
          }
          catch (Exception exception)
          {
            Tracer.WriteException(exception);
          }

          if (paneKey != null)
          {
            try
            {
              // bool.ToString gives "True" or "False", which bool.Parse in LoadUserSettings reads
              // back.
              paneKey.SetValue("Visible", pane.Visible.ToString());
            }
            catch (Exception exception)
            {
              Tracer.WriteException(exception);
            }
            finally
            {
              paneKey.Close();
            }
          }
        }

        try
        {
          if (ActivePane != null)
            key.SetValue("ActivePane", ActivePane);
        }
        catch (Exception exception)
        {
          Tracer.WriteException(exception);
        }
      }
      finally
      {
        key.Close();
      }
    }

//   - protected virtual

    protected virtual void SavePane(OutputPane pane, Stream stream)
    {
      // The field order here must match the read order in LoadPane exactly.
      StreamHelper.WriteString(stream, pane.Name);
      StreamHelper.WriteString(stream, pane.Caption);
      StreamHelper.WriteInt(stream, pane.Position);
      StreamHelper.WriteInt(stream, pane.IconIndex);
      StreamHelper.WriteBool(stream, pane.ShowTime);
      StreamHelper.WriteBool(stream, pane.CanContainErrors);
    }

    protected virtual OutputPane LoadPane(Stream stream)
    {
      string name = StreamHelper.ReadString(stream);
      string caption = StreamHelper.ReadString(stream);
      int position = StreamHelper.ReadInt(stream);
      int iconIndex = StreamHelper.ReadInt(stream);
      bool showTime = StreamHelper.ReadBool(stream);
      bool canContainErrors = StreamHelper.ReadBool(stream);
      // The arguments are reordered here because CreateOutputPane takes iconIndex before position,
      // while the stream stores position first.
      OutputPane result = CreateOutputPane(name, caption, iconIndex, position, showTime, canContainErrors);
      result.Icon = ServiceManager.Images.GetImage(iconIndex);
      return result;
    }

    protected void OnInvalidPane(string paneName)
    {
      Tracer.WriteInfoLine("Unregistered pane activation");
    }

    /// <summary>
    /// Read data from registry.
    /// </summary>
    private void DetectPanes()
    {
      RegistryKey key = null;
      try
      {
        // Pane definitions come from LocalMachine. Each subkey is one pane, and the subkey name
        // becomes the pane name.
        key = Registry.LocalMachine.OpenSubKey(
          ServiceManager.Shell.GetRegistryRoot(RegistryHive.LocalMachine) + RegistryKeyName, false);
      }
      catch (Exception exception)
      {
        Tracer.WriteException(exception);
      }
      if (key == null) return;

      string[] subKeys = null;
      try
      {
        subKeys = key.GetSubKeyNames();
      }
      catch (Exception exception)
      {
        Tracer.WriteException(exception);
      }

      try
      {
        if (subKeys != null)
        {
          foreach (string subKeyName in subKeys)
          {
            RegistryKey subKey = null;
            try
            {
              subKey = key.OpenSubKey(subKeyName, false);
            }
            catch (Exception exception)
            {
              Tracer.WriteException(exception);
            }

            if (subKey != null)
            {
              try
              {
                string name = subKeyName;
                // IconId and canContainErrors are read as strings and parsed, while ShowTime and
                // Position are cast as integers. A missing or wrong-typed value throws, and that
                // pane is skipped and logged.
                int iconIndex = int.Parse(subKey.GetValue("IconId", "-1") as string);
                int showTime = (int)subKey.GetValue("ShowTime", 0);
                int position = (int)subKey.GetValue("Position", -1);
                bool canContainErrors = bool.Parse((string)subKey.GetValue("canContainErrors", "False"));
                string caption = MiscUtils.GetStringResource(subKey, "Name", name);

                // The indexer overwrites an earlier pane whose name matches ignoring case, so the
                // last one wins.
                panes[name] = CreateOutputPane(name, caption, iconIndex,
                  position, showTime != 0, canContainErrors);
              }
              catch (Exception exception)
              {
                Tracer.WriteException(exception);
              }
              finally
              {
                subKey.Close();
              }
            }
          }
        }
      }
      finally
      {
        key.Close();
      }

      SortPanes();
    }

    /// <summary>
    /// Sorts panes collection.
    /// </summary>
    private void SortPanes()
    {
      // Builds the list by insertion and does not clear it first, so sortedPanes must be empty
      // beforehand, as it is after DiscardLoadedData. Panes with a non-negative Position are kept
      // in ascending order, and equal positions keep enumeration order. Panes with a negative
      // Position go to the end. Example: positions 2, -1, 0, 2 give [0, 2, 2, -1].
      foreach (OutputPane pane in panes.Values)
      {
        int index = 0;
        if (pane.Position < 0)
          index = sortedPanes.Count;
        else
          while (index < sortedPanes.Count && sortedPanes[index].Position >= 0 && pane.Position >= sortedPanes[index].Position)
            index++;

        sortedPanes.Insert(index, pane);
      }
    }

// -- interface

// - properties
//   - public

    public virtual string ActivePane
    {
      get { return null; }
      set {}
    }

    public virtual IWindow Window
    {
      get { return outputWindow; }
    }

// - methods
//   - public

    public virtual void OutputString(string paneName, string text)
    {
      OutputString(paneName, text, false);
    }

    public virtual void OutputString(string paneName, string text, bool activatePane)
    {
    }

    public virtual void OutputErrorString(string paneName, string text, IError error)
    {
    }

    public virtual void Clear(string paneName)
    {
    }

    public virtual void SetScroll(string paneName, bool enabled)
    {
    }

    public void StartGroup(string paneName, string startText, bool activatePane)
    {
      if ((SynchronizingObject != null) && (SynchronizingObject.InvokeRequired))
      {
        // The nested object[] becomes OnOutputAction's args parameter. BeginInvoke does not wait,
        // so the group starts after this method returns.
        SynchronizingObject.BeginInvoke(outputActionHandler, new object[] {
          OutputAction.StartGroup, paneName, new object[] { startText, activatePane } });
      }
      else
      {
        OnOutputAction(OutputAction.StartGroup, paneName, new object[] { startText, activatePane });
      }
    }

    public void EndGroup(string paneName, string endText, bool activatePane)
    {
      if ((SynchronizingObject != null) && (SynchronizingObject.InvokeRequired))
      {
        SynchronizingObject.BeginInvoke(outputActionHandler, new object[] {
          OutputAction.EndGroup, paneName, new object[] { endText, activatePane } });
      }
      else
      {
        OnOutputAction(OutputAction.EndGroup, paneName, new object[] { endText, activatePane });
      }
    }

    public virtual void Unload()
    {
      outputWindow = null;
      // The window is dropped before the panes are disposed.
      DiscardLoadedData();
    }

//   - private

    private void OnStartGroup(string paneName, string startText, bool activatePane)
    {
      OutputPane pane = GetPane(paneName);
      if (pane == null)
      {
        OnInvalidPane(paneName);
        return;
      }

      // The start text is written before BeginGroup, so it appears above the grouped output.
      OutputString(paneName, startText, activatePane);
      pane.BeginGroup();
    }

    private void OnEndGroup(string paneName, string endText, bool activatePane)
    {
      OutputPane pane = GetPane(paneName);
      if (pane == null)
      {
        OnInvalidPane(paneName);
        return;
      }

      // The end text is written before EndGroup closes the group.
      OutputString(paneName, endText, activatePane);
      pane.EndGroup();
    }

// -- ICacheable interface

    public virtual void DiscardLoadedData()
    {
      // Both collections hold the same panes, so both are emptied. Each pane is disposed once,
      // through the dictionary.
      sortedPanes.Clear();

      foreach (OutputPane pane in panes.Values)
        pane.Dispose();
      panes.Clear();
    }

    public virtual void LoadFromCache(Stream stream)
    {
      if (!initialized)
      {
        initialized = true;
        Initialize();
      }

      // The stream format is an int count followed by that many LoadPane records.
      int count = StreamHelper.ReadInt(stream);
      for (int i = 0; i < count; i++)
      {
        OutputPane pane = LoadPane(stream);
        // Add throws ArgumentException if a name is already present, ignoring case, so loading
        // twice without DiscardLoadedData fails here.
        panes.Add(pane.Name, pane);
      }
      SortPanes();
    }

    public virtual void SaveToCache(Stream stream)
    {
      DetectPanes();

      ICollection paneCollection = panes.Values;
      StreamHelper.WriteInt(stream, paneCollection.Count);
      foreach (OutputPane pane in paneCollection)
        SavePane(pane, stream);

      // After saving, the service holds no panes until LoadFromCache rebuilds them.
      DiscardLoadedData();
    }
  }

  #endregion
}
