/*
 * Binds the shell's numbered recent-file commands to a case-insensitive most-recently-used list
 * saved in the registry, keeps an in-memory error list, and supplies DevExpress memo and text
 * editor subclasses that choose HTML drawing per item and hit-test hyperlinks. StandardCommands
 * looks up RecentFile0, RecentFile1 and so on, and its update and open handlers read entries
 * through RecentFilesList's indexer. RecentFilesList.Load subscribes to list changes, applies the
 * Shell options, then reads saved entries; each later change writes the list back and raises
 * Changed. The Hacked repository items create the replacement view infos and painter, which lay
 * out display text with StringPainter and read links from the resulting blocks.
 */
#pragma warning disable 1591

namespace Devart.Shell.Studio.Core
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using Devart.Shell;
	using Devart.Shell.Common;
	using Devart.Shell.Common.Utils;
	using Microsoft.Win32;

	internal class StandardCommands : ICommandInitializer
	{
		/// <summary>
		/// Maps each found RecentFileN command to its N, which both handlers use as the index into
		/// the recent-files list.
		/// </summary>
		private Hashtable _recentFiles;
		private RecentFilesList _recentFilesList;

		public StandardCommands(RecentFilesList recentFilesList, CommandTargetHelper commandTargetHelper)
		{
			_recentFilesList = recentFilesList;

			// For a ForgeHub shell no handlers are registered and _recentFiles stays null.
			if (ServiceManager.Shell.IdeType == IdeType.ForgeHub)
				return;

			ICommandService commandService = ServiceManager.Commands;

			_recentFiles = new Hashtable();
			// Probes names in the Standard group until the first one is missing, so the commands
			// must be numbered without gaps; with RecentFile0 to RecentFile9 defined, ten commands
			// get indexes 0 to 9.
			for (int i = 0; ; i++)
			{
				ICommand command = commandService.FindCommand("RecentFile" + i, "Standard");
				if (command == null)
					break;
				commandTargetHelper.RegisterCommandHandlers(command.Name, command.Group,
					new CommandHandler(OpenRecentFile), new CommandHandler(UpdateRecentFile));
				_recentFiles.Add(command, i);
			}

			// The menu gets no execute handler, only an update handler that enables it while the
			// list is non-empty.
			commandTargetHelper.RegisterCommandHandlers("RecentFilesMenu", "Standard",
				null, new CommandHandler(UpdateRecentFilesMenu));
		}

		private void UpdateRecentFilesMenu(ICommand command, ref CommandStatus status, object args)
		{
			command.Enabled = _recentFilesList.Count > 0;
		}

		private void UpdateRecentFile(ICommand command, ref CommandStatus status, object args)
		{
			int index = (int)_recentFiles[command];
			// Slots at or past the smaller of the stored count and MaxCount are hidden; with 15
			// stored paths and MaxCount 10, RecentFile10 onward are hidden.
			if (index >= Math.Min(_recentFilesList.Count, _recentFilesList.MaxCount))
			{
				command.Enabled = true;
				command.Visible = false;
				return;
			}

			string value = _recentFilesList[index];
			command.Enabled = true;
			command.Visible = true;
			command.ToolTip = value;
			// Index 0 yields text "&1 " plus the path, after it is passed through
			// DuplicateMnemonicChar and then GetShortPath; the full path goes into the tooltip.
			command.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, "&{0} {1}", index + 1,
				FileUtils.GetShortPath(FileUtils.DuplicateMnemonicChar(value)));
		}

		private void OpenRecentFile(ICommand command, ref CommandStatus status, object args)
		{
			// Depends on UpdateRecentFile having hidden slots whose index is beyond the list.
			int index = (int)_recentFiles[command];
			string file = _recentFilesList[index];
			_recentFilesList.OpenRecentFile(file, null);
		}
	}

	internal class RecentFilesList : IRecentFilesService
	{
		#region Fields (3) 

		private MruList _items;
		/// <summary>
		/// Number of entries shown in the menu; it is 10 until the Shell option MruItemsCount is
		/// applied.
		/// </summary>
		private int _maxCount = 10;
		private event EventHandler _changed;

		#endregion Fields 

		#region Constructors (1) 

		public RecentFilesList()
		{
			_items = new MruList();
			_items.IgnoreCase = true;
		}

		#endregion Constructors 

		#region Properties (4) 

		public event EventHandler Changed
		{
			add { _changed += value; }
			remove { _changed -= value; }
		}

		public string[] RecentFiles
		{
			// Returns every stored path as a new array, which can hold more than MaxCount entries.
			get { return _items.ItemList.ToArray(); }
		}

		internal int Count
		{
			get { return _items.ItemList.Count; }
		}

		internal int MaxCount
		{
			get { return _maxCount; }
		}

		#endregion Properties 

		#region Indexers (1) 

		internal string this[int index]
		{
			get { return _items.ItemList[index]; }
		}

		#endregion Indexers 

		#region Methods (7) 

		/// <summary>
		/// A path that no longer exists is reported and dropped from the list, which is saved again
		/// only if Load has subscribed to changes; an existing path is opened in an editor.
		/// </summary>
		public void OpenRecentFile(string path, string caption)
		{
			if (!File.Exists(path))
			{
				ServiceManager.Messages.ShowError(null, ShellSR.InvalidRecentFile, path);
				_items.RemoveItem(path);
			}
			else
			{
				ServiceManager.UIShell.OpenEditor(path, caption, Guid.Empty, null, null, null, true);
			}
		}

		public void AddItem(string fileName)
		{
			_items.AddItem(fileName);
		}

		/// <summary>
		/// Only the change subscription happens when the Shell option group is missing. Otherwise
		/// the options are applied before the registry is read, so the list capacity is already set
		/// when saved entries are loaded.
		/// </summary>
		public void Load()
		{
			_items.MruListChanged += new MruList.MruListChangedEventHandler(OnMruListChanged);
			if (ServiceManager.Options.GetOptionGroup("Shell") != null)
			{
				OnOptionsChanged(null, new OptionsChangedEventArgs("Shell",
					ServiceManager.Options.GetOptionGroup("Shell")));
				ServiceManager.Options.OptionsChanged += OnOptionsChanged;
				RegistryKey regKey;
				// Opened read-only; if the key does not exist nothing is loaded and the list stays
				// empty.
				regKey = Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.GetRegistryRoot() + @"MRU Lists\");
				if (regKey != null)
				{
					try
					{
						_items.LoadFromRegistry(regKey, "Recent Files");
					}
					finally
					{
						regKey.Close();
					}
				}
			}
		}

		private void OnChanged()
		{
			if (_changed != null)
				_changed(this, EventArgs.Empty);
		}

		/// <summary>
		/// Runs on every list change: a failure to create the key is traced and the save is
		/// skipped, but Changed is still raised.
		/// </summary>
		private void OnMruListChanged(object sender, EventArgs e)
		{
			RegistryKey regKey = null;
			try
			{
				regKey = Registry.CurrentUser.CreateSubKey(ServiceManager.Shell.GetRegistryRoot() + @"MRU Lists\");
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
			}

			if (regKey != null)
			{
				try
				{
					_items.SaveToRegistry(regKey, "Recent Files");
				}
				finally
				{
					regKey.Close();
				}
			}

			OnChanged();
		}

		private void OnOptionsChanged(object s, OptionsChangedEventArgs e)
		{
			if (e.OptionGroupId == "Shell")
			{
				_maxCount = e.OptionGroup.GetValue<int>("MruItemsCount");
				// The list keeps three times the shown count; MruItemsCount 10 keeps up to 30
				// paths while the menu shows 10.
				_items.MaxCount = _maxCount * 3;
			}
		}

		public void Unload()
		{
		}

		#endregion Methods 
	}

	/// <summary>
	/// Stores errors in a plain list: none of the methods below raises ErrorsAdded, ErrorsChanged
	/// or ErrorsRemoved, and the list itself never locks SyncRoot.
	/// </summary>
	internal class ErrorListService : IErrorListService
	{
		private List<IError> _items = new List<IError>();

		private event EventHandler<ErrorListEventArgs> _errorsAdded;
		private event EventHandler<ErrorListEventArgs> _errorsChanged;
		private event EventHandler<ErrorListEventArgs> _errorsRemoved;

		private readonly object _syncRoot = new object();

		public IError this[int index]
		{
			get { return _items[index]; }
		}

		public int Count
		{
			get { return _items.Count; }
		}

		public object SyncRoot
		{
			get { return _syncRoot; }
		}

		public IWindow Window
		{
			get { return null; }
		}

		public event EventHandler<ErrorListEventArgs> ErrorsAdded
		{
			add { _errorsAdded += value; }
			remove { _errorsAdded -= value; }
		}

		public event EventHandler<ErrorListEventArgs> ErrorsChanged
		{
			add { _errorsChanged += value; }
			remove { _errorsChanged -= value; }
		}

		public event EventHandler<ErrorListEventArgs> ErrorsRemoved
		{
			add { _errorsRemoved += value; }
			remove { _errorsRemoved -= value; }
		}

		public void Add(IList<IError> errors)
		{
			_items.AddRange(errors);
		}

		public void Add(IError error)
		{
			_items.Add(error);
		}

		public void Clear()
		{
			_items.Clear();
		}

		public void ForEach(Predicate<IError> match)
		{
			// TrueForAll stops at the first error for which match returns false, so a callback
			// returns true to continue; the overall result is discarded.
			_items.TrueForAll(match);
		}

		public void Load()
		{
		}

		public void RemoveError(IError error)
		{
			_items.Remove(error);
		}

		public void RemoveErrors(Predicate<IError> match)
		{
			_items.RemoveAll(match);
		}

		public void RemoveErrors(string moniker)
		{
			// Compares monikers with string equality, so case differences do not match.
			_items.RemoveAll(delegate(IError error) { return error.Moniker == moniker; });
		}

		public void RemoveErrors(IErrorProvider provider)
		{
			_items.RemoveAll(delegate(IError error) { return error.ErrorProvider == provider; });
		}

		public void SelectError(IError error)
		{
		}

		public void SortErrors(Comparison<IError> comparer)
		{
			_items.Sort(comparer);
		}

		public void Unload()
		{
		}
	}
}

