/*
 * Keeps the output panes known to the shell. OutputPane holds one pane's fixed metadata, its
 * lazily loaded icon and a group nesting depth. OutputService indexes panes by name and keeps a
 * second list ordered by position. Pane definitions flow from the LocalMachine registry through
 * DetectPanes into a cache stream, and LoadFromCache later rebuilds them from that stream.
 * Per-user visibility and the active pane go to CurrentUser. Group start and end calls are
 * marshalled to the synchronizing object's thread and ignored while no output window is set.
 */
using System;
using System.Collections.Generic;

using Devart.Shell.Utils;

namespace Devart.Shell
{
	#region OutputPane class
	
	internal class OutputPane : IDisposable
	{
		public OutputPane(OutputService service, string name, string caption,
			int iconIndex, int position, bool showTime, bool canContainErrors)
		{
			this.outputService = service;
			this.name = name;
			this.caption = caption;
			this.iconIndex = iconIndex;
			this.position = position;
			this.showTime = showTime;
			this.canContainErrors = canContainErrors;
		}

		#region Fields
		
		protected OutputService outputService;
		protected string name = String.Empty;
		protected string caption = String.Empty;
		protected int iconIndex = -1;
		protected int position = -1;
		protected bool visible = true;
		protected bool showTime = false;
		
		/// <summary>
		/// Nesting depth of open groups; IsGroup is true while it is above zero.
		/// </summary>
		protected int groupStarted = 0;
		protected System.Drawing.Image icon = null;
		private bool canContainErrors;
		#endregion
	
		#region Properties
		
		public string Name
		{
			get { return name; }
		}

		public bool CanContainErrors
		{
			get { return canContainErrors; }
		}

		public virtual string Caption
		{
			get { return caption; }
		}
			
		public int IconIndex
		{
			get { return iconIndex; }
		}

		public bool ShowTime
		{
			get { return showTime; }
		}

		public int Position
		{
			get { return position; }
		}
		
		public bool IsGroup
		{
			get { return (groupStarted > 0); }
		}
		
		public virtual bool Visible
		{
			set { visible = value; }
			get { return visible; }
		}
		
		public OutputService OutputService
		{
			get { return outputService; }
		}

		public System.Drawing.Image Icon
		{
			// Disposes the previously held image before storing the new one, so the pane owns
			// whatever image it holds.
			set 
			{ 
				if (icon != null)
					icon.Dispose();
				icon = value; 
			}
			
			get
			{
				// Lazy load: with no image and a non-negative index the image comes from
				// ServiceManager.Images and is kept. An index of -1 yields null.
				if ((icon == null) && (iconIndex >= 0))
					icon = ServiceManager.Images.GetImage(iconIndex);
				return icon;
			}
		}
		
		#endregion
		
		#region Implementaton
		
		public void BeginGroup()
		{
			groupStarted++;
		}
		
		public void EndGroup()
		{
			// An unmatched EndGroup logs a warning and returns, so the depth never goes below
			// zero.
			if (groupStarted == 0)
			{
				Tracer.WriteWarningLine(@"Output: Trying to end unstarted group");
				return;
			}
			groupStarted--;
		}

		#endregion
		
		#region IDisposable Members

		/// <summary>
		/// Clearing the field after disposing lets a later Icon read load a fresh image by index.
		/// </summary>
		public virtual void Dispose()
		{
			if (icon != null)
			{
				icon.Dispose();
				icon = null;
			}
		}

		#endregion
	}
	
	#endregion
	
	#region OutputService class
	
	internal class OutputService : IService, IOutputService, ICacheable
	{
		internal const string RegistryKeyName = @"Output";

		protected IToolWindow outputWindow = null;
		protected OutputActionDelegate outputActionHandler = null;
		/// <summary>
		/// Keyed by pane name; DetectPanes overwrites duplicates, while LoadFromCache uses Add and
		/// throws on them.
		/// </summary>
		protected Dictionary<string, OutputPane> panes = new Dictionary<string,OutputPane>();
			
		/// <summary>
		/// Holds the same panes as panes, ordered by SortPanes; it must be emptied together with
		/// panes.
		/// </summary>
		protected List<OutputPane> sortedPanes = new List<OutputPane>();

		public OutputService()
		{
		}

		#region IService Members

		public virtual IWindow Window
		{
			get { return outputWindow; }
		}

		public virtual void OutputString(string paneName, string text)
		{
			OutputString(paneName, text, false);
		}
		
