/*
 * Keeps the output panes keyed by name, along with a copy sorted by position. SaveToCache builds
 * the set from exported pane definitions and writes it to a stream, and LoadFromCache reads it
 * back. The first LoadFromCache also captures the sync object and callback that StartGroup and
 * EndGroup use to move work to the UI thread. Group actions reach panes only while a tool window
 * is set; Unload clears it and disposes the panes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Ole;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Studio.Internal;
#pragma warning disable 618
 
namespace Devart.Shell.Studio.Internal
{
	internal class OutputService : IOutputService, IService, ICacheable
	{
		protected IToolWindow _toolWindow;
		/// <summary>
		/// Panes by name. LoadFromCache uses Add here, so a duplicate name in the stream throws.
		/// LoadPanesExports assigns by index instead, so a later export with the same Id replaces
		/// the earlier one.
		/// </summary>
		protected Dictionary<string, OutputPane> panes = new Dictionary<string, OutputPane>();
		/// <summary>
		/// Holds the same panes in display order as built by SortPanes. It must be cleared before
		/// SortPanes runs, or panes appear twice.
		/// </summary>
		protected List<OutputPane> sortedPanes = new List<OutputPane>();
		
		protected OutputActionCallback asyncCallback;
		private bool initialized;
		private ISynchronizeInvoke syncInvoke;
		
		
		public OutputService()
		{
		}

		protected ISynchronizeInvoke SyncInvoke
		{
			get
			{
				return syncInvoke;
			}
		}
		
		protected virtual OutputPane CreateOutputPane(string name, string caption, int image, int order, bool showTime, bool canContainErrors)
		{
			return new OutputPane(this, name, caption, image, order, showTime, canContainErrors);
		}

		internal OutputPane GetOutputPane(string name)
		{
			// Null or empty names return null, which LoadImageState relies on when no active pane
			// was stored.
			if (string.IsNullOrEmpty(name))
				return null;
			OutputPane pane = null;
			if (panes.TryGetValue(name, out pane))
				return pane;
			return null;
		}

		protected virtual void Initialize()
		{
			syncInvoke = ServiceManager.SyncInvoke;
			asyncCallback = new OutputActionCallback(OnOutputAction);
		}

		protected virtual void OnOutputAction(OutputAction action, string param1, object[] param2)
		{
			// Without a tool window the action is dropped, so group calls made after Unload have
			// no effect.
			if (_toolWindow == null)
				return;
			switch (action)
			{
				case OutputAction.StartGroup:
					// param2 holds the group name followed by the bold flag, as built by
					// StartGroup and EndGroup.
					DoStartGroup(param1, (string)param2[0], (bool)param2[1]);
					break;
				case OutputAction.EndGroup:
					DoEndGroup(param1, (string)param2[0], (bool)param2[1]);
					break;
			}
		}
		
		protected void LoadImageState()
		{
			Microsoft.Win32.RegistryKey rootKey = null;
			
			try
			{
				// Opens the Output key read-only. If opening it throws, the method returns before
				// ActivePane is set; if the key is simply missing, control skips to the fallback
				// below.
				rootKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.GetRegistryRoot() + "Output", false);
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
				return;
			}
			
			string activePane = null;

			if (rootKey != null)
			{
				try
				{
					foreach (OutputPane pane in panes.Values)
					{
						Microsoft.Win32.RegistryKey paneKey = null;
						
						try
						{
							paneKey = rootKey.OpenSubKey(pane.Name);
						}
						catch (Exception ex)
						{
							Tracer.WriteException(ex);
						}
						
						if (paneKey != null)
						{
							try
							{
								pane.Visible = bool.Parse(paneKey.GetValue("Visible", true) as string);
							}
							catch (Exception ex)
							{
								Tracer.WriteException(ex);
							}
							finally
							{
								paneKey.Close();
							}
						}
					}

					try
					{
						activePane = rootKey.GetValue("ActivePane", null) as string;
					}
					catch (Exception ex)
					{
						Tracer.WriteException(ex);
					}
				}
				finally
				{
					rootKey.Close();
				}
			}
			
			// Falls back to the first pane in display order when the stored name is absent or
			// matches no pane. With no panes at all, the stored value, possibly null, is passed
			// through.
			if (GetOutputPane(activePane) == null && sortedPanes.Count > 0)
				activePane = sortedPanes[0].Name;
			
			ActivePane = activePane;
		}
		
		protected void SaveImageState()
		{
			Microsoft.Win32.RegistryKey rootKey = null;

			try
			{
				rootKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(ServiceManager.Shell.GetRegistryRoot() + "Output");
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
			}
			
			if (rootKey == null)
				return;

			try
			{
				foreach (OutputPane pane in panes.Values)
				{
					Microsoft.Win32.RegistryKey paneKey = null;

					try
					{
						paneKey = rootKey.CreateSubKey(pane.Name);
					}
					catch (Exception ex)
					{
						Tracer.WriteException(ex);
					}
					
					if (paneKey != null)
					{
						try
						{
							// Visibility is stored as the text of Boolean.ToString, which
							// bool.Parse reads back in LoadImageState.
							paneKey.SetValue("Visible", pane.Visible.ToString());
						}
						catch (Exception ex)
						{
							Tracer.WriteException(ex);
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
						rootKey.SetValue("ActivePane", ActivePane);
				}
				catch (Exception ex)
				{
					Tracer.WriteException(ex);
				}
			}
			finally
			{
				rootKey.Close();
			}
		}

		/// <summary>
		/// The field order here must match LoadPane exactly, since the stream carries no names or
		/// tags: name, caption, position, image index, show-time flag, error flag.
		/// </summary>
		protected virtual void SavePane(OutputPane pane, Stream stream)
		{
			StreamHelper.WriteString(stream, pane.Name);
			StreamHelper.WriteString(stream, pane.Caption);
			StreamHelper.WriteInt(stream, pane.Position);
			StreamHelper.WriteInt(stream, pane.ImageIndex);
			StreamHelper.WriteBool(stream, pane.ShowTime);
			StreamHelper.WriteBool(stream, pane.CanContainErrors);
		}

		protected virtual OutputPane LoadPane(Stream stream)
		{
			string name = StreamHelper.ReadString(stream);
			string caption = StreamHelper.ReadString(stream);
			int order = StreamHelper.ReadInt(stream);
			int image = StreamHelper.ReadInt(stream);
			bool showTime = StreamHelper.ReadBool(stream);
			bool canContainErrors = StreamHelper.ReadBool(stream);
			
			return CreateOutputPane(name, caption, image, order, showTime, canContainErrors);
		}

		#region Root control events
		
		
		protected void OutputService_Active(string name)
		{
			Tracer.WriteInfoLine("Unregistered pane activation");
		}
		#endregion

		private void LoadPanesExports()
		{
			foreach (IExportDefinition exp in ServiceManager.GetService<IMefService>().GetExports<IOutputPane>())
			{
				string id = exp.GetProperty<string>("Id");
				int image = exp.GetProperty<int>("Image");
				bool showTime = exp.GetProperty<bool>("ShowTime");
				int order = exp.GetProperty<int>("Order");
				bool canContainErrors = exp.GetProperty<bool>("CanContainErrors");
				string caption = StringResourceAttribute.GetValue(exp.GetProperty<string>("Resource"), exp.GetProperty<string>("Name"));
				panes[id] = CreateOutputPane(id, caption, image, order, showTime, canContainErrors);
			}
			sortedPanes.Clear();
			SortPanes();
		}
		
		/// <summary>
		/// Insertion sort over panes in dictionary order. A pane with a negative Position is
		/// appended at the end. Any other pane goes after every non-negative entry with an equal or
		/// lower Position, but before the first negative one. For example, with sorted positions 1,
		/// 3, -1, a new pane at 3 passes 1 and 3, stops at -1 and lands at index 2, giving 1, 3, 3,
		/// -1.
		/// </summary>
		private void SortPanes()
		{
			foreach (OutputPane newPane in panes.Values)
			{
				int position = 0;
				if (newPane.Position < 0)
				{
					position = sortedPanes.Count;
				}
				else
				{
					while (position < sortedPanes.Count && sortedPanes[position].Position >= 0 && newPane.Position >= sortedPanes[position].Position)
						position++;
				}
				sortedPanes.Insert(position, newPane);
			}
		}

		#region IOutputService Members

		public virtual string ActivePane
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

		public virtual IWindow Window
		{
			get
			{
				return _toolWindow;
			}
		}

		public virtual void OutputString(string name, string value)
		{
			OutputString(name, value, false);
		}

		public virtual void OutputString(string name, string value, bool log)
		{
		}

		public virtual void OutputErrorString(string name, string value, IError error)
		{
		}

		public virtual void Clear(string name)
		{
		}

		public virtual void SetScroll(string name, bool scroll)
		{
		}

		public void StartGroup(string name, string groupName, bool bold)
		{
			// When called off the UI thread, the action is queued with BeginInvoke and this method
			// returns without waiting. Before the first LoadFromCache, SyncInvoke is null and the
			// action runs on the caller's thread.
			if (SyncInvoke != null && SyncInvoke.InvokeRequired)
				SyncInvoke.BeginInvoke(asyncCallback, new object[] {OutputAction.StartGroup, name, new object[] {groupName, bold}});
			else
				OnOutputAction(OutputAction.StartGroup, name, new object[] {groupName, bold});
		}

		public void EndGroup(string name, string groupName, bool bold)
		{
			if (SyncInvoke != null && SyncInvoke.InvokeRequired)
				SyncInvoke.BeginInvoke(asyncCallback, new object[] {OutputAction.EndGroup, name, new object[] {groupName, bold}});
			else
				OnOutputAction(OutputAction.EndGroup, name, new object[] {groupName, bold});
		}

		public void Load()
		{
		}

		public virtual void Unload()
		{
			_toolWindow = null;
			DiscardLoadedData();
		}

		private void DoStartGroup(string name, string groupName, bool bold)
		{
			OutputPane pane = GetOutputPane(name);
			if (pane == null)
			{
				OutputService_Active(name);
				return;
			}
			// The group line is written before the depth rises; in DoEndGroup the line is likewise
			// written before the depth falls.
			OutputString(name, groupName, bold);
			pane.BeginGroup();
		}

		private void DoEndGroup(string name, string groupName, bool bold)
		{
			OutputPane pane = GetOutputPane(name);
			if (pane == null)
			{
				OutputService_Active(name);
				return;
			}
			OutputString(name, groupName, bold);
			pane.EndGroup();
		}
		#endregion

		public virtual void DiscardLoadedData()
		{
			// Each pane is disposed, so its icon is released before the dictionary drops it.
			sortedPanes.Clear();
			foreach (OutputPane pane in panes.Values)
				pane.Dispose();
			panes.Clear();
		}
		
		public virtual void LoadFromCache(Stream stream)
		{
			// Initialize runs on the first cache load only; later loads keep the sync object and
			// callback captured then.
			if (!initialized)
			{
				initialized = true;
				Initialize();
			}
			
			DiscardLoadedData();
			int count = StreamHelper.ReadInt(stream);
			for (int i = 0; i < count; i++)
			{
				OutputPane pane = LoadPane(stream);
				panes.Add(pane.Name, pane);
			}
			SortPanes();
		}
		
		public virtual void SaveToCache(Stream stream)
		{
			// The cache is rebuilt from the current exports, not from what was loaded before.
			// Count is written first so LoadFromCache knows how many LoadPane calls to make.
			DiscardLoadedData();
			LoadPanesExports();
			ICollection col = panes.Values;
			StreamHelper.WriteInt(stream, col.Count);
			foreach (OutputPane pane in col)
				SavePane(pane, stream);
		}
	}
}