namespace DevExpress.XtraEditors.ViewInfo.Hacked
{
	using DevExpress.Utils;
	using DevExpress.Utils.Drawing;
	using DevExpress.Utils.Paint;
	using DevExpress.Utils.Text;
	using DevExpress.Utils.Text.Internal;
	using DevExpress.XtraEditors.Drawing;
	using DevExpress.XtraEditors.Repository;
	using DevExpress.XtraEditors.ViewInfo;
	using System;
	using System.Drawing;

	/// <summary>
	/// Memo view info that takes its HTML setting from the item's tri-state flag and reuses the
	/// laid-out text until the display text changes.
	/// </summary>
	internal class MemoEditViewInfoHacked : MemoEditViewInfo
	{
		public MemoEditViewInfoHacked(RepositoryItem item) : base(item)
		{
		}

		public override bool AllowHtmlString
		{
			get
			{
				return TextEditViewInfoHacked.GetAllowHtmlString(this.Item);
			}
		}

		/// <summary>
		/// Reads from ofs up to whitespace or a return character. If ofs already sits on one,
		/// exactly that character is taken, so each call moves forward; for "ab cd" from 0 it
		/// yields "ab", then " ", then "cd".
		/// </summary>
		private string FetchWord(string s, ref int ofs)
		{
			int num = ofs;
			int length = s.Length;
			while (num < length)
			{
				char ch = s[num];
				if (char.IsWhiteSpace(ch) || FontCache.IsReturn(ch))
				{
					break;
				}
				num++;
			}
			if (ofs == num)
			{
				num++;
			}
			string str = s.Substring(ofs, num - ofs);
			ofs = num;
			return str;
		}

