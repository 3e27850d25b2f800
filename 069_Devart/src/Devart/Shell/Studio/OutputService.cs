/*
 * Keeps a set of named output panes and routes text, error lines and group marks to them on the
 * thread of a shared ISynchronizeInvoke. Pane descriptors are read from the machine registry by
 * SaveToCache, which writes them to a stream and then discards them. LoadFromCache rebuilds the
 * panes from such a stream, and BufferedOutputService then restores visibility and the active pane
 * from the user registry. BufferedOutputService collects text for the active pane in one
 * StringBuilder and flushes it on a one-shot 300 ms timer. It trims panes that grow past about
 * 2^20 characters and maps line numbers to error items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Timers;
using System.IO;
using System.Drawing;
using Devart.Shell;
using Devart.Shell.Utils;
using Microsoft.Win32;
namespace Devart.Shell.Studio
{

	/// <summary>
	/// Base output service.
	/// </summary>
	internal partial class OutputServiceBase : IOutputService, ICacheable
	{
		/// <summary>
		/// Keyed by pane name with the default ordinal, case-sensitive comparer; panes holds the
		/// same objects in display order, built by SortPanes.
		/// </summary>
		protected System.Collections.Generic.Dictionary<string, OutputPane> loadedPanes;
		protected System.Collections.Generic.List<OutputPane> panes;
		protected IWindow window;
		/// <summary>
		/// Wraps Dispatch so marshalled calls can pass it to BeginInvoke; it is created in
		/// InitializeServices, so that must run before any cross-thread call.
		/// </summary>
		protected OutputDispatchDelegate poster;
		private System.ComponentModel.ISynchronizeInvoke synchronizingObject;
		/// <summary>
		/// Makes LoadFromCache run InitializeServices only on its first call.
		/// </summary>
		private bool initialized;

		public OutputServiceBase()
		{
			loadedPanes = new System.Collections.Generic.Dictionary<string, OutputPane>();
			panes = new System.Collections.Generic.List<OutputPane>();
		}
		protected System.ComponentModel.ISynchronizeInvoke SyncInvoker { get { return synchronizingObject; } }

		protected virtual OutputPane CreatePane(string descriptionFull, string description, int imageIndex, int index, bool showTime, bool canContainErrors)
		{
			return new OutputPane(this, descriptionFull, description, imageIndex, index, showTime, canContainErrors);
		}

		/// <summary>
		/// Returns null for a null or empty name as well as for an unknown one, so callers need
		/// only one null check.
		/// </summary>
		internal OutputPane FindPane(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			OutputPane op = null;
			if (loadedPanes.TryGetValue(name, out op))
				return op;
			return null;
		}

		protected virtual void InitializeServices()
		{
			synchronizingObject = ServiceManager.SyncInvoke;
			poster = new OutputDispatchDelegate(this.Dispatch);
		}

		/// <summary>
		/// Only the group commands are handled here; args holds the description at [0] and the
		/// makeVisible flag at [1], as packed by StartGroup and EndGroup.
		/// </summary>
		protected virtual void Dispatch(OutputCommand command, string pane, object[] args)
		{
			if (window == null)
				return;
			if (command == OutputCommand.StartGroup)
				SetGroupMark(pane, (string)args[0], (bool)args[1]);
			else if (command == OutputCommand.EndGroup)
				FreeGroupMark(pane, (string)args[0], (bool)args[1]);
		}

		/// <summary>
		/// Reads the per-user "Output" key under the shell's registry root; a pane whose subkey
		/// cannot be opened or parsed is logged and left as it is, and the other panes are still
		/// processed.
		/// </summary>
		protected void RestoreState()
		{
			Microsoft.Win32.RegistryKey key = null;
			try
			{
				key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(Microsoft.Win32.RegistryHive.CurrentUser) + "Output", false);

			}
			catch (System.Exception ex)
			{
				Tracer.WriteException(ex);
				return;
			}

			string activeName = null;
			if (key != null)
			{
				try
				{
					foreach (OutputPane pane in loadedPanes.Values)
					{
						Microsoft.Win32.RegistryKey subKey = null;
						try
						{
							subKey = key.OpenSubKey(pane.Name);
						}
						catch (System.Exception ex)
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
									pane.Show(bool.Parse(subKey.GetValue("Visible", true) as string));
								}
								catch (System.Exception ex)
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
						activeName = key.GetValue("ActivePane", null) as string;
					}
					catch (System.Exception ex)
					{
						Tracer.WriteException(ex);
					}
				}
				finally
				{
					key.Close();
				}
			}

			// A stored name that is missing or no longer registered falls back to the first pane
			// in display order.
			if (FindPane(activeName) == null && panes.Count > 0)
				activeName = panes[0].Name;

			// In BufferedOutputService this assignment becomes an Activate command, marshalled if
			// needed.
			ActivePaneName = activeName;
		}

		/// <summary>
		/// Writes "Visible" with bool.ToString(), which gives "True" or "False", the form that
		/// bool.Parse in RestoreState accepts.
		/// </summary>
		protected void SaveState()
		{
			Microsoft.Win32.RegistryKey key = null;
			try
			{
				key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(ServiceManager.Shell.GetRegistryRoot(Microsoft.Win32.RegistryHive.CurrentUser) + "Output");

			}
			catch (System.Exception ex)
			{
				Tracer.WriteException(ex);
			}

			if (key == null)
				return;

			try
			{
				foreach (OutputPane pane in loadedPanes.Values)
				{
					Microsoft.Win32.RegistryKey subKey = null;
					try
					{
						subKey = key.CreateSubKey(pane.Name);
					}
					catch (System.Exception ex)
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
							catch (System.Exception ex)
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
					if (ActivePaneName != null)
						key.SetValue("ActivePane", ActivePaneName);
				}
				catch (System.Exception ex)
				{
					Tracer.WriteException(ex);
				}
			}
			finally
			{
				key.Close();
			}
		}

		/// <summary>
		/// The field order must match ReadPane exactly, because the stream has no field tags.
		/// </summary>
		protected virtual void WritePane(OutputPane pane, Stream stream)
		{
			StreamHelper.WriteString(stream, pane.Name);
			StreamHelper.WriteString(stream, pane.Description);
			StreamHelper.WriteInt(stream, pane.Index);
			StreamHelper.WriteInt(stream, pane.ImageIndex);
			StreamHelper.WriteBool(stream, pane.ShowTime);
			StreamHelper.WriteBool(stream, pane.CanContainErrors);
			StreamHelper.WriteImage(stream, pane.SmallImage);
		}
		/// <summary>
		/// The name read first goes to CreatePane's first string parameter, and the image is set
		/// after construction.
		/// </summary>
		protected virtual OutputPane ReadPane(Stream stream)
		{
			OutputPane pane = null;

			string name = StreamHelper.ReadString(stream);
			string description = StreamHelper.ReadString(stream);
			int index = StreamHelper.ReadInt(stream);
			int imageIndex = StreamHelper.ReadInt(stream);
			bool showTime = StreamHelper.ReadBool(stream);
			bool canContainErrors = StreamHelper.ReadBool(stream);
			pane = CreatePane(name, description, imageIndex, index, showTime, canContainErrors);
			pane.SmallImage = StreamHelper.ReadImage(stream);
			return pane;
		}

		protected void OnUnregisteredPane(string paneName)
		{
			Tracer.WriteInfoLine("Unregistered pane activation");
		}

		/// <summary>
		/// Through the interface this getter always returns null and the setter ignores its value;
		/// the active pane is reached through ActivePaneName.
		/// </summary>
		string IOutputService.ActivePane
		{
			get { return null; }
			set { }
		}

		IWindow IOutputService.Window
		{
			get { return window; }
		}

		/// <summary>
		/// Each subkey of the machine "Output" key becomes a pane named after it; IconId and
		/// canContainErrors are read as strings and parsed, while ShowTime and Position are cast
		/// from stored integers.
		/// </summary>
		private void LoadOutputPanes()
		{
			Microsoft.Win32.RegistryKey parentKey = null;
			try
			{
				parentKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(Microsoft.Win32.RegistryHive.LocalMachine) + "Output", false);
			}
			catch (System.Exception ex)
			{
				Tracer.WriteException(ex);
			}
			if (parentKey == null)
				return;
			string[] names = null;
			try
			{
				names = parentKey.GetSubKeyNames();
			}
			catch (System.Exception ex)
			{
				Tracer.WriteException(ex);
			}
			try
			{
				if (names != null)
				{
					foreach (string name in names)
					{
						Microsoft.Win32.RegistryKey key = null;
						try
						{
							key = parentKey.OpenSubKey(name, false);
						}
						catch (System.Exception ex)
						{
							Tracer.WriteException(ex);
						}

						if (key != null)
						{
							try
							{
								try
								{
									string pane = name;

									int nIconId = int.Parse(key.GetValue("IconId", "-1") as string);
									int nShowTime = (int)key.GetValue("ShowTime", false);
									int index = (int)key.GetValue("Position", -1);
									bool canContainErrors = bool.Parse((string)key.GetValue("canContainErrors", "False"));
									string strName = MiscUtils.GetStringResource(key, "Name", pane);

									loadedPanes[pane] = CreatePane(pane, strName, nIconId, index, nShowTime != 0, canContainErrors);
								}
								catch (System.Exception ex)
								{
									// Any bad value only skips that one pane, after the exception
									// is logged.
									Tracer.WriteException(ex);
								}
							}
							finally
							{
								key.Close();
							}
						}
					}
				}
			}
			finally
			{
				parentKey.Close();
			}
			SortPanes();
		}

		/// <summary>
		/// Insertion sort into panes: a pane with Index ≥ 0 goes after every entry whose Index is
		/// not greater than its own, and a negative Index goes to the current end. For indices 2,
		/// 0, 2 in that order the list becomes [2], then [0,2], then [0,2,2], so equal indices keep
		/// their enumeration order.
		/// </summary>
		private void SortPanes()
		{
			ICollection values = loadedPanes.Values;
			foreach (OutputPane pane in values)
			{
				int nIndex = 0;
				if (pane.Index >= 0)
				{
					while (nIndex < panes.Count && pane.Index >= panes[nIndex].Index)
						nIndex++;
				}
				else
				{
					nIndex = panes.Count;
				}
				panes.Insert(nIndex, pane);
			}
		}

		#region IOutputService Members

		/// <summary>
		/// Never makes the pane visible; a line break is added by the buffered implementation of
		/// OutputString, not here.
		/// </summary>
		public virtual void WriteLine(string pane, string value)
		{
			OutputString(pane, value, false);

		}

		public virtual void OutputString(string pane, string value, bool makeVisible)
		{

		}

		public virtual void OutputErrorString(string pane, string value, IError error)
		{

		}

		public virtual void Clear(string pane)
		{

		}

		public virtual void SetScroll(string pane, bool scroll)
		{

		}

		/// <summary>
		/// When called off the sync thread, the command is posted with BeginInvoke and returns at
		/// once, so the group may start after this call returns.
		/// </summary>
		public void StartGroup(string pane, string description, bool makeVisible)
		{
			if (SyncInvoker != null && SyncInvoker.InvokeRequired)
			{
				SyncInvoker.BeginInvoke(poster, new object[] { OutputCommand.StartGroup, pane, new object[] { description, makeVisible } });
				return;
			}
			Dispatch(OutputCommand.StartGroup, pane, new object[] { description, makeVisible });
		}

		public void EndGroup(string pane, string description, bool makeVisible)
		{
			if (SyncInvoker != null && SyncInvoker.InvokeRequired)
			{
				SyncInvoker.BeginInvoke(poster, new object[] { OutputCommand.EndGroup, pane, new object[] { description, makeVisible } });
				return;
			}
			Dispatch(OutputCommand.EndGroup, pane, new object[] { description, makeVisible });
		}

		public virtual void Unload()
		{
			window = null;
			DiscardLoadedData();
		}

		/// <summary>
		/// The description is written before the mark is set, so the header line comes before the
		/// grouped lines.
		/// </summary>
		private void SetGroupMark(string pane, string description, bool makeVisible)
		{
			OutputPane pa = FindPane(pane);
			if (pa == null)
			{
				OnUnregisteredPane(pane);
				return;
			}
			OutputString(pane, description, makeVisible);
			pa.StartGroup();
		}

		private void FreeGroupMark(string pane, string description, bool makeVisible)
		{
			OutputPane pa = FindPane(pane);
			if (pa == null)
			{
				OnUnregisteredPane(pane);
				return;
			}
			OutputString(pane, description, makeVisible);
			pa.EndGroup();
		}

		#endregion
		#region ICacheable Members

		/// <summary>
		/// Disposes every pane, so no pane reference may be used after this.
		/// </summary>
		public virtual void DiscardLoadedData()
		{
			panes.Clear();
			foreach (OutputPane pane in loadedPanes.Values)
				pane.Dispose();
			loadedPanes.Clear();
		}
		/// <summary>
		/// Stream layout: an int count followed by that many records in ReadPane format; a
		/// duplicate name makes Dictionary.Add throw.
		/// </summary>
		public virtual void LoadFromCache(Stream stream)
		{
			if (!initialized)
			{
				initialized = true;
				InitializeServices();
			}
			int count = StreamHelper.ReadInt(stream);
			for (int i = 0; i < count; i++)
			{
				OutputPane pane = ReadPane(stream);
				loadedPanes.Add(pane.Name, pane);
			}
			SortPanes();
		}

		/// <summary>
		/// Refreshes the descriptors from the registry, writes them, then drops them, so after this
		/// call the service holds no panes until LoadFromCache runs.
		/// </summary>
		public virtual void SaveToCache(Stream stream)
		{
			LoadOutputPanes();

			ICollection values = loadedPanes.Values;
			StreamHelper.WriteInt(stream, values.Count);
			foreach (OutputPane pane in values)
				WritePane(pane, stream);
			DiscardLoadedData();
		}
		#endregion
	}

	/// <summary>
	/// Standard output service.
	/// </summary>
	internal sealed class BufferedOutputService : OutputServiceBase
	{
		/// <summary>
		/// Above this many characters a pane's text is trimmed; p_max_pending is ten times this
		/// (10,485,760) and bounds the characters posted but not yet written.
		/// </summary>
		private static readonly int p_max_capacity = 1048576;
		private static readonly int p_max_pending = p_max_capacity * 10;

		/// <summary>
		/// Subscribed to ErrorsRemoved on the first error output and removed in Unload.
		/// </summary>
		private EventHandler<ErrorListEventArgs> errorListHandler;
		/// <summary>
		/// Only this pane's new text goes to p_builder; other panes get text appended to their
		/// Value directly.
		/// </summary>
		private BufferedOutputPane selectedPane;
		private StringBuilder p_builder;
		private System.Timers.Timer containerTimer;
		/// <summary>
		/// Set when a Clear of the active pane arrives while a flush is pending; DoSync acts on it
		/// after flushing.
		/// </summary>
		private bool m_clear;
		private object p_elock;
		/// <summary>
		/// Characters passed to the public OutputString but not yet handled by NormalOutput;
		/// p_elock guards its updates, and volatile lets the waiting loop see them.
		/// </summary>
		private volatile int p_capacity;

		public BufferedOutputService()
			: base()
		{
			p_builder = new StringBuilder();
			p_elock = new object();
		}
		#region Overrides OutputServiceBase

		/// <summary>
		/// With AutoReset false, each Start gives a single Elapsed 300 ms later, so writes made in
		/// that time are batched into one flush. SynchronizingObject makes Elapsed run through
		/// SyncInvoker. If no Output tool window is found, window stays null and output calls
		/// return early.
		/// </summary>
		protected override void InitializeServices()
		{
			base.InitializeServices();

			containerTimer = new System.Timers.Timer();
			((ISupportInitialize)(containerTimer)).BeginInit();
			containerTimer.AutoReset = false;
			containerTimer.Interval = 300;
			containerTimer.Elapsed += new ElapsedEventHandler(OnContaierTimerElapsed);
			((ISupportInitialize)(containerTimer)).EndInit();

			containerTimer.SynchronizingObject = SyncInvoker;
			var windowService = ServiceManager.TryGetService<IWindowService>();
			if (windowService != null)
				window = windowService.FindToolWindow(ToolWindowIds.Output);
		}

		protected override OutputPane CreatePane(string pane, string description, int imageIndex, int index, bool showTime, bool canContainErrors)
		{
			return new BufferedOutputPane(this, pane, description, imageIndex, index, showTime, canContainErrors);
		}

		/// <summary>
		/// Returns an empty string rather than null when no pane is selected.
		/// </summary>
		public override string ActivePaneName
		{
			get { return (selectedPane != null) ? selectedPane.Name : string.Empty; }
			set
			{
				if (SyncInvoker != null && SyncInvoker.InvokeRequired)
				{
					SyncInvoker.BeginInvoke(poster, new object[] { OutputCommand.Activate, value, null });
					return;
				}
				Dispatch(OutputCommand.Activate, value, null);
			}
		}

		/// <summary>
		/// RestoreState must follow the base load, because it walks loadedPanes and checks names
		/// with FindPane.
		/// </summary>
		public override void LoadFromCache(Stream stream)
		{
			base.LoadFromCache(stream);

			RestoreState();
		}

		/// <summary>
		/// Off the sync thread the caller waits while pending characters exceed the limit. The
		/// limit grows to the text's own length when the text is longer, so one
		/// 12,000,000-character string can still pass once nothing else is pending.
		/// </summary>
		public override void OutputString(string a_pane, string a_value, bool a_make_visible)
		{
			if (window == null)
				return;

			lock (p_elock)
			{
				p_capacity += a_value.Length;
			}
			int max_capacity = p_max_pending;
			if (a_value.Length > p_max_pending)
				max_capacity = a_value.Length;

			if (SyncInvoker != null && SyncInvoker.InvokeRequired)
			{
				
				while (p_capacity > max_capacity) ;

				SyncInvoker.BeginInvoke(poster, new object[] { OutputCommand.NormalOutput, a_pane, new object[] { a_value, a_make_visible } });
				return;
			}
			Dispatch(OutputCommand.NormalOutput, a_pane, new object[] { a_value, a_make_visible });
		}
		/// <summary>
		/// Posts [value, error], the layout that Dispatch casts back for ErrorOutput.
		/// </summary>
		public override void OutputErrorString(string pane, string value, IError error)
		{
			if (SyncInvoker != null && SyncInvoker.InvokeRequired)
			{
				SyncInvoker.BeginInvoke(poster, new object[] { OutputCommand.ErrorOutput, pane, new object[] { value, error } });
				return;
			}
			Dispatch(OutputCommand.ErrorOutput, pane, new object[] { value, error });
		}
		public override void Clear(string pane)
		{
			if (SyncInvoker != null && SyncInvoker.InvokeRequired)
			{
				SyncInvoker.BeginInvoke(poster, new object[] { OutputCommand.Clear, pane, null });
				return;
			}
			Dispatch(OutputCommand.Clear, pane, null);

		}

		/// <summary>
		/// Sets the flag directly on the calling thread, without marshalling.
		/// </summary>
		public override void SetScroll(string pane, bool scroll)
		{
			BufferedOutputPane pa = FindPane(pane) as BufferedOutputPane;
			if (pa != null)
				pa.Scroll = scroll;
		}

		/// <summary>
		/// A non-null timer shows that InitializeServices ran, so state is saved only for a service
		/// that was loaded.
		/// </summary>
		public override void Unload()
		{
			if (containerTimer != null)
			{
				containerTimer.Dispose();
				containerTimer = null;
				SaveState();
			}
			if (errorListHandler != null)
			{
				var errorListService = ServiceManager.TryGetService<IErrorListService>();
				if (errorListService != null)
					errorListService.ErrorsRemoved -= errorListHandler;
				errorListHandler = null;
			}
			base.Unload();
		}
		#endregion

		#region Properties
		/// <summary>
		/// Returns the live list, so callers see later changes and can change it.
		/// </summary>
		internal IList<OutputPane> SortedPanes
		{
			get { return panes; }
		}
		#endregion

		/// <summary>
		/// Runs on the sync thread, either posted through poster or called directly.
		/// </summary>
		protected override void Dispatch(OutputCommand command, string pane, object[] args)
		{

			if (window == null)
				return;
			switch (command)
			{
				case OutputCommand.NormalOutput:
					NormalOutput(pane, (string)args[0], (bool)args[1]);
					break;
				case OutputCommand.ErrorOutput:
					OutputError(pane, (string)args[0], (IError)args[1]);
					break;
				case OutputCommand.Activate:
					if (FindPane(pane) == null)
						OnUnregisteredPane(pane);
					else
						Activate(pane, false);
					break;
				case OutputCommand.Clear:
					// A clear of the active pane that arrives while a flush is pending is deferred
					// by DoSync until after the buffered text is appended, so that text cannot
					// reappear after the clear.
					if (!containerTimer.Enabled || ActivePaneName != pane)
						DoClear(pane);
					else
						m_clear = true;
					break;
				default:
					base.Dispatch(command, pane, args);
					break;
			}
		}
		/// <summary>
		/// Clears specified output pane.
		/// </summary>
		/// <param name="pane"></param>
		private void DoClear(string pane)
		{
			// Raises Flushed after the pane is cleared so listeners can redraw.
			BufferedOutputPane outputPane = (BufferedOutputPane)FindPane(pane);
			if (outputPane == null)
			{
				OnUnregisteredPane(pane);
				return;
			}
			outputPane.DoClear();
			OnFlushed();

		}

		/// <summary>
		/// Outputs error.
		/// </summary>
		/// <param name="pane">Pane name to output error into.</param>
		/// <param name="text">Error description.</param>
		/// <param name="error">Related error item object.</param>
		private void OutputError(string pane, string text, IError error)
		{
			if (error.Category == ErrorCategory.Warning)
				Tracer.WriteWarningLine("Output: {0}", text);
			else
				Tracer.WriteErrorLine("Output: {0}", text);
			int lines = OutputString(pane, text);

			BufferedOutputPane Pane = (BufferedOutputPane)FindPane(pane);
			if (Pane == null)
				return;
			OutputError(error, lines, Pane);

			if (errorListHandler == null)
			{
				errorListHandler = new EventHandler<ErrorListEventArgs>(OnErrorsRemoved);
				if (ServiceManager.ErrorList != null)
					ServiceManager.ErrorList.ErrorsRemoved += errorListHandler;
			}
		}

		private static void OutputError(IError error, int line, BufferedOutputPane pane)
		{
			pane.Errors[line] = error;
			line--;
			for (int i = error.Description.Length, j = 0; j < i && line >= 0; line--, j++)
			{
				j = error.Description.IndexOf("\n", j);
				if (j < 0)
					return;
				pane.Errors[line] = error;
			}
		}

		/// <summary>
		/// Outputs bit of text to the specified output window.
		/// </summary>
		/// <param name="name">Pane to output text into.</param>
		/// <param name="text">Output text.</param>
		/// <param name="makeVisible"><b>True</b> mean that output should appear on the screen at once.</param>
		private void NormalOutput(string name, string text, bool makeVisible)
		{
			lock (p_elock)
			{
				Tracer.WriteInfoLine("Output: {0}", text);
				p_capacity -= text.Length;
			}
			if (makeVisible)
				Activate(name, false);
			OutputString(name, text);
		}
		/// <summary>
		/// Activates output pane with specified name.
		/// </summary>
		/// <param name="name">Output pane name.</param>
		private void Activate(string name, bool force)
		{
			if (window == null || ActivePaneName == name)
				return;
			if (FindPane(name) == null)
				return;

			if (containerTimer.Enabled)
				containerTimer.Stop();
			DoSync();

			selectedPane = (BufferedOutputPane)loadedPanes[name];

			OnFlushed();
		}

		/// <summary>
		/// Makes output "real", i.e. appends <see cref="p_builder"/> to the item's text and 
		/// tries to scroll down output pane if need.
		/// </summary>
		private void DoSync()
		{
			if (window == null || !window.IsControlCreated || selectedPane == null)
				return;
			if (p_builder.Length != 0)
				OutputStringInternal();
			else
				OnTextAppended(selectedPane.Name, string.Empty, selectedPane.Capacity, false);
			p_builder.Length = 0;
			if (m_clear)
			{
				m_clear = false;
				DoClear(selectedPane.Name);
			}
		}
		/// <summary>
		/// The active output pane collects its text in <see cref="p_builder"/>.
		/// This method appends it to the output pane text.
		/// </summary>
		private void OutputStringInternal()
		{
			int line_length = selectedPane.Value.Length;
			string text = null;
			bool noCashText = false;
			if (line_length == 0)
			{
				text = MiscUtils.TrimStart(p_builder, new char[] { '\r', '\n' });
			}
			else
			{
				text = p_builder.ToString();
			}
			selectedPane.Value.Append(text);
			if (selectedPane.Scroll && (RemoveRedundant(selectedPane) || line_length==0))
			{
				noCashText = true;
			}
			OnTextAppended(selectedPane.Name,noCashText?null:text, selectedPane.Scroll ? selectedPane.Capacity : -1, noCashText);
			if (!selectedPane.Layout)
			{
				selectedPane.Layout = true;
			}
		}

		/// <summary>
		/// Appends text to the pane with specified name.
		/// </summary>
		/// <param name="name">Pane to output text into.</param>
		/// <param name="text">Output text.</param>
		/// <returns>Index of the last line written, or -1 if the pane is not registered.</returns>
		private int OutputString(string name, string text)
		{
			BufferedOutputPane pane = (BufferedOutputPane)FindPane(name);
			if (pane == null)
			{
				OnUnregisteredPane(name);
				return -1;
			}
			bool active = ActivePaneName == pane.Name && window != null && window.IsControlCreated;
			StringBuilder buffer;
			if (active)
				buffer = p_builder;
			else
				buffer = pane.Value;
			int lines = pane.Capacity;
			bool startsWithNewLine = text.StartsWith(Environment.NewLine);
			// The "-- time --" header is written only while the pane's Layout flag is still false,
			// which means before its first layout.
			bool showTime = pane.ShowTime && !pane.Layout && (bool)ServiceManager.Options.GetValue("Shell", "ShowEventTime");
			if (showTime)
			{
				if (lines != 0)
				{
					buffer.Append(Environment.NewLine);
					pane.Capacity = pane.Capacity + 1;
				}
				pane.Capacity = pane.Capacity + 1;
				buffer.Append("--").Append(" ").Append(DateTime.Now.ToLongTimeString()).Append(" ").Append("--");
				if (!startsWithNewLine)
					buffer.Append(Environment.NewLine);
			}
			if (startsWithNewLine && lines == 0 && !showTime)
			{
				buffer.Append(text, Environment.NewLine.Length, text.Length - Environment.NewLine.Length);
				pane.Capacity = pane.Capacity - 1;
			}
			else
			{
				buffer.Append(text);
			}
			int position = -1;
			while ((position = text.IndexOf('\n', position + 1)) > -1)
				pane.Capacity = pane.Capacity + 1;
			// A leading line break in the text already ends the header line, so its '\n' is not
			// counted a second time.
			if (startsWithNewLine && showTime)
				pane.Capacity = pane.Capacity - 1;
			pane.Capacity = pane.Capacity + 1;
			buffer.Append(Environment.NewLine);
			if (active)
			{
				if (pane.Scroll)
				{
					// When the stored text and the buffer together exceed the limit, they are
					// trimmed as one. If the buffer alone is at least the limit, the stored text
					// is dropped, the errors are cleared and the line count is recounted from the
					// buffer. Value is then emptied, so the next flush sends removeText.
					int length = pane.Value.Length + buffer.Length;
					if (length > p_max_capacity)
					{
						if (buffer.Length < p_max_capacity)
						{
							buffer.Insert(0, pane.Value.ToString());
						}
						else
						{
							pane.Errors.Clear();
							pane.Capacity = 0;
							for (int i = 0; i < buffer.Length; i++)
							{
								if (buffer[i] == '\n')
									pane.Capacity = pane.Capacity + 1;
							}
						}
						int removed = RemoveRedundant(pane, buffer);
						if (removed > 0)
							pane.Capacity = pane.Capacity - removed;
						selectedPane.Value.Length = 0;
						pane.ScrollPosition = new Point(-1, -1);
					}
				}
				// Only the first write starts the timer; later writes before it fires join the
				// same flush.
				if (!containerTimer.Enabled)
					containerTimer.Start();
			}
			else
			{
				if (pane.Scroll)
				{
					// An inactive pane is trimmed in place, since its text is not buffered.
					RemoveRedundant(pane);
					pane.ScrollPosition = new Point(-1, -1);
				}
				if (!pane.Layout)
					pane.Layout = true;
			}
			return pane.Capacity - 1;
		}

		private static bool RemoveRedundant(BufferedOutputPane pane)
		{
			int line = RemoveRedundant(pane, pane.Value);
			if (line > 0)
			{
				pane.Capacity -= line;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Only text over the limit is trimmed, and whole lines are removed from the front until at
		/// most half the limit (524,288) remains; if no '\n' is left, everything is removed. With
		/// 1,100,000 characters in 1,000-character lines, 576 lines go, leaving 524,000.
		/// </summary>
		private static int RemoveRedundant(BufferedOutputPane pane, StringBuilder value)
		{
			if (value.Length > p_max_capacity)
			{
				int newvaluelength = value.Length;
				int position = -1;
				int decreasedlines = 0;
				do
				{
					for (int i = position == -1 ? 0 : position; i < value.Length; i++)
					{
						if (value[i] == '\n')
						{
							position = i + 1;
							break;
						}
					}
					if (position==-1)
					{
						position=newvaluelength;
					}
					decreasedlines++;
				} while ((newvaluelength - position) > (p_max_capacity/2));

				value.Remove(0, position);
				if (pane.CanContainErrors)
				{
					
					ChangeErrorDictionary(pane, decreasedlines);
				}
				return decreasedlines;
			}
			return 0;
		}

		/// <summary>
		/// Shifts every error key down by the removed line count and drops keys that fall below
		/// zero; with 3 lines removed, key 5 becomes 2 and key 2 is dropped.
		/// </summary>
		private static void ChangeErrorDictionary(BufferedOutputPane pane, int line)
		{
				Dictionary<int, IError> errors = new Dictionary<int, IError>(pane.Errors);
				pane.Errors.Clear();
				foreach (KeyValuePair<int, IError> kvp in errors)
				{
					int newKey = kvp.Key - line;
					if (newKey >= 0)
						pane.Errors.Add(newKey, kvp.Value);
				}
			}

		/// <summary>
		/// Removes from output pane descriptions of errors which have been removed from ErrorList.
		/// </summary>
		private void OnErrorsRemoved(object sender, ErrorListEventArgs e)
		{
			foreach (string key in loadedPanes.Keys)
			{
				ArrayList for_remove = new ArrayList();
				foreach (int line in ((BufferedOutputPane)loadedPanes[key]).Errors.Keys)
					if (e.Errors.Contains(((BufferedOutputPane)loadedPanes[key]).Errors[line]))
						for_remove.Add(line);
				foreach (int line in for_remove)
					((BufferedOutputPane)loadedPanes[key]).Errors.Remove(line);
			}
		}

		/// <summary>
		/// Runs through the timer's SynchronizingObject, so the flush happens on the same thread as
		/// Dispatch.
		/// </summary>
		private void OnContaierTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			DoSync();
		}

		public event EventHandler Flushed;

		public event OutputEventHandler TextAppended;

		/// <summary>
		/// Raises <see cref="Flushed"/>.
		/// </summary>
		private void OnFlushed()
		{
			if (Flushed != null)
				Flushed(this, EventArgs.Empty);
		}

		/// <summary>
		/// Raises <see cref="TextAppended"/>.
		/// </summary>
		/// <param name="pane"><see cref="OutputEventArgs.Pane"/></param>
		/// <param name="text"><see cref="OutputEventArgs.Text"/></param>
		private void OnTextAppended(string pane, string text, int type, bool removeText)
		{
			if (TextAppended != null)
				TextAppended(this, new OutputEventArgs(pane, text, type, removeText));
		}
	}
}
