/*
 * A keyboard options page for browsing commands, viewing their shortcuts in the scheme picked in
 * cbScheme, recording one- or two-chord key sequences, assigning or removing them, and resetting
 * all schemes. The constructor fills the scheme, context and command data once, and LoadToControls
 * then fills the command list. Events cascade from there: a command selection runs
 * DisplayShortcuts, and keys pressed in edKeys set activeshortcuts/tempshortcuts, which rewrite
 * edKeys text, whose TextChanged runs the conflict lookup in UpdateUsedBy. Edits go straight to
 * scheme objects and are tracked in `modified`, and btReset.Tag records that a reset happened.
 * ApplyChanges and DiscardChanges use both to decide which schemes to save, load or unload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Devart.Common;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using Devart.Shell.OptionPages;
using DevExpress.XtraEditors;

namespace Ba
{
	/// <summary>
	/// Registers the page under the environment options with its id, order, category,
	/// resource-backed name and feature.
	/// </summary>
	[OptionPage(Id = "EnvKeyboard", Order = 10, Category = "Environment", Name = "OptionsForm_Keyboard", Resource = typeof(ShellSR), Feature = "Shortcuts")]
	[EnvironmentOptionPageCategory()]
	class OptionsShortcutsPage : BaseOptionsControl
	{
		/// <summary>
		/// Schemes edited on this page since the last apply or discard. ModifyScheme checks
		/// Contains first, so each scheme appears at most once.
		/// </summary>
		private ArrayList modified = new ArrayList();

		#region Editor stuff

		public OptionsShortcutsPage()
		{
			// Captured before the Prepare calls because PrepareSchemes and PrepareContexts read
			// the manager.
			shortcutManager = ServiceManager.Shortcuts;
			InitializeComponent();
			PrepareTexts();
			PrepareSchemes();
			PrepareContexts();
			PrepareCommands();
			// These stay disabled until a command with shortcuts is selected or keys are typed
			// into edKeys.
			btRemove.Enabled = false;
			btAssign.Enabled = false;
			cbShortcuts.Enabled = false;
			cbCommands.Enabled = false;
		}

		private System.ComponentModel.Container components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Properties
		public override string HelpKeyword
		{
			get { return CommonHelpKeywords.OptionsEnvironmentKeyboard; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Method that applies changes to Editor's options.
		/// </summary>
		public override void ApplyChanges()
		{
			// If reset shortcuts scheme was pressed we need to save all of the schemes.
			bool resetShortcuts = btReset.Tag != null;

			// Edited schemes get Save(false). Unedited ones get Save(true) only if a reset
			// happened and they are not external, or if they do not exist yet. Example: after
			// Reset, an unedited external scheme is skipped unless Exists returns false.
			foreach (ShortcutScheme scheme in shortcutManager.Schemes)
			{
				if (modified.Contains(scheme))
					scheme.Save(false);
				else if ((resetShortcuts && !scheme.IsExternal()) || !scheme.Exists())
					scheme.Save(true);
			}
			modified.Clear();

			// Every scheme except the one chosen in the combo is unloaded.
			foreach (ShortcutScheme scheme in shortcutManager.Schemes)
			{
				if (scheme != activeScheme)
					scheme.Unload();
			}

			// Assigning ActiveScheme switches the manager's scheme. When the choice is unchanged
			// there is no switch, so each context gets EnsureUpdateActive instead.
			if (shortcutManager.ActiveScheme != activeScheme)
			{
				shortcutManager.ActiveScheme = activeScheme;
			}
			else
			{
				foreach (ShortcutContext context in shortcutManager.Contexts)
					context.EnsureUpdateActive();
			}
		}

		public override void DiscardChanges()
		{
			// The loop runs only after a reset or when the manager's active scheme was edited. It
			// calls Load(false) on that scheme and unloads every other one, edited or not.
			if (btReset.Tag != null || modified.Contains(shortcutManager.ActiveScheme))
			{
				foreach (ShortcutScheme scheme in shortcutManager.Schemes)
				{
					if (shortcutManager.ActiveScheme == scheme)
						scheme.Load(false);
					else
						scheme.Unload();
				}
			}
			modified.Clear();
		}

		/// <summary>
		/// Processes a dialog key.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Enter in the key box is consumed by returning true, and it assigns the shortcut like
			// the Assign button when a first chord is recorded.
			if (ActiveControl == edKeys && keyData == Keys.Return)
			{
				if (keyData == Keys.Return && activeshortcuts != Shortcut.None)
				{
					btAssign_Click(null, EventArgs.Empty);
				}
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		public override void LoadToControls()
		{
			// Selecting context 0 gives UpdateUsedBy and btAssign_Click a context to read.
			FilterCommands();
			cbContexts.SelectedIndex = 0;
		}

		#endregion

		#region Implementation

		IShortcutManager shortcutManager;
		/// <summary>
		/// Scheme chosen in cbScheme, which can differ from shortcutManager.ActiveScheme until
		/// ApplyChanges assigns it. Every lookup and edit on the page goes through this one.
		/// </summary>
		IShortcutScheme activeScheme;
		/// <summary>
		/// Commands with a non-empty category, keyed and sorted by display text plus group.
		/// </summary>
		SortedList filteredCommands;
		/// <summary>
		/// First chord being recorded in edKeys, or Shortcut.None.
		/// </summary>
		Shortcut activeshortcuts;
		/// <summary>
		/// Second chord of a two-chord sequence, set only while activeshortcuts already holds a
		/// chord.
		/// </summary>
		Shortcut tempshortcuts;

		private void PrepareSchemes()
		{
			// activeScheme is set before the combo selection below, so
			// cbScheme_SelectedValueChanged finds them equal and returns early.
			activeScheme = shortcutManager.ActiveScheme;
			// SortedList orders the combo by display name. Two schemes with the same display name
			// would make Add throw.
			SortedList displayNames = new SortedList();
			foreach (IShortcutScheme scheme in shortcutManager.Schemes)
			{
				displayNames.Add(scheme.DisplayName, scheme);
			}
			cbScheme.Properties.Items.Clear();
			foreach (IShortcutScheme scheme in displayNames.Values)
				cbScheme.Properties.Items.Add(scheme);
			cbScheme.SelectedItem = activeScheme;
			// Choosing is only possible when there is more than one scheme.
			cbScheme.Enabled = cbScheme.Properties.Items.Count > 1;
		}

		private void PrepareContexts()
		{
			cbContexts.Properties.Items.Clear();
			foreach (IShortcutContext context in shortcutManager.Contexts)
			{
				cbContexts.Properties.Items.Add(context);
			}
		}

		private void PrepareCommands()
		{
			filteredCommands = new SortedList();
			// Commands without a category are skipped, as is a command whose single control is a
			// MenuCommand. A command with zero, several or non-menu controls is kept. The group
			// suffix lets same-named commands in different groups coexist.
			foreach (ICommand command in ((CommandService)ServiceManager.Commands).EnumerateCommands())
			{
				if (command.Category != null && command.Category.Length > 0)
				{
					if (command.Controls.Count != 1 || !(command.Controls[0] is MenuCommand))
					{
						filteredCommands.Add(command.ToString() + command.Group, command);
					}
				}
			}
		}

		private void FilterCommands()
		{
			string filter = edFindString.Text;
			lbxCommandList.BeginUpdate();
			lbxCommandList.Items.Clear();
			foreach (ICommand command in filteredCommands.Values)
			{
				// Case-insensitive substring match through ToUpper on both sides. A blank or
				// whitespace-only filter shows everything. Example: "sav" matches "Save All".
				if (filter.Trim() == string.Empty || command.ToString().ToUpper().IndexOf(filter.ToUpper()) > -1)
				{
					lbxCommandList.Items.Add(command);
				}
			}
			if (lbxCommandList.Items.Count > 0)
			{
				// Selecting the first match lets the list's selection handler refresh the shortcut
				// combo. With no matches that combo is cleared here instead.
				lbxCommandList.SelectedItem = lbxCommandList.Items[0];
			}
			else
			{
				cbShortcuts.Properties.Items.Clear();
				cbShortcuts.Text = string.Empty;
			}
			lbxCommandList.EndUpdate();
		}

		private void DisplayShortcuts()
		{
			if (activeScheme == null)
				return;
			// The combo is cleared and Remove disabled first, so every early return leaves them
			// empty and inactive.
			cbShortcuts.Properties.Items.Clear();
			cbShortcuts.Text = string.Empty;

			btRemove.Enabled = false;
			cbShortcuts.Enabled = false;

			ICommand command = (ICommand)lbxCommandList.SelectedItem;
			if (command == null)
				return;

			List<IShortcutTableEntry> shortcuts = GetAllShortcuts(command);

			if (shortcuts.Count == 0)
				return;

			cbShortcuts.Properties.Items.AddRange(shortcuts);
			// The first shortcut is preselected, and Remove is enabled only when at least one
			// exists.
			cbShortcuts.SelectedItem = shortcuts[0];
			btRemove.Enabled = true;
			cbShortcuts.Enabled = true;
		}

		private List<IShortcutTableEntry> GetAllShortcuts(ICommand command)
		{
			List<IShortcutTableEntry> shortcuts = new List<IShortcutTableEntry>();
			foreach (IShortcutContext context in shortcutManager.Contexts)
			{
				// Tables are looked up by context name, contexts without a table are skipped, and
				// entries match by reference to the command object.
				IShortcutTable shortcutTable = activeScheme.ShortcutTables[context.Name];
				if (shortcutTable != null)
				{
					foreach (IShortcutTableEntry shortcut in shortcutTable)
					{
						if (shortcut.Command == command)
							shortcuts.Add(shortcut);
					}
				}
			}
			return shortcuts;
		}

		private void UpdateShortcutKeys()
		{
			string shortcut = string.Empty;
			// The text is the first chord, then ", " and the second chord when one is recorded.
			if (activeshortcuts != Shortcut.None)
			{
				shortcut = OptUtils.ShortcutToString((Keys)activeshortcuts, true);
			}
			if (tempshortcuts != Shortcut.None)
			{
				shortcut += ", " + OptUtils.ShortcutToString((Keys)tempshortcuts, true);
			}
			// Writing only on a real change keeps TextChanged, and so UpdateUsedBy, from firing
			// needlessly. The caret is then moved to the end.
			if (edKeys.Text != shortcut)
			{
				edKeys.Text = shortcut;
				edKeys.SelectionStart = edKeys.Text.Length;
			}
		}

		private void UpdateUsedBy()
		{
			// Assign is enabled whenever any chord text is shown.
			btAssign.Enabled = (edKeys.Text != string.Empty);

			cbCommands.Properties.Items.Clear();
			cbCommands.Text = string.Empty;
			cbCommands.Enabled = false;

			bool haveSelected = false;
			const string FormatString = "{0} ({1})";

			if (edKeys.Text != string.Empty && activeScheme != null)
			{
				// Each conflicting entry is listed as command text with the entry text in
				// parentheses. An entry in the context chosen in cbContexts becomes the selection,
				// and if several match the last one wins.
				foreach (IShortcutTableEntry commandShortcut in activeScheme.GetConflicts(activeshortcuts, tempshortcuts))
				{
					int index = cbCommands.Properties.Items.Add(string.Format(System.Globalization.CultureInfo.CurrentCulture, FormatString, commandShortcut.Command.ToString(), commandShortcut.ToString()));
					if (cbContexts.SelectedItem != null && commandShortcut.Table.ContextName == ((IShortcutContext)cbContexts.SelectedItem).Name)
					{
						cbCommands.SelectedIndex = index;
						haveSelected = true;
					}
				}

				// Without a match in the chosen context, the first conflict is selected.
				if (!haveSelected && cbCommands.Properties.Items.Count > 0)
				{
					cbCommands.SelectedIndex = 0;
				}

				if (cbCommands.SelectedIndex < 0)
					cbCommands.SelectedIndex = 0;

				if (cbCommands.Properties.Items.Count > 0)
				{
					cbCommands.Enabled = true;
				}
			}
		}

		private void ModifyScheme(IShortcutScheme scheme)
		{
			if (!modified.Contains(scheme))
				modified.Add(scheme);
		}

		private bool IsKeySupported(KeyEventArgs args)
		{
			// Function keys F1 through F24 qualify with any modifiers.
			if ((args.KeyCode >= Keys.F1) && (args.KeyCode <= Keys.F24))
			{
				return true;
			}

			if (args.KeyCode == Keys.Tab)
			{
				// Tab is accepted only with Control and without Shift or Alt.
				if ((args.Modifiers == Keys.None) || ((args.Modifiers & Keys.Shift) == Keys.Shift) || ((args.Modifiers & Keys.Alt) == Keys.Alt))
					return false;
				return true;
			}

			if (args.KeyCode == Keys.Delete)
				return true;

			if (  args.KeyCode == Keys.Home || args.KeyCode == Keys.End || args.KeyCode == Keys.Insert || 
				args.KeyCode == Keys.Prior || args.KeyCode == Keys.Next || args.KeyCode == Keys.Down ||
				args.KeyCode == Keys.Space || args.KeyCode == Keys.Enter || args.KeyCode == Keys.Back ||
				args.KeyCode == Keys.Left || args.KeyCode == Keys.Right || args.KeyCode == Keys.Up ||
				args.KeyCode == Keys.Cancel || args.KeyCode == Keys.OemPeriod || args.KeyCode == Keys.OemQuotes ||
				args.KeyCode == Keys.OemSemicolon || args.KeyCode == Keys.Oemcomma || args.KeyCode == Keys.Oemtilde ||
				args.KeyCode == Keys.OemMinus || args.KeyCode == Keys.OemBackslash || args.KeyCode == Keys.OemQuestion || 
				args.KeyCode == Keys.OemPipe || args.KeyCode == Keys.OemOpenBrackets || args.KeyCode == Keys.OemCloseBrackets)
			{
				// Navigation, editing and punctuation keys need at least one modifier.
				return args.Modifiers != Keys.None;
			}

			if ((args.KeyCode >= Keys.D0) && (args.KeyCode <= Keys.Z))
			{
				// Key codes D0 through Z need Control or Alt as a first chord, since bare or
				// Shift-only would be typing. As the second chord any modifier state is accepted,
				// so Ctrl+K then plain C works.
				if (activeshortcuts == Shortcut.None)
				{
					if (args.Modifiers == Keys.None || (args.Modifiers & (Keys.Shift | Keys.Control | Keys.Alt)) == Keys.Shift)
						return false;
				}
				return true;
			}

			return false;
		}

		protected override bool ProcessKeyPreview(ref Message m)
		{
			bool result = base.ProcessKeyPreview(ref m);
			// When F1 goes down in edKeys, queued WM_HELP messages are removed, so no help request
			// is dispatched for a key being recorded.
			if (m.Msg == 0x100 /*wm_keydown*/ && m.WParam.ToInt32() == 112 /*vk_f1*/ && edKeys.Focused)
			{
				NativeMethods.Message message = new NativeMethods.Message();
				while (UnsafeNativeMethods.PeekMessage(ref message, 0, 0x4d /*wm_help*/, 0x4d /*wm_help*/, 1 /*pm_remove*/))
				{
				}
			}
			return result;
		}

		protected override bool ProcessDialogChar(char charCode)
		{
			// Characters are swallowed while edKeys has focus so that typing there does not
			// activate a control mnemonic.
			if (edKeys.Focused)
				return true;
			return base.ProcessDialogChar(charCode);
		}
		#endregion 
		private TableLayoutPanel layoutPanel;
		private LabelControl lbSchemeText;
		private ComboBoxEdit cbScheme;
		private SimpleButton btReset;
		private LabelControl lbCommandSearch;
		private TextEdit edFindString;
		private SimpleButton btShowTable;
		private ListBoxControl lbxCommandList;
		private LabelControl lbSelected;
		private ComboBoxEdit cbShortcuts;
		private SimpleButton btRemove;
		private LabelControl lbContext;
		private LabelControl lbShortCut;
		private ComboBoxEdit cbContexts;
		private TextEdit edKeys;
		private SimpleButton btAssign;
		private LabelControl lbUsedBy;
		private ComboBoxEdit cbCommands;
		/// <summary>
		/// Lays out an eleven-row, three-column table with two equal percentage columns and an
		/// autosized button column. It also wires the event handlers, so the handlers can already
		/// fire during the constructor's Prepare calls.
		/// </summary>
		private void InitializeComponent()
		{
			layoutPanel = new TableLayoutPanel();
			lbSchemeText = new LabelControl();
			this.cbScheme = new ComboBoxEdit();
			this.btReset = new SimpleButton();
			this.lbCommandSearch = new LabelControl();
			this.edFindString = new TextEdit();
			this.btShowTable = new SimpleButton();
			this.lbxCommandList = new ListBoxControl();
			this.lbSelected = new LabelControl();
			this.cbShortcuts = new ComboBoxEdit();
			this.btRemove = new SimpleButton();
			this.lbContext = new LabelControl();
			this.lbShortCut = new LabelControl();
			this.cbContexts = new ComboBoxEdit();
			this.edKeys = new TextEdit();
			this.btAssign = new SimpleButton();
			this.lbUsedBy = new LabelControl();
			this.cbCommands = new ComboBoxEdit();
			layoutPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)this.cbScheme).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.cbScheme.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.edFindString).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.edFindString.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.lbxCommandList).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.cbShortcuts).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.cbShortcuts.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.cbContexts).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.cbContexts.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.edKeys).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.edKeys.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.cbCommands).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.cbCommands.Properties).BeginInit();
			this.SuspendLayout();
			// 
			// layoutPanel
			// 
			layoutPanel.ColumnCount = 3;
			layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			layoutPanel.ColumnStyles.Add(new ColumnStyle());
			layoutPanel.Controls.Add(this.lbSchemeText, 0, 0);
			layoutPanel.Controls.Add(this.cbScheme, 0, 1);
			layoutPanel.Controls.Add(this.btReset, 2, 1);
			layoutPanel.Controls.Add(this.lbCommandSearch, 0, 2);
			layoutPanel.Controls.Add(this.edFindString, 0, 3);
			layoutPanel.Controls.Add(this.btShowTable, 2, 3);
			layoutPanel.Controls.Add(this.lbxCommandList, 0, 4);
			layoutPanel.Controls.Add(this.lbSelected, 0, 5);
			layoutPanel.Controls.Add(this.cbShortcuts, 0, 6);
			layoutPanel.Controls.Add(this.btRemove, 2, 6);
			layoutPanel.Controls.Add(this.lbContext, 0, 7);
			layoutPanel.Controls.Add(this.lbShortCut, 1, 7);
			layoutPanel.Controls.Add(this.cbContexts, 0, 8);
			layoutPanel.Controls.Add(this.edKeys, 1, 8);
			layoutPanel.Controls.Add(this.btAssign, 2, 8);
			layoutPanel.Controls.Add(this.lbUsedBy, 0, 9);
			layoutPanel.Controls.Add(this.cbCommands, 0, 10);
			layoutPanel.Dock = DockStyle.Fill;
			layoutPanel.Location = new System.Drawing.Point(0, 0);
			layoutPanel.Margin = new Padding(0);
			layoutPanel.Name = "layoutPanel";
			layoutPanel.RowCount = 11;
			layoutPanel.RowStyles.Add(new RowStyle());
			layoutPanel.RowStyles.Add(new RowStyle());
			layoutPanel.RowStyles.Add(new RowStyle());
			layoutPanel.RowStyles.Add(new RowStyle());
			layoutPanel.RowStyles.Add(new RowStyle());
			layoutPanel.RowStyles.Add(new RowStyle());
			layoutPanel.RowStyles.Add(new RowStyle());
			layoutPanel.RowStyles.Add(new RowStyle());
			layoutPanel.RowStyles.Add(new RowStyle());
			layoutPanel.RowStyles.Add(new RowStyle());
			layoutPanel.RowStyles.Add(new RowStyle());
			layoutPanel.Size = new System.Drawing.Size(544, 409);
			layoutPanel.TabIndex = 0;
			// 
			// lbSchemeText
			// 
			lbSchemeText.AutoSizeMode = LabelAutoSizeMode.Horizontal;
			layoutPanel.SetColumnSpan(this.lbSchemeText, 3);
			this.lbSchemeText.Location = new System.Drawing.Point(0, 2);
			this.lbSchemeText.Margin = new Padding(0, 2, 2, 4);
			this.lbSchemeText.Name = "lbSchemeText";
			this.lbSchemeText.Size = new System.Drawing.Size(274, 13);
			this.lbSchemeText.TabIndex = 0;
			this.lbSchemeText.Text = "Apply the following additional keyboard &mapping scheme:";
			//
			// cbScheme
			//
			this.cbScheme.Anchor = (AnchorStyles)(AnchorStyles.Left | AnchorStyles.Right);
			layoutPanel.SetColumnSpan(this.cbScheme, 2);
			this.cbScheme.Location = new System.Drawing.Point(0, 20);
			this.cbScheme.Margin = new Padding(0);
			this.cbScheme.Name = "cbScheme";
			this.cbScheme.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbScheme.Properties.DropDownRows = 8;
			this.cbScheme.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.cbScheme.Size = new System.Drawing.Size(464, 20);
			this.cbScheme.TabIndex = 1;
			this.cbScheme.SelectedValueChanged += new EventHandler(cbScheme_SelectedValueChanged);
			// 
			// btReset
			// 
			this.btReset.Location = new System.Drawing.Point(468, 19);
			this.btReset.Margin = new Padding(4, 0, 0, 0);
			this.btReset.Name = "btReset";
			this.btReset.Size = new System.Drawing.Size(75, 23);
			this.btReset.TabIndex = 2;
			this.btReset.Text = "R&eset";
			this.btReset.Click += new EventHandler(btReset_Click);
			//
			// lbCommandSearch
			//
			lbCommandSearch.AutoSizeMode = LabelAutoSizeMode.Horizontal;
			layoutPanel.SetColumnSpan(this.lbCommandSearch, 3);
			this.lbCommandSearch.Location = new System.Drawing.Point(0, 50);
			this.lbCommandSearch.Margin = new Padding(0, 8, 2, 4);
			this.lbCommandSearch.Name = "lbCommandSearch";
			this.lbCommandSearch.Size = new System.Drawing.Size(135, 13);
			this.lbCommandSearch.TabIndex = 3;
			this.lbCommandSearch.Text = "Show &commands containing:";
			//
			// edFindString
			//
			this.edFindString.Anchor = (AnchorStyles)(AnchorStyles.Left | AnchorStyles.Right);
			layoutPanel.SetColumnSpan(this.edFindString, 2);
			this.edFindString.Location = new System.Drawing.Point(0, 68);
			this.edFindString.Margin = new Padding(0);
			this.edFindString.Name = "edFindString";
			this.edFindString.Size = new System.Drawing.Size(464, 20);
			this.edFindString.TabIndex = 4;
			this.edFindString.TextChanged += new EventHandler(edFindString_TextChanged);
			// 
			// btShowTable
			// 
			this.btShowTable.Location = new System.Drawing.Point(468, 67);
			this.btShowTable.Margin = new Padding(4, 0, 0, 0);
			this.btShowTable.Name = "btShowTable";
			this.btShowTable.Size = new System.Drawing.Size(75, 23);
			this.btShowTable.TabIndex = 5;
			this.btShowTable.Text = "&Show Table";
			this.btShowTable.Click += new EventHandler(btShowTable_Click);
			//
			// lbxCommandList
			//
			this.lbxCommandList.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			layoutPanel.SetColumnSpan(this.lbxCommandList, 3);
			this.lbxCommandList.Cursor = Cursors.Default;
			this.lbxCommandList.Location = new System.Drawing.Point(0, 98);
			this.lbxCommandList.Margin = new Padding(0, 8, 0, 0);
			this.lbxCommandList.Name = "lbxCommandList";
			this.lbxCommandList.Size = new System.Drawing.Size(544, 94);
			this.lbxCommandList.TabIndex = 6;
			this.lbxCommandList.SelectedValueChanged += new EventHandler(lbxCommandList_SelectedValueChanged);
			//
			// lbSelected
			//
			lbSelected.AutoSizeMode = LabelAutoSizeMode.Horizontal;
			layoutPanel.SetColumnSpan(this.lbSelected, 3);
			this.lbSelected.Location = new System.Drawing.Point(0, 200);
			this.lbSelected.Margin = new Padding(0, 8, 2, 4);
			this.lbSelected.Name = "lbSelected";
			this.lbSelected.Size = new System.Drawing.Size(158, 13);
			this.lbSelected.TabIndex = 7;
			this.lbSelected.Text = "Shor&tcuts for selected command:";
			//
			// cbShortcuts
			//
			this.cbShortcuts.Anchor = (AnchorStyles)(AnchorStyles.Left | AnchorStyles.Right);
			layoutPanel.SetColumnSpan(this.cbShortcuts, 2);
			this.cbShortcuts.Location = new System.Drawing.Point(0, 218);
			this.cbShortcuts.Margin = new Padding(0);
			this.cbShortcuts.Name = "cbShortcuts";
			this.cbShortcuts.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbShortcuts.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.cbShortcuts.Size = new System.Drawing.Size(464, 20);
			this.cbShortcuts.TabIndex = 8;
			// 
			// btRemove
			// 
			this.btRemove.Location = new System.Drawing.Point(468, 217);
			this.btRemove.Margin = new Padding(4, 0, 0, 0);
			this.btRemove.Name = "btRemove";
			this.btRemove.Size = new System.Drawing.Size(75, 23);
			this.btRemove.TabIndex = 9;
			this.btRemove.Text = "&Remove";
			this.btRemove.Click += new EventHandler(btRemove_Click);
			//
			// lbContext
			//
			this.lbContext.AutoSizeMode = LabelAutoSizeMode.Horizontal;
			this.lbContext.Location = new System.Drawing.Point(0, 248);
			this.lbContext.Margin = new Padding(0, 8, 2, 4);
			this.lbContext.Name = "lbContext";
			this.lbContext.Size = new System.Drawing.Size(99, 13);
			this.lbContext.TabIndex = 10;
			this.lbContext.Text = "Use &new shortcut in:";
			//
			// lbShortCut
			//
			this.lbShortCut.AutoSizeMode = LabelAutoSizeMode.Horizontal;
			this.lbShortCut.Location = new System.Drawing.Point(234, 248);
			this.lbShortCut.Margin = new Padding(2, 8, 2, 4);
			this.lbShortCut.Name = "lbShortCut";
			this.lbShortCut.Size = new System.Drawing.Size(98, 13);
			this.lbShortCut.TabIndex = 12;
			this.lbShortCut.Text = "&Press shortcut keys:";
			//
			// cbContexts
			//
			this.cbContexts.Anchor = (AnchorStyles)(AnchorStyles.Left | AnchorStyles.Right);
			this.cbContexts.Location = new System.Drawing.Point(0, 266);
			this.cbContexts.Margin = new Padding(0, 0, 2, 0);
			this.cbContexts.Name = "cbContexts";
			this.cbContexts.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbContexts.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.cbContexts.Size = new System.Drawing.Size(230, 20);
			this.cbContexts.TabIndex = 11;
			// 
			// edKeys
			//
			this.edKeys.Anchor = (AnchorStyles)(AnchorStyles.Left | AnchorStyles.Right);
			this.edKeys.Location = new System.Drawing.Point(234, 266);
			this.edKeys.Margin = new Padding(2, 0, 0, 0);
			this.edKeys.Name = "edKeys";
			this.edKeys.Size = new System.Drawing.Size(230, 20);
			this.edKeys.TabIndex = 13;
			this.edKeys.TextChanged += new EventHandler(edKeys_TextChanged);
			this.edKeys.KeyDown += new KeyEventHandler(edKeys_KeyDown);
			this.edKeys.KeyPress += new KeyPressEventHandler(edKeys_KeyPress);
			// 
			// btAssign
			// 
			this.btAssign.Location = new System.Drawing.Point(468, 265);
			this.btAssign.Margin = new Padding(4, 0, 0, 0);
			this.btAssign.Name = "btAssign";
			this.btAssign.Size = new System.Drawing.Size(75, 23);
			this.btAssign.TabIndex = 14;
			this.btAssign.Text = "A&ssign";
			this.btAssign.Click += new EventHandler(btAssign_Click);
			//
			// lbUsedBy
			//
			lbUsedBy.AutoSizeMode = LabelAutoSizeMode.Horizontal;
			layoutPanel.SetColumnSpan(this.lbUsedBy, 3);
			this.lbUsedBy.Location = new System.Drawing.Point(0, 296);
			this.lbUsedBy.Margin = new Padding(0, 8, 2, 4);
			this.lbUsedBy.Name = "lbUsedBy";
			this.lbUsedBy.Size = new System.Drawing.Size(132, 13);
			this.lbUsedBy.TabIndex = 15;
			this.lbUsedBy.Text = "Shortcut c&urrently used by:";
			//
			// cbCommands
			//
			this.cbCommands.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			layoutPanel.SetColumnSpan(this.cbCommands, 3);
			this.cbCommands.Location = new System.Drawing.Point(0, 313);
			this.cbCommands.Margin = new Padding(0);
			this.cbCommands.Name = "cbCommands";
			this.cbCommands.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbCommands.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.cbCommands.Size = new System.Drawing.Size(544, 20);
			this.cbCommands.TabIndex = 16;
			//
			// OptionsShortcutsPage
			//
			this.Controls.Add(layoutPanel);
			this.Name = "EnvShortcutOptionsPage";
			this.Size = new System.Drawing.Size(544, 409);
			layoutPanel.ResumeLayout(false);
			layoutPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)this.cbScheme.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)this.cbScheme).EndInit();
			((System.ComponentModel.ISupportInitialize)this.edFindString.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)this.edFindString).EndInit();
			((System.ComponentModel.ISupportInitialize)this.lbxCommandList).EndInit();
			((System.ComponentModel.ISupportInitialize)this.cbShortcuts.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)this.cbShortcuts).EndInit();
			((System.ComponentModel.ISupportInitialize)this.cbContexts.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)this.cbContexts).EndInit();
			((System.ComponentModel.ISupportInitialize)this.edKeys.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)this.edKeys).EndInit();
			((System.ComponentModel.ISupportInitialize)this.cbCommands.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)this.cbCommands).EndInit();
			this.ResumeLayout(false);
		}
		/// <summary>
		/// Replaces the designer captions with resource strings. It must run after
		/// InitializeComponent has created the labels and buttons.
		/// </summary>
		private void PrepareTexts()
		{
			this.lbSchemeText.Text = Devart.Shell.ShellRes.EnvShortcutOptionsPage_lbSchemeText_Text;
			this.btReset.Text = Devart.Shell.ShellRes.EnvShortcutOptionsPage_btReset_Text;
			this.lbCommandSearch.Text = Devart.Shell.ShellRes.EnvShortcutOptionsPage_lbCommandSearch_Text;
			this.lbSelected.Text = Devart.Shell.ShellRes.EnvShortcutOptionsPage_lbSelected_Text;
			this.btRemove.Text = Devart.Shell.ShellRes.EnvShortcutOptionsPage_btRemove_Text;
			this.lbContext.Text = Devart.Shell.ShellRes.EnvShortcutOptionsPage_lbContext_Text;
			this.lbShortCut.Text = Devart.Shell.ShellRes.EnvShortcutOptionsPage_lbShortCut_Text;
			this.btAssign.Text = Devart.Shell.ShellRes.EnvShortcutOptionsPage_btAssign_Text;
			this.lbUsedBy.Text = Devart.Shell.ShellRes.EnvShortcutOptionsPage_lbUsedBy_Text;
			this.btShowTable.Text = Devart.Shell.ShellRes.EnvShortcutOptionsPage_btShowTable_Text;
		}  

		/// <summary>
		/// Re-filters the command list on every change of the search text.
		/// </summary>
		private void edFindString_TextChanged(object sender, EventArgs e)
		{
			FilterCommands();
		}
		
		private void lbxCommandList_SelectedValueChanged(object sender, EventArgs e)
		{
			DisplayShortcuts();
		}

		private void btRemove_Click(object sender, EventArgs e)
		{
			IShortcutTableEntry shortcut = (IShortcutTableEntry)cbShortcuts.SelectedItem;
			// The entry is removed by command name, group, context and both keys. The conflict
			// list is refreshed afterwards because the removed entry may have been listed there.
			activeScheme.RemoveCommandShortcut(shortcut.Command.Name, shortcut.Command.Group, shortcut.Table.ContextName, shortcut.FirstKey, shortcut.SecondKey);
			cbShortcuts.Properties.Items.Remove(shortcut);

			ModifyScheme(activeScheme);

			DisplayShortcuts();
			UpdateUsedBy();
		}

		private void btReset_Click(object sender, EventArgs e)
		{
			//Reset scheme
			if (ServiceManager.Messages.AskQuestion(null, ShellSR.ShortcutResetQuestion))
			{
				// Tag is a flag read by ApplyChanges, DiscardChanges and
				// cbScheme_SelectedValueChanged, and it is not cleared anywhere in this class.
				btReset.Tag = true;

				// Pending edits are dropped because every scheme is reloaded with Load(true) just
				// below.
				modified.Clear();

				foreach (IShortcutScheme scheme in shortcutManager.Schemes)
					scheme.Load(true);
				
				DisplayShortcuts();
				UpdateUsedBy();
				// The first scheme becomes the manager's active one at once. Selecting it in the
				// combo skips Load(false) in the change handler because Tag is now set.
				cbScheme.SelectedItem = (shortcutManager.ActiveScheme = shortcutManager.Schemes[0]);
			}
		}

		private void btShowTable_Click(object sender, EventArgs e)
		{
			OptionShortcutsEditorForm optionShortcutsEditor = new OptionShortcutsEditorForm();
			List<ShortcutsListItem> items = new List<ShortcutsListItem>();
			// Covers all categorized commands, not just those passing the search filter. A command
			// without shortcuts still gets one row with a null entry.
			foreach (Command command in filteredCommands.Values)
			{
				List<IShortcutTableEntry> shortcuts = GetAllShortcuts(command);
				if (shortcuts.Count > 0)
				{
					foreach (IShortcutTableEntry shortcut in shortcuts)
					{
						items.Add(new ShortcutsListItem(command.ToString(), shortcut));
					}
				}
				else
				{
					items.Add(new ShortcutsListItem(command.ToString(), null));
				}
			}

			// display all items
			optionShortcutsEditor.AddItems(activeScheme.DisplayName, items);
			// Shown modally, then disposed once closed.
			optionShortcutsEditor.ShowDialog();
			optionShortcutsEditor.Dispose();
		}

		private void btAssign_Click(object sender, EventArgs e)
		{
			ICommand command = (ICommand)lbxCommandList.SelectedItem;
			IShortcutContext context = (IShortcutContext)cbContexts.SelectedItem;
			// Assigning needs a selected command, a chosen scheme and at least one recorded chord.
			// The target context comes from cbContexts.
			if ((command != null) && (activeScheme != null))
			{
				if (activeshortcuts != Shortcut.None || tempshortcuts != Shortcut.None)
				{
					if (context.Name != null)
					{
						activeScheme.AssignCommandShortcut(command.Name, command.Group, context.Name, activeshortcuts, tempshortcuts);

						ModifyScheme(activeScheme);

						DisplayShortcuts();

						// The rebuilt list is searched for the entry whose keys equal the recorded
						// chords, and that entry is reselected.
						for (int i = 0; i < cbShortcuts.Properties.Items.Count; i++)
						{
							IShortcutTableEntry shortcut = (IShortcutTableEntry)cbShortcuts.Properties.Items[i];
							if (shortcut.FirstKey == activeshortcuts && shortcut.SecondKey == tempshortcuts)
							{
								cbShortcuts.SelectedIndex = i;
							}
						}

						// Clearing both chords empties edKeys, and its TextChanged then clears the
						// conflict list and disables Assign.
						activeshortcuts = Shortcut.None;
						tempshortcuts = Shortcut.None;	
						UpdateShortcutKeys();
					}
				}
			}
		}

		private void edKeys_KeyDown(object sender, KeyEventArgs e)
		{
			// Marking every key as handled keeps the editor from changing its own text, so only
			// UpdateShortcutKeys writes to it.
			e.Handled = true;
			if ((e.KeyCode == Keys.ControlKey) || (e.KeyCode == Keys.ShiftKey) ||
				(e.KeyCode == Keys.Menu) || (e.KeyCode == Keys.CapsLock))
			{
				return;
			}

			// Plain Backspace removes the second chord if present, otherwise the first.
			if (e.Modifiers == Keys.None && e.KeyCode == Keys.Back)
			{
				if (tempshortcuts != Shortcut.None)
				{
					tempshortcuts = Shortcut.None;
				}
				else
				{
					activeshortcuts = Shortcut.None;
				}	
			}
			else if (IsKeySupported(e))
			{
				// A supported key starts a fresh sequence when no chord or both chords are
				// recorded, and otherwise becomes the second chord. Example: Ctrl+K, Ctrl+C, then
				// Ctrl+D leaves Ctrl+D alone.
				if (activeshortcuts != Shortcut.None && tempshortcuts != Shortcut.None)
				{
					tempshortcuts = Shortcut.None;
					activeshortcuts = Shortcut.None;
				}

				if (activeshortcuts == Shortcut.None || tempshortcuts != Shortcut.None)
				{
					activeshortcuts = (Shortcut)e.KeyData;
					tempshortcuts = Shortcut.None;
				}
				else
				{
					tempshortcuts = (Shortcut)e.KeyData;
				}
			}
			else
			{
				// Unsupported keys leave the recorded chords and text untouched.
				return;
			}
			UpdateShortcutKeys();
		}

		private void edKeys_TextChanged(object sender, EventArgs e)
		{
			UpdateUsedBy();
		}

		private void edKeys_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Typed characters are swallowed as well, so they never reach the editor text.
			e.Handled = true;
		}
		#region OnChange events
		private void cbScheme_SelectedValueChanged(object sender, EventArgs e)
		{
			// An unchanged selection, as set by PrepareSchemes, does nothing.
			if (activeScheme == (IShortcutScheme)cbScheme.SelectedItem)
				return;

			activeScheme = (IShortcutScheme)cbScheme.SelectedItem;
			// A scheme with pending edits, or any scheme after a reset, is not reloaded, so those
			// in-memory changes survive switching between schemes. Shortcuts, contexts and
			// conflicts are then refreshed against the new scheme.
			if (!modified.Contains(activeScheme) && btReset.Tag == null)
				activeScheme.Load(false);

			DisplayShortcuts();
			PrepareContexts();
			UpdateUsedBy();
		}
		#endregion
	}
}