		/// <summary>
		/// Splits into words and single separator characters in order; an empty string gives an
		/// empty list.
		/// </summary>
		private System.Collections.Generic.List<string> GetWords(string s)
		{
			System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
			int ofs = 0;
			while (ofs < s.Length)
			{
				string item = this.FetchWord(s, ref ofs);
				list.Add(item);
			}
			return list;
		}

		/// <summary>
		/// Copies type, link and font from current, including FontSettings through its non-public
		/// Assign method found by reflection. The bounds take r's size: the first block sits at r,
		/// a block on the last block's line goes to its right, and a new line starts at r.X below
		/// the last block.
		/// </summary>
		private StringBlock AddStringBlockSoft(StringInfo info, string word, Rectangle r, int lineNumber, StringBlock current)
		{
			StringBlock item = new StringBlock();
			item.Text = word;
			item.LineNumber = lineNumber;
			item.Type = current.Type;
			item.Link = current.Link;
			item.SetFontInfo(current.Font, current.FontHeight, current.FontAscentHeight);
			((object)item.FontSettings).GetType().GetMethod("Assign", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke((object)item.FontSettings, new object[] { current.FontSettings });

			Rectangle rectangle = r;
			if (info.BlocksBounds.Count > 0)
			{
				Rectangle lastRect = info.BlocksBounds[info.BlocksBounds.Count - 1];
				if (info.Blocks[info.Blocks.Count - 1].LineNumber != item.LineNumber)
					rectangle = new Rectangle(r.X, lastRect.Bottom, r.Width, r.Height);
				else
					rectangle = new Rectangle(lastRect.Right, lastRect.Y, r.Width, r.Height);
			}
			info.Blocks.Add(item);
			info.BlocksBounds.Add(rectangle);
			return item;
		}

		private Size GetSize(Graphics g, string word, Font f)
		{
			// Measures with the appearance's string format, so the size matches how the text is
			// drawn.
			return XPaint.Graphics.CalcTextSizeInt(g, word, f, this.Appearance.GetStringFormat(), 0);
		}

		private StringInfo Calc(Graphics g, Rectangle r)
		{
			return StringPainter.Default.Calculate(g, this.Appearance
				, this.Appearance.GetTextOptions(),this.DisplayText, r
				, null, this.GetHtmlContext());
		}

		public StringInfo CalcHtmlInfoHacked(DevExpress.XtraEditors.Drawing.ControlGraphicsInfoArgs info)
		{
			StringPainter sp = StringPainter.Default;
			Rectangle mr = this.MaskBoxRect;
			// A full layout runs only when nothing is cached or the display text changed;
			// otherwise the cached layout is moved to the current mask box. Colors are refreshed
			// on every call.
			if (this.StringInfo == null || this.StringInfo.SourceString != this.DisplayText)
				this.StringInfo = this.Calc(info.Graphics, mr);
			else
				sp.UpdateLocation(this.StringInfo, mr);
			this.StringInfo.UpdateAppearanceColors(info.ViewInfo.PaintAppearance);
			return this.StringInfo;
		}

		public string GetHyperLink(Point pt)
		{
			string srt = null;
			// Returns null until a layout has been computed.
			if (StringInfo != null)
			{
				StringBlock linkByPoint = StringInfo.GetLinkByPoint(pt);
				srt = (linkByPoint != null) ? linkByPoint.Link : null;
			}
			return srt;
		}

		protected override Size CalcHtmlTextSize(GraphicsCache gInfo, string str, int width)
		{
			// Lays out with the given width and zero height, and returns the size of the resulting
			// bounds.
			return this.Calc(gInfo.Graphics, new Rectangle(0, 0, width, 0)).Bounds.Size;
		}

	}