		/// <summary>
		/// Virtual with an empty body in this class, like OutputErrorString, Clear and SetScroll.
		/// </summary>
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
			// Off the owning thread, the call is queued with BeginInvoke and returns at once. The
			// argument array matches OnOutputAction as action, pane name, then the text and flag
			// pair. Before Initialize the synchronizing object is null, so the call runs inline.
			if ((SynchronizingObject != null) && SynchronizingObject.InvokeRequired)
			{
				SynchronizingObject.BeginInvoke(this.outputActionHandler,
					new object[] {OutputAction.StartGroup, paneName, new object[] {startText, activatePane}});
				return;
			}

			OnOutputAction(OutputAction.StartGroup, paneName, new object[] {startText, activatePane});
		}
		
		public void EndGroup(string paneName, string endText, bool activatePane)
		{
			if ((SynchronizingObject != null) && SynchronizingObject.InvokeRequired)
			{
				SynchronizingObject.BeginInvoke(this.outputActionHandler,
					new object[] {OutputAction.EndGroup, paneName, new object[] {endText, activatePane}});
				return;
			}

			OnOutputAction(OutputAction.EndGroup, paneName, new object[] {endText, activatePane});
		}
		
		/// <summary>
		/// Clearing the window makes any queued group actions no-ops in OnOutputAction before the
		/// panes are disposed.
		/// </summary>
		public virtual void Unload()
		{
			outputWindow = null;

			DiscardLoadedData();
		}

		#endregion
      #region Internal members
		protected virtual OutputPane CreateOutputPane(string name, string caption,
			int iconIndex, int position, bool showTime, bool canContainErrors)
		{
			return new OutputPane(this, name, caption, iconIndex, position, showTime, canContainErrors);
		}
		       
		internal OutputPane GetPane(string paneName)
		{
			// Null and empty names return null here, which also keeps a null key away from the
			// dictionary, where it would throw.
			if (String.IsNullOrEmpty(paneName))
				return null;
			OutputPane pane = null;

			if (panes.TryGetValue(paneName, out pane))
				return pane;
			return null;
		}
		
		
		protected virtual void Initialize()
		{
			// Must run before group calls can be marshalled, since both the target thread and the
			// delegate passed to BeginInvoke are set here.
			synchronizingObject = ServiceManager.SyncInvoke;
			outputActionHandler = OnOutputAction;
		}
		
		protected virtual void OnOutputAction(OutputAction action, string paneName, object[] args)
		{
			// With no output window every action is dropped, so group depths are not changed
			// either.
			if (outputWindow == null)
				return;

			if (action == OutputAction.StartGroup)
				OnStartGroup(paneName, (string)args[0], (bool)args[1]);
			else if (action == OutputAction.EndGroup)
				OnEndGroup(paneName, (string)args[0], (bool)args[1]);
		}

