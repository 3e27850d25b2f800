/*
 * Keeps a set of named output panes and routes group start and end requests for them onto the
 * synchronizing thread. SaveToCache rebuilds the pane set from exported IOutputPane definitions
 * and serializes it. LoadFromCache runs Initialize once, then recreates the panes from that
 * stream. panesByName holds the panes and orderedPanes holds the same panes sorted by SortPanes;
 * DiscardLoadedData empties both together. LoadSettings and SaveSettings store each pane's
 * visibility and the active pane name under the shell's registry root.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

using Devart.Shell;
using Devart.Shell.Common;

namespace Fm
{
	internal class OutputService : IOutputService, IService, ICacheable
	{
		protected IToolWindow toolWindow;
		/// <summary>
		/// Primary lookup by pane name; SortPanes must rebuild orderedPanes whenever this changes.
		/// </summary>
		protected Dictionary<string, omP> panesByName = new Dictionary<string, omP>();
		protected List<omP> orderedPanes = new List<omP>();

		/// <summary>
		/// Delegate handed to BeginInvoke when group actions must be marshaled; Initialize assigns
		/// it, so it stays null until the first LoadFromCache.
		/// </summary>
		protected rmf outputActionHandler;
		private bool initialized;
		private ISynchronizeInvoke syncInvoke;

		public OutputService() {}

		protected ISynchronizeInvoke GetSyncInvoke()
		{
			return syncInvoke;
		}

		protected virtual omP CreateOutputPane(string name, string caption, int image, int position, bool showTime, bool canContainErrors)
		{
			return new omP(this, name, caption, image, position, showTime, canContainErrors);
		}

		internal omP FindPane(string name)
		{
			// Null and empty names count as not found, and this check keeps a null key away from
			// TryGetValue, which would throw on it.
			if (string.IsNullOrEmpty(name))
				return null;
			omP pane = null;
			if (panesByName.TryGetValue(name, out pane))
				return pane;
			return null;
		}

		protected virtual void Initialize()
		{
			syncInvoke = ServiceManager.SyncInvoke;
			outputActionHandler = new rmf(OnOutputAction);
		}

		protected virtual void OnOutputAction(Cms actionCode, string paneName, object[] param)
		{
			// Group actions are dropped while no tool window is attached, for example after
			// Unload.
			if (this.toolWindow == null)
				return;
			if (actionCode == Cms.Action_StartGroup)
				this.BeginPaneGroup(paneName, (string)param[0], (bool)param[1]);
			else if (actionCode == Cms.Action_EndGroup)
				this.EndPaneGroup(paneName, (string)param[0], (bool)param[1]);
		}

		protected void LoadSettings()
		{
			Microsoft.Win32.RegistryKey outputKey = null;
			try {
				// The key is opened read-only; if opening throws, the error is logged and
				// ActivePane is left as it was.
				outputKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.GetRegistryRoot() + @"Output", false);
			}
			catch(System.Exception e) {
				Tracer.WriteException(e);
				return;
			}
			string activePane = null;
			if (outputKey != null) {
				try {
					foreach (omP pane in panesByName.Values) {
						Microsoft.Win32.RegistryKey paneKey = null;
						try {
							paneKey = outputKey.OpenSubKey(pane.Name);
						} catch(System.Exception e) {
							Tracer.WriteException(e);
							continue;
						}
						if (paneKey != null) {
							try {
								// SaveSettings stores these values as strings. When Visible is
								// absent, the default true is not a string, so bool.Parse gets
								// null and throws; the error is logged and the pane keeps its
								// current visibility.
								pane.Visible = bool.Parse(paneKey.GetValue("Visible", true) as string);
							} catch(System.Exception e) {
								Tracer.WriteException(e);
							} finally {
								paneKey.Close();
							}
						}
					}
					try {
						activePane = outputKey.GetValue("ActivePane", null) as string;
					} catch(System.Exception e) {
						Tracer.WriteException(e);
					}
				} finally {
					outputKey.Close();
				}
			}
			// A missing or unknown stored name falls back to the first pane in sorted order; with
			// no panes, the stored value is passed on unchanged.
			if ((FindPane(activePane) == null) && (orderedPanes.Count > 0))
				activePane = orderedPanes[0].Name;
			ActivePane = activePane;
		}

		protected void SaveSettings()
		{
			Microsoft.Win32.RegistryKey outputKey = null;
			try {
				// CreateSubKey opens the key or creates it, so saving also works when the key does
				// not exist yet.
				outputKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(ServiceManager.Shell.GetRegistryRoot() + @"Output");
			} catch(System.Exception e) {
				Tracer.WriteException(e);
			}
			if (outputKey == null)
				return;
			try {
				foreach (omP pane in panesByName.Values) {
					Microsoft.Win32.RegistryKey RegKey = null;
					try {
						RegKey = outputKey.CreateSubKey(pane.Name);
					} catch(System.Exception e) {
						Tracer.WriteException(e);
					}
					if (RegKey != null) {
						try {
							RegKey.SetValue("Visible", pane.Visible.ToString());
						} catch(System.Exception e) {
							Tracer.WriteException(e);
						} finally {
							RegKey.Close();
						}
					}
				}
				try {
					if (ActivePane != null)
						outputKey.SetValue("ActivePane", ActivePane);
				} catch(System.Exception e) {
					Tracer.WriteException(e);
				}
			} finally {
				outputKey.Close();
			}
		}

		/// <summary>
		/// Fields must be written in the same order LoadPane reads them: name, caption, position,
		/// the uoB() value (read back as image), showTime, canContainErrors.
		/// </summary>
		protected virtual void SavePane(omP pane, Stream stream)
		{
			StreamHelper.WriteString(stream, pane.Name);
			StreamHelper.WriteString(stream, pane.Caption);
			StreamHelper.WriteInt(stream, pane.Position);
			StreamHelper.WriteInt(stream, pane.uoB());
			StreamHelper.WriteBool(stream, pane.ShowTime);
			StreamHelper.WriteBool(stream, pane.CanContainErrors);
		}

		protected virtual omP LoadPane(Stream stream)
		{
			string name = StreamHelper.ReadString(stream);
			string caption = StreamHelper.ReadString(stream);
			int position = StreamHelper.ReadInt(stream);
			int image = StreamHelper.ReadInt(stream);
			bool showTime = StreamHelper.ReadBool(stream);
			bool canContainErrors = StreamHelper.ReadBool(stream);
			return this.CreateOutputPane(name, caption, image, position, showTime, canContainErrors);
		}

		protected void ReportUnregisteredPane(string paneName)
		{
			Tracer.WriteInfoLine("Unregistered pane activation");
		}


		private void CollectExportedPanes()
		{
			foreach (var exportDefinition in ServiceManager.GetService<IMefService>().GetExports<IOutputPane>())
			{
				string id = exportDefinition.GetProperty<string>("Id");
				int image = exportDefinition.GetProperty<int>("Image");
				bool showTime = exportDefinition.GetProperty<bool>("ShowTime");
				int order = exportDefinition.GetProperty<int>("Order");
				bool canContainErrors = exportDefinition.GetProperty<bool>("CanContainErrors");
				string caption = StringResourceAttribute.GetValue(exportDefinition.GetProperty<string>("Resource"), exportDefinition.GetProperty<string>("Name"));
				// Assigning through the indexer means a later export with the same Id replaces the
				// earlier pane.
				panesByName[id] = CreateOutputPane(id, caption, image, order, showTime, canContainErrors);
			}
			SortPanes();
		}

		private void SortPanes()
		{
			// Insertion sort: non-negative positions go in ascending order, equal positions keep
			// enumeration order, and negative positions go last. For example, positions 5, -1, 2,
			// 5 give [5], then [5,-1], then [2,5,-1], then [2,5,5,-1].
			this.orderedPanes.Clear();
			foreach (omP pane in (IEnumerable) this.panesByName.Values)
			{
				int index = 0;
				if (pane.Position >= 0)
					while (index < this.orderedPanes.Count && this.orderedPanes[index].Position >= 0 && pane.Position >= this.orderedPanes[index].Position)
						++index;
				else
					index = this.orderedPanes.Count;
				this.orderedPanes.Insert(index, pane);
			}
		}


		public virtual string ActivePane
		{
			get { return null; }
			set { }
		}

		public virtual IWindow Window { get { return toolWindow; } }

		public virtual void OutputString(string paneName, string text)
		{
			OutputString(paneName, text, false);
		}

		public virtual void OutputString(string paneName, string text, bool showTime)
		{
		}

		public virtual void OutputErrorString(string paneName, string text, IError error)
		{
		}

		public virtual void Clear(string paneName)
		{
		}

		public virtual void SetScroll(string paneName, bool scroll)
		{
		}

		public void StartGroup(string paneName, string text, bool showTime)
		{
			// Off the synchronizing thread, the action is posted asynchronously and this method
			// returns before it runs; with no sync object, it runs on the caller's thread.
			if (GetSyncInvoke() != null && GetSyncInvoke().InvokeRequired) {
				GetSyncInvoke().BeginInvoke(outputActionHandler, new object[]{ Cms.Action_StartGroup, paneName, new object[]{ text, showTime } });
				return;
			}
			OnOutputAction(Cms.Action_StartGroup, paneName, new object[]{ text, showTime });
		}

		public void EndGroup(string paneName, string text, bool showTime)
		{
			if (GetSyncInvoke() != null && GetSyncInvoke().InvokeRequired) {
				GetSyncInvoke().BeginInvoke(outputActionHandler, new object[]{ Cms.Action_EndGroup, paneName, new object[]{ text, showTime } });
				return;
			}
			OnOutputAction(Cms.Action_EndGroup, paneName, new object[]{ text, showTime });
		}

		public void Load()
		{
		}

		public virtual void Unload()
		{
			toolWindow = null;
			DiscardLoadedData();
		}

		private void BeginPaneGroup(string paneName, string text, bool showTime)
		{
			omP pane = FindPane(paneName);
			// An unknown pane name is logged and nothing is written.
			if (pane == null) {
				ReportUnregisteredPane(paneName);
				return;
			}
			OutputString(paneName, text, showTime);
			pane.BeginGroup();
		}

		private void EndPaneGroup(string paneName, string text, bool showTime)
		{
			omP pane = FindPane(paneName);
			if (pane == null) {
				ReportUnregisteredPane(paneName);
				return;
			}
			OutputString(paneName, text, showTime);
			pane.moL();
		}

		public virtual void DiscardLoadedData()
		{
			// orderedPanes is cleared before the panes are disposed, so it holds no disposed
			// panes.
			orderedPanes.Clear();
			foreach (omP pane in panesByName.Values)
				pane.Dispose();
			panesByName.Clear();
		}

		public virtual void LoadFromCache(Stream stream)
		{
			// Initialize runs only on the first load and sets up syncInvoke and the marshaling
			// delegate.
			if (!initialized) {
				initialized = true;
				Initialize();
			}
			DiscardLoadedData();
			int count = StreamHelper.ReadInt(stream);
			for (var i = 0; i < count; i++) {
				var pane = LoadPane(stream);
				// Add throws on a duplicate name, unlike CollectExportedPanes, which overwrites.
				panesByName.Add(pane.Name, pane);
			}
			SortPanes();
		}

		public virtual void SaveToCache(Stream stream)
		{
			// The cache is rebuilt from the exported definitions, not from the panes loaded now;
			// the count is written first so LoadFromCache knows how many panes follow.
			DiscardLoadedData();
			CollectExportedPanes();
			var panes = panesByName.Values;
			StreamHelper.WriteInt(stream, panes.Count);
			foreach (omP pane in panes)
				SavePane(pane, stream);
		}

	}
}