	internal class RepositoryItemMemoEditHacked : RepositoryItemMemoEdit
	{
		public override BaseEditViewInfo CreateViewInfo()
		{
			return new MemoEditViewInfoHacked(this);
		}

		public override BaseEditPainter CreatePainter()
		{
			return new RepositoryItemMemoEditPainterHacked();
		}

		private class RepositoryItemMemoEditPainterHacked : MemoEditPainter
		{
			protected override void DrawText(ControlGraphicsInfoArgs info)
			{
				MemoEditViewInfoHacked vi = info.ViewInfo as MemoEditViewInfoHacked;
				// The HTML path needs this view info type and both drawing flags; anything else
				// falls back to the base drawing.
				if (vi != null && vi.AllowDrawText && vi.AllowHtmlString)
				{
					StringInfo si = vi.CalcHtmlInfoHacked(info);
					if (this.ShouldUpdateStringInfoAppearanceColors)
						si.UpdateAppearanceColors(vi.Appearance);
					StringPainter.Default.DrawString(info.Cache, si);
				}
				else
				{
					base.DrawText(info);
				}
			}
		}
	}

	internal class TextEditViewInfoHacked : TextEditViewInfo
	{
		public TextEditViewInfoHacked(RepositoryItem item) : base(item)
		{
		}

		public override bool AllowHtmlString
		{
			get
			{
				return GetAllowHtmlString(this.Item);
			}
		}

		public override bool AllowMaskBox
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Computes a new layout on each call, using graphics that are added for the calculation
		/// and released in the finally block even if it throws.
		/// </summary>
		public string GetHyperLinkHacked(Point pt)
		{
			string srt = null;
			if (AllowHtmlString)
			{
				Rectangle mr = this.MaskBoxRect;
				StringInfo si = null;
				this.GInfo.AddGraphics(null);
				try
				{
					si = StringPainter.Default.Calculate(this.GInfo.Graphics, this.Appearance, this.Appearance.GetTextOptions(), this.DisplayText, mr, null, this.GetHtmlContext());
				}
				finally
				{
					this.GInfo.ReleaseGraphics();
				}
				if (si != null)
				{
					StringBlock linkByPoint = si.GetLinkByPoint(pt);
					srt = (linkByPoint != null) ? linkByPoint.Link : null;
				}
			}
			return srt;
		}

		/// <summary>
		/// Explicit True or False on the item wins; any other value falls back to
		/// XPaint.DefaultAllowHtmlDraw.
		/// </summary>
		public static bool GetAllowHtmlString(RepositoryItem item)
		{
			if (item.AllowHtmlDraw == DefaultBoolean.True)
				return true;
			if (item.AllowHtmlDraw == DefaultBoolean.False)
				return false;
			return XPaint.DefaultAllowHtmlDraw;
		}
	}

	internal class RepositoryItemTextEditHacked : RepositoryItemTextEdit
	{
		public override BaseEditViewInfo CreateViewInfo()
		{
			return new TextEditViewInfoHacked(this);
		}
	}
}