	    /// <summary>
	    /// Applies per-user state from CurrentUser, reading a subkey per pane with a string Visible
	    /// value, plus an ActivePane name. Failures to open are logged; a failure on the root key
	    /// returns without touching ActivePane.
	    /// </summary>
	    protected void LoadUserSettings()
	    {
	        string activePaneName = null;
	        Microsoft.Win32.RegistryKey key = null;
	        try
	        {
	            key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.RegistryRoot + RegistryKeyName, false);
	        }
	        catch (Exception e)
	        {
	            Tracer.WriteException(e);
	            return;
	        }
	        if (key != null)
	        {
	            try
	            {
	                foreach (OutputPane pane in  panes.Values)
	                {
	                    Microsoft.Win32.RegistryKey p = null;
	                    try
	                    {
	                        p = key.OpenSubKey(pane.Name);
	                    }
	                    catch (Exception e)
	                    {
	                        Tracer.WriteException(e);
	                        continue;
	                    }
	                    if (p != null)
	                        try
	                        {
	                            try
	                            {
	                                // When Visible is missing, the default true is not a string,
	                                // so the cast gives null, Boolean.Parse throws and the
	                                // exception is logged, leaving Visible unchanged.
	                                pane.Visible = Boolean.Parse(p.GetValue("Visible", true) as string);
	                            }
	                            catch (Exception e)
	                            {
	                                Tracer.WriteException(e);
	                            }
	                        }
	                        finally
	                        {
	                            p.Close();
	                        }
	                }

	                try
	                {
	                    activePaneName = key.GetValue("ActivePane", null) as string;
	                }
	                catch (Exception e)
	                {
	                    Tracer.WriteException(e);
	                }
	            }
	            finally
	            {
	                key.Close();
	            }
	        }
	        // An unknown or missing name falls back to the first sorted pane. With no panes, the
	        // stored name is passed on as read.
	        if (GetPane(activePaneName) == null && sortedPanes.Count > 0)
	            activePaneName = sortedPanes[0].Name;
            ActivePane = activePaneName;
	    }

	    /// <summary>
	    /// CreateSubKey opens or creates the keys, so saving works on the first run. Visible is
	    /// written as "True" or "False", the form LoadUserSettings parses back.
	    /// </summary>
	    protected void SaveUserSettings()
		{
		    Microsoft.Win32.RegistryKey key = null;
			try
			{
				key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(ServiceManager.Shell.RegistryRoot + RegistryKeyName);
			}
			catch (Exception e)
			{
				Tracer.WriteException(e);
			}
			if (key != null)
				try
				{
					foreach (OutputPane pane in panes.Values)
					{
						Microsoft.Win32.RegistryKey p = null;
						try
						{
							p = key.CreateSubKey(pane.Name);
						}
						catch (Exception e)
						{
							Tracer.WriteException(e);
						}
						if (p != null)
							try
							{
								try
								{
									p.SetValue("Visible", pane.Visible.ToString());
								}
								catch (Exception e)
								{
									Tracer.WriteException(e);
								}
							}
							finally
							{
								p.Close();
							}
					}
					try
					{
					    // Skipped when ActivePane is null; in this class its getter always returns
					    // null.
					    if (ActivePane != null)
                            key.SetValue("ActivePane", ActivePane);
					}
					catch (Exception e)
					{
						Tracer.WriteException(e);
					}
				}
				finally
				{
					key.Close();
				}
		}
		
		// --- Cache serialization ---
		
		#region Cache serialization
		
		protected virtual void SavePane(OutputPane pane, System.IO.Stream stream)
		{
			// Field order must match LoadPane exactly: name, caption, position, icon index,
			// show-time flag, error flag, then the image.
			StreamHelper.WriteString(stream, pane.Name);
			StreamHelper.WriteString(stream, pane.Caption);
			StreamHelper.WriteInt(stream, pane.Position);
			StreamHelper.WriteInt(stream, pane.IconIndex);
			StreamHelper.WriteBool(stream, pane.ShowTime);
			StreamHelper.WriteBool(stream, pane.CanContainErrors);
			StreamHelper.WriteImage(stream, pane.Icon);
		}

		protected virtual OutputPane LoadPane(System.IO.Stream stream)
		{
			OutputPane pane = null;

			string name = StreamHelper.ReadString(stream);
			string caption = StreamHelper.ReadString(stream);
			int position = StreamHelper.ReadInt(stream);
			int iconIndex = StreamHelper.ReadInt(stream);
			bool showTime = StreamHelper.ReadBool(stream);
			bool canContainErrors = StreamHelper.ReadBool(stream);
			// The stream holds position before icon index, but CreateOutputPane takes icon index
			// first, so the arguments are reordered here.
			pane = CreateOutputPane(name, caption, iconIndex, position, showTime, canContainErrors);

			// Set after construction; the pane starts with no image, so the setter has nothing to
			// dispose.
			pane.Icon = StreamHelper.ReadImage(stream);
			return pane;
		}
		
		#endregion
		#endregion
		#region Protected members

		protected void OnInvalidPane(string paneName)
		{
			Tracer.WriteInfoLine("Unregistered pane activation");
		}

		/// <summary>
		/// Builds panes from LocalMachine, where each subkey name becomes a pane name. IconId is
		/// read as a string, ShowTime and Position as integers, canContainErrors as a string and
		/// the caption through MiscUtils. A pane whose values fail to read is logged and skipped.
		/// If the root key cannot be opened, the method returns without sorting.
		/// </summary>
		private void DetectPanes()
		{
			Microsoft.Win32.RegistryKey key = null;

			try { key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.RegistryRoot + RegistryKeyName, false); }
			catch (Exception e) { Tracer.WriteException(e); }

			if (key == null)
				return;

        	string[] subKeys = null;
        	
        	try { subKeys = key.GetSubKeyNames(); }
			catch (Exception e) { Tracer.WriteException(e); }

			try
			{
                // Loads items in order provided by registry
                if (subKeys != null)
                {
                    foreach(string subKey in subKeys)
                    {
                        Microsoft.Win32.RegistryKey paneKey = null;

                        try { paneKey = key.OpenSubKey(subKey, false); }
                        catch (Exception e) { Tracer.WriteException(e); }

                        if (paneKey != null)
                        {
                            try
                            {
                                try
                                {
                                    string name = subKey;
                                    // The default "-1" gives an icon index of -1, so Icon returns
                                    // null for that pane.
                                    int iconIndex = int.Parse(paneKey.GetValue("IconId", "-1") as string);
                                    int showTime = (int)paneKey.GetValue("ShowTime", 0);
                                    int position = (int)paneKey.GetValue("Position", -1);
                                    bool canContainErrors = Boolean.Parse((string)paneKey.GetValue("canContainErrors", "False"));
                                    string caption = MiscUtils.GetStringResource(paneKey, "Name", name);
                                    // A non-zero ShowTime means true.
                                    panes[name] = CreateOutputPane(name, caption, iconIndex, position, (showTime == 0) ? false : true, canContainErrors);
                                }
                                catch (Exception e)
                                {
                                    Tracer.WriteException(e);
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
				key.Close();
			}

			SortPanes();
		}
		
		/// <summary>
		/// Insertion sort that appends into sortedPanes without clearing it, so it must be empty
		/// beforehand. Positive or zero positions go in ascending order, equal positions keep
		/// enumeration order because &gt;= moves past them, and negative positions go last.
		/// Example: positions 2, -1, 1, 2 give [2], then [2,-1], then [1,2,-1], then [1,2,2,-1].
		/// </summary>
		private void SortPanes()
		{
			ICollection<OutputPane> paneList = panes.Values;
			foreach (OutputPane pane in paneList)
			{
				int i = 0;

				// Panes without a position always go last
				if (pane.Position < 0)
					i = sortedPanes.Count;
				else
					while ((i < sortedPanes.Count) && (sortedPanes[i].Position >= 0) && (pane.Position >= sortedPanes[i].Position))
						i++;

				sortedPanes.Insert(i, pane);
			}
		}

        private void OnStartGroup(string paneName, string startText, bool activatePane)
        {
            OutputPane info = GetPane(paneName);
            if (info == null)
            {
                OnInvalidPane(paneName);
                return;
            }

            // The start text is written before the depth rises, so it is output at the outer
            // level.
            OutputString(paneName, startText, activatePane);
            info.BeginGroup();
        }

        private void OnEndGroup(string paneName, string endText, bool activatePane)
        {
            OutputPane info = GetPane(paneName);
            if (info == null)
            {
                OnInvalidPane(paneName);
                return;
            }

            // The end text is written before the depth drops, while the group still counts as
            // open.
            OutputString(paneName, endText, activatePane);
            info.EndGroup();
        }

        #endregion
        #region ICacheable Members

        /// <summary>
        /// Disposing each pane frees its icon; sortedPanes is cleared too so a later SortPanes
        /// starts empty.
        /// </summary>
        public virtual void DiscardLoadedData()
		{
			sortedPanes.Clear();
			
			foreach (OutputPane pane in panes.Values)
				pane.Dispose();
			panes.Clear();
		}

		public virtual void LoadFromCache(System.IO.Stream stream)
		{
			// Initialize runs only on the first load, so repeated loads keep the same
			// synchronizing object and handler.
			if (!initialized)
			{
				initialized = true;
				Initialize();
			}

			// Stream layout is a pane count followed by that many SavePane records, as SaveToCache
			// writes it.
			int i = StreamHelper.ReadInt(stream);
			for (int j = 0; j < i; j++)
			{
				OutputPane p = LoadPane(stream);
				panes.Add(p.Name, p);
			}
			SortPanes();
		}

		public virtual void SaveToCache(System.IO.Stream stream)
		{
			// Panes are rebuilt from the registry, written out and then discarded, so the service
			// holds no panes after saving.
			DetectPanes();
			
			ICollection<OutputPane> paneList = panes.Values;

			StreamHelper.WriteInt(stream, paneList.Count);
			foreach (OutputPane pane in paneList)
				SavePane(pane, stream);
			
			DiscardLoadedData();
		}
		#endregion
        private bool initialized;
        
        private System.ComponentModel.ISynchronizeInvoke synchronizingObject;

        protected System.ComponentModel.ISynchronizeInvoke SynchronizingObject
        {
            get { return synchronizingObject; }
        }

	    /// <summary>
	    /// Always reads null and ignores assignments in this class, so LoadUserSettings' assignment
	    /// and SaveUserSettings' write have no effect here.
	    /// </summary>
	    public virtual string ActivePane
	    {
	        get { return null; }
	        set { }
	    }
    }
	
    #endregion
}
