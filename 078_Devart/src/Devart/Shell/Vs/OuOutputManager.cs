namespace Devart.Shell.Vs
{
	using System;
	using System.Collections;
	using Microsoft.Win32;
	using System.IO;
	using System.ComponentModel;
	using System.Collections.Generic;
	using System.Drawing;

	using Devart.Shell.Utils;
	using Devart.Shell;

	/// <summary>Represents information about a single Output Pane.</summary>
	internal class OutputPane : IDisposable
	{
		#region Ctors
		/// <summary>Initializes <see cref="OutputPane"/> object.</summary>
		public OutputPane(OutputManager outputService,
			string name, string caption, int iconId, int position, bool showTime, bool canContainErrors)
		{
			this.manager = outputService;
			this.name = name;
			this.caption = caption;
			this.iconId = iconId;
			this.position = position;
			this.showTime = showTime;
			this.canContainErrors = canContainErrors;
		}
		#endregion

		#region Fields
		/// <summary>The Output Manager.</summary>
		protected OutputManager manager;
		/// <summary>Internal pane identifier. This value will not be displayed
		/// to the user.</summary>
		protected string name = string.Empty;
		/// <summary>A caption for this output pane. If the value is null the
		/// pane is not visible for the user.</summary>
		protected string caption = string.Empty;
		/// <summary>Whether pane can display time stamps.</summary>
		protected bool showTime;
		/// <summary>Whether pane will display an error list for each
		/// output string.</summary>
		private bool canContainErrors;
		/// <summary>Pane image list identifier - index in the image list.</summary>
		protected int iconId = -1;
		/// <summary>Pane image Image representation.</summary>
		protected System.Drawing.Image image;
		/// <summary>The position of the output pane in the list.</summary>
		protected int position = -1;
		/// <summary>Whether output pane is visible.</summary>
		protected bool visible = true;
		/// <summary>Current output group nesting count.</summary>
		protected int groupLevel;
		#endregion

		#region Properties
		/// <summary>Returns output pane identifier.</summary>
		public string Name
		{
			get
			{
				return this.name;
			}
		}

		/// <summary>Returns whether pane will display an error list for each output
		/// string.</summary>
		public bool CanContainErrors
		{
			get
			{
				return this.canContainErrors;
			}
		}

		/// <summary>Returns output pane caption.</summary>
		public virtual string Caption
		{
			get
			{
				return this.caption;
			}
		}

		/// <summary>Returns pane image list identifier - index in the image list.</summary>
		public int IconId
		{
			get
			{
				return this.iconId;
			}
		}

		/// <summary>Specifies whether pane will display a time stamp for each output string.</summary>
		public bool ShowTime
		{
			get { return this.showTime; }
		}

		/// <summary>Return the position of the output pane in the list.</summary>
		public int Position
		{
			get
			{
				return this.position;
			}
		}

		/// <summary>Returns whether output group has been started.</summary>
		public bool IsGroupStarted
		{
			get { return this.groupLevel > 0; }
		}

		/// <summary>Returns whether output pane is visible.</summary>
		public virtual bool Visible
		{
			get
			{
				return this.visible;
			}
			set
			{
				this.visible = value;
			}
		}
		#endregion

		#region Internal properties
		/// <summary>Returns the Manager.</summary>
		public OutputManager GetManager()
		{
			return this.manager;
		}

		/// <summary>Returns Image representation of the the pane icon.</summary>
		public System.Drawing.Image GetImage()
		{
			if (this.image == null && this.iconId >= 0)
				this.image = ServiceManager.Images.GetImage(this.iconId);
			return this.image;
		}
		/// <summary>Sets Image representation of the the pane icon.</summary>
		public void SetImage(System.Drawing.Image value)
		{
			// The pane owns its image and disposes the previous one when it is replaced, so
			// callers must not keep using an image after handing it over.
			if (this.image != null)
				this.image.Dispose();
			this.image = value;
		}
		#endregion

		#region Methods
		/// <summary>Records the start of output group.</summary>
		public void BeginGroup()
		{
			this.groupLevel++;
		}

		/// <summary>Records the end of the group and decreases group nesting count in the output
		/// pane.</summary>
		public void EndGroup()
		{
			// An unmatched EndGroup is traced and ignored, which keeps the nesting level from
			// going negative.
			if (this.groupLevel == 0)
			{
				Tracer.WriteWarningLine("Output: Trying to end unstarted group");
				return;
			}
			this.groupLevel--;
		}

		/// <summary>Correctly disposes output pane</summary>
		public virtual void Dispose()
		{
			if (this.image != null)
			{
				this.image.Dispose();
				this.image = null;
			}
		}
		#endregion
	}


	/// <summary>Base implementation of the Output Manager class.</summary>
	/// <remarks>	
	/// <para>
	/// Inherited classes must define the following methods:
	/// <list type="number">
	/// <item><description><see cref="ActivePane"/>
	/// - to return and set an active Output Pane;</description></item>
	/// <item><description><see cref="Window"/>
	/// - to return an IDE Window;</description></item>
	/// <item><description><see cref="OutputString(string, string)"/>
	/// - to output a string to a pane;</description></item>
	/// <item><description><see cref="OutputString(string, string, bool)"/>
	/// - to output a string with an error list to a pane;</description></item>
	/// <item><description><see cref="OutputErrorString"/>
	/// - to output a string with an error list;</description></item>
	/// <item><description><see cref="Clear"/>
	/// - to clear pane;</description></item>
	/// <item><description><see cref="SetScroll"/>
	/// - to set a scrolling;</description></item>
	/// </list></para>
	/// </remarks>
	internal class OutputManager : IOutputService, ICacheable
	{
		#region Fields
		/// <summary>IDE output window.</summary>
		protected IToolWindow window;
		/// <summary>The delegate to display an output string.</summary>
		protected OutputActionHandler outputActionCallback;
		/// <summary>A flag specifying whether the Output Manager is initialized.</summary>
		private bool initialized;
		/// <summary>The object used to marshal the output calls.</summary>
		private ISynchronizeInvoke syncInvoke;
		/// <summary>A hash table of registered Output Panes.</summary>
		protected Dictionary<string, OutputPane> panes
			 = new System.Collections.Generic.Dictionary<string, OutputPane>();
		/// <summary>An ordered collection of registered Output Panes.</summary>
		protected List<OutputPane> orderedPanes = new System.Collections.Generic.List<OutputPane>();
		#endregion

		#region Constructor
		/// <summary>Initializes <see cref="OutputManager"/> object.</summary>
		public OutputManager()
		{
		}
		#endregion

		#region Protected methods, internal properties and methods
		/// <summary>Gets the object used to marshal the event handler calls.</summary>
		protected ISynchronizeInvoke GetSyncInvoke()
		{
			return this.syncInvoke;
		}

		/// <summary>Creates new Output Pane.</summary>
		/// <param name="name">Internal pane identifier. This value will not be displayed
		/// to the user.</param>
		/// <param name="caption">A caption for this output pane. If the value is null the
		/// pane is not visible for the user.</param>
		/// <param name="iconId">Image list identifier for the image of this
		/// output pane.</param>
		/// <param name="position">The position of the output pane in the list.</param>
		/// <param name="showTime">Whether pane will display a time stamp for each output
		/// string.</param>
		/// <param name="canContainErrors">Whether pane will display an error list for each
		/// output string.</param>
		protected virtual OutputPane CreateOutputPane(string name, string caption, int iconId,
			int position, bool showTime, bool canContainErrors)
		{
			return new OutputPane(this, name, caption, iconId, position, showTime, canContainErrors);
		}

		/// <summary>Gets an output pane by its <c>name</c>.</summary>
		/// <returns>A <see cref="OutputPane"/> object. Returns <c>null</c> while
		/// output pane is not found.</returns>
		internal OutputPane FindPane(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;

			OutputPane pane = null;
			if (this.panes.TryGetValue(name, out pane))
				return pane;
			return null;
		}

		/// <summary>Initializes the Manager.</summary>
		protected virtual void Initialize()
		{
			this.syncInvoke = ServiceManager.SyncInvoke;
			this.outputActionCallback = new OutputActionHandler(this.OnOutputAction);
		}

		/// <summary>Performs a thread-safe invoking of an output display methods.</summary>
		protected virtual void OnOutputAction(OutputAction action, string paneName, object[] args)
		{
			// Output actions are dropped silently until a window has been attached.
			if (this.window == null)
				return;

			if (action == OutputAction.StartGroup)
			{
				// args holds the group caption followed by the showTime flag, in the order that
				// StartGroup and EndGroup pack them.
				this.DoStartGroup(paneName, (string)args[0], (bool)args[1]);
				return;
			}

			if (action == OutputAction.EndGroup)
			{
				this.DoEndGroup(paneName, (string)args[0], (bool)args[1]);
				return;
			}
		}

		/// <summary>Loads an order in which panes are shown from the registry.</summary>
		protected void LoadPaneSettings()
		{
			RegistryKey rk = null;
			try
			{
				// Pane visibility and the active pane are per-user settings, while pane
				// definitions are read from the machine hive in LoadRegisteredPanes.
				rk = Registry.CurrentUser.OpenSubKey(
					ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + @"Output", false);
			}
			catch (Exception e)
			{
				Tracer.WriteException(e);
				return;
			}

			string activePane = null;
			if (rk != null)
			{
				try
				{
					// restore visibility of panes
					foreach (OutputPane pane in this.panes.Values)
					{
						RegistryKey panek = null;
						try
						{
							panek = rk.OpenSubKey(pane.Name);
						}
						catch (Exception e)
						{
							Tracer.WriteException(e);
							continue;
						}
						if (panek != null)
						{
							try
							{
								// Visibility is stored as the text of bool.ToString; a non-string
								// value makes the cast yield null, bool.Parse then throws, and the
								// pane keeps its current visibility.
								pane.Visible = bool.Parse(panek.GetValue("Visible", true) as string);
							}
							catch (Exception e)
							{
								Tracer.WriteException(e);
							}
							finally
							{
								panek.Close();
							}
						}
					}

					// last activated pane
					try
					{
						activePane = rk.GetValue("ActivePane", null) as string;
					}
					catch (Exception e) { Tracer.WriteException(e); }
				}
				finally { rk.Close(); }
			}
			// if active is removed or restored points to invalid pane
			if (this.FindPane(activePane) == null && orderedPanes.Count > 0)
				activePane = orderedPanes[0].Name;
			// Falls back to the first pane in display order when the stored pane no longer exists;
			// with no panes the active pane is set to null.
			this.ActivePane = activePane;
		}
		/// <summary>Saves an order in which panes are shown to the registry.</summary>
		protected void SavePaneSettings()
		{
			RegistryKey rk = null;
			try
			{
				rk = Registry.CurrentUser.CreateSubKey(
					ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + @"Output");
			}
			catch (Exception e) { Tracer.WriteException(e); }
			if (rk == null)
				return;

			try
			{
				foreach (OutputPane pane in this.panes.Values)
				{
					RegistryKey panek = null;
					try
					{
						panek = rk.CreateSubKey(pane.Name);
					}
					catch (Exception e)
					{
						Tracer.WriteException(e);
					}
					if (panek != null)
					{
						try
						{
							// Written as "True" or "False" so that LoadPaneSettings can read it
							// back with bool.Parse.
							panek.SetValue("Visible", pane.Visible.ToString());
						}
						catch (Exception e) { Tracer.WriteException(e); }
						finally
						{
							panek.Close();
						}
					}
				}

				try
				{
					// An active pane of null is not written, so the previous stored value stays in
					// the registry.
					if (this.ActivePane != null)
						rk.SetValue("ActivePane", this.ActivePane);
				}
				catch (Exception e) { Tracer.WriteException(e); }
			}
			finally
			{
				rk.Close();
			}
		}
		#endregion

		#region Protected caching

		/// <summary>Serializes <paramref name="pane"/> object and stores it into the
		/// stream associated with cache object.</summary>
		/// <param name="pane">Pane to be serialized.</param>
		/// <param name="stream">Cache output stream.</param>
		protected virtual void SavePane(OutputPane pane, Stream stream)
		{
			// The field order here must match LoadPane exactly, since the cache stream has no
			// field tags.
			StreamHelper.WriteString(stream, pane.Name);
			StreamHelper.WriteString(stream, pane.Caption);
			StreamHelper.WriteInt(stream, pane.Position);
			StreamHelper.WriteInt(stream, pane.IconId);
			StreamHelper.WriteBool(stream, pane.ShowTime);
			StreamHelper.WriteBool(stream, pane.CanContainErrors);
			StreamHelper.WriteImage(stream, pane.GetImage());
		}

		/// <summary>Unserializes output pane from the specified stream.</summary>
		/// <param name="stream">Cache input stream.</param>
		protected virtual OutputPane LoadPane(Stream stream)
		{
			string name = StreamHelper.ReadString(stream);
			string caption = StreamHelper.ReadString(stream);
			int position = StreamHelper.ReadInt(stream);
			int iconId = StreamHelper.ReadInt(stream);
			bool showTimeStamps = StreamHelper.ReadBool(stream);
			bool canContainErrors = StreamHelper.ReadBool(stream);
			OutputPane result =
				this.CreateOutputPane(name, caption, iconId, position, showTimeStamps, canContainErrors);
			// SetImage takes ownership of the image read from the cache, so it is disposed
			// together with the pane.
			result.SetImage(StreamHelper.ReadImage(stream));
			return result;
		}
		#endregion

		#region Private methods

		/// <summary>Displays a message about unregistered pane's activation.</summary>
		protected void ReportUnregisteredPane(string activePane)
		{
			Tracer.WriteInfoLine("Unregistered pane activation");
		}

		/// <summary>Restores output pane's properties from Registry.</summary>
		private void LoadRegisteredPanes()
		{
			RegistryKey rk = null;
			try
			{
				rk = Registry.LocalMachine.OpenSubKey(
					ServiceManager.Shell.GetRegistryRoot(RegistryHive.LocalMachine) + @"Output", false);
			}
			catch (Exception e) { Tracer.WriteException(e); }

			if (rk == null)
				return;

			string[] stk = null;
			try { stk = rk.GetSubKeyNames(); }
			catch (Exception e) { Tracer.WriteException(e); }

			try
			{
				if (stk != null)
				{
					foreach (string name in stk)
					{
						RegistryKey pk = null;
						try { pk = rk.OpenSubKey(name, false); }
						catch (Exception e) { Tracer.WriteException(e); }
						if (pk != null)
						{
							try
							{
								string paneName = name;
								// IconId is stored as a string, while ShowTime and Position are
								// read as DWORD integers; a value of any other type throws, and
								// only that pane is skipped.
								int iconId = int.Parse(pk.GetValue("IconId", "-1") as string);
								int showTime = (int)pk.GetValue("ShowTime", 0);
								int position = (int)pk.GetValue("Position", -1);
								bool canContainErrors =
									bool.Parse((string)pk.GetValue("canContainErrors", "False"));
								string caption = MiscUtils.GetStringResource(pk, "Name", paneName);

								// A duplicate name overwrites the earlier entry instead of
								// throwing, unlike the Add in LoadFromCache.
								this.panes[paneName] = this.CreateOutputPane(paneName,
									caption, iconId, position, showTime != 0, canContainErrors);
							}
							catch (Exception e) { Tracer.WriteException(e); }
							finally { pk.Close(); }
						}
					}
				}
			}
			finally { rk.Close(); }

			this.OrderPanes();
		}

		/// <summary>Orders output panes based on their positions.</summary>
		private void OrderPanes()
		{
			// Insertion sort by Position: a pane goes after all panes with an equal or lower
			// position, and negative positions go to the end. For example, positions 2, -1, 1 give
			// the order 1, 2, -1. The method appends without clearing, so it relies on
			// orderedPanes being empty first.
			foreach (OutputPane pane in this.panes.Values)
			{
				int index = 0;
				if (pane.Position >= 0)
				{
					while (index < this.orderedPanes.Count &&
						this.orderedPanes[index].Position >= 0 &&
						pane.Position >= this.orderedPanes[index].Position)
						index++;
				}
				else
					index = this.orderedPanes.Count;

				this.orderedPanes.Insert(index, pane);
			}
		}
		#endregion

		#region Implementation of IOutputService
		/// <summary>Gets/sets the currently active pane of the Output Window.</summary>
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

		/// <summary>Gets the shell output window.</summary>
		public virtual IWindow Window
		{
			get
			{
				return this.window;
			}
		}

		/// <summary>Writes a string (\n are not automatically added) to the specified Output
		/// Pane.</summary>
		public virtual void OutputString(string paneName, string outputString)
		{
			OutputString(paneName, outputString, false);
		}
		/// <summary>Writes a string (\n are not automatically added) to the specified Output
		/// Pane.</summary>
		public virtual void OutputString(string paneName, string outputString, bool showTime)
		{
		}

		/// <summary>Writes the specified string to the specified Output Pane. The string is
		/// actually interpreted by the IDE as raw error text.</summary>
		public virtual void OutputErrorString(string paneName, string errorString, Devart.Shell.IError error)
		{
		}

		/// <summary>Clears the specifed Output Pane of all previously displayed text.</summary>
		public virtual void Clear(string paneName)
		{
		}

		/// <summary>Sets scroll to the last output line.</summary>
		public virtual void SetScroll(string paneName, bool value)
		{
		}

		public void StartGroup(string paneName, string groupCaption, bool showTime)
		{
			// Calls from a worker thread are queued asynchronously to the UI thread and return at
			// once, so the group may start after this method returns.
			if (this.GetSyncInvoke() != null && this.GetSyncInvoke().InvokeRequired)
			{
				this.GetSyncInvoke().BeginInvoke(this.outputActionCallback, new object[] { OutputAction.StartGroup, paneName,
					new object[]{groupCaption, showTime}});
				return;
			}
			this.OnOutputAction(OutputAction.StartGroup, paneName, new object[]{groupCaption, showTime});
		}

		public void EndGroup(string paneName, string groupCaption, bool showTime)
		{
			if (this.GetSyncInvoke() != null && this.GetSyncInvoke().InvokeRequired)
			{
				this.GetSyncInvoke().BeginInvoke(this.outputActionCallback, new object[] { OutputAction.EndGroup, paneName,
					new object[]{groupCaption, showTime}});
				return;
			}
			this.OnOutputAction(OutputAction.EndGroup, paneName, new object[]{groupCaption, showTime});
		}

		/// <summary>Called by the service manager to unload the service.</summary>
		/// <remarks>Service implementors must not refer to any of the services provided when this
		/// method is invoked.</remarks>
		public virtual void Unload()
		{
			this.window = null;
			this.DiscardLoadedData();
		}

		/// <summary>Starts the output group.</summary>
		private void DoStartGroup(string paneName, string groupCaption, bool showTime)
		{
			OutputPane pane = this.FindPane(paneName);
			if (pane == null)
			{
				this.ReportUnregisteredPane(paneName);
				return;
			}

			// The caption is written before the level rises, so the caption line itself is not
			// nested.
			this.OutputString(paneName, groupCaption, showTime);
			pane.BeginGroup();
		}

		/// <summary>Ends the output group.</summary>
		private void DoEndGroup(string paneName, string groupCaption, bool showTime)
		{
			OutputPane pane = this.FindPane(paneName);
			if (pane == null)
			{
				this.ReportUnregisteredPane(paneName);
				return;
			}

			this.OutputString(paneName, groupCaption, showTime);
			pane.EndGroup();
		}

		#endregion
		#region ICacheable Members

		/// <see cref="Devart.Shell.ICacheable.DiscardLoadedData"/>
		public virtual void DiscardLoadedData()
		{
			this.orderedPanes.Clear();
			foreach (OutputPane pane in this.panes.Values)
				pane.Dispose();
			this.panes.Clear();
		}

		/// <see cref="Devart.Shell.ICacheable.LoadFromCache"/>
		public virtual void LoadFromCache(Stream stream)
		{
			// Initialize runs once, on the first cache load, because the delegate it creates is
			// what StartGroup and EndGroup marshal.
			if (!this.initialized)
			{
				this.initialized = true;
				this.Initialize();
			}

			int count = StreamHelper.ReadInt(stream);
			for (int i = 0; i < count; ++i)
			{
				OutputPane pane = this.LoadPane(stream);
				// Add throws on a duplicate name, so a stream holding the same pane twice stops
				// loading partway.
				this.panes.Add(pane.Name, pane);
			}
			
			this.OrderPanes();
		}

		/// <see cref="Devart.Shell.ICacheable.SaveToCache"/>
		public virtual void SaveToCache(Stream stream)
		{
			// Reads the registry, writes the panes to the stream, then discards them again, so the
			// manager holds no panes after saving to the cache.
			this.LoadRegisteredPanes();
			ICollection panes = this.panes.Values;

			StreamHelper.WriteInt(stream, panes.Count);
			foreach (OutputPane pane in panes)
				SavePane(pane, stream);

			this.DiscardLoadedData();
		}
		#endregion
	}
}
