/*
 * Implements the environment keyboard options page, where the user browses environment commands,
 * sees their shortcuts in a chosen keyboard scheme, captures a one- or two-keystroke chord, and
 * assigns or removes it per shortcut context. The constructor fills the scheme, context and
 * command sources, and LoadToControls builds the filtered command list whose selection drives the
 * shortcut combo. Edits go directly into scheme objects: SetFlags records each edited scheme, and
 * btReset.Tag marks that a reset happened. ApplyChanges and DiscardChanges read both to decide
 * which schemes to save, reload or unload. Keystrokes typed into edKeys are kept in firstKey and
 * secondKey, rendered as text, and each text change reruns the conflict lookup.
 */
using DevExpress.Utils;
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Globalization;
using Devart.Common;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using DevExpress.Utils.Internal;
using DevExpress.XtraTreeList.Drawing;
using System.Resources;

namespace Devart.Shell
{
  [OptionPage(Id = "EnvKeyboard", Order = 10, Category = "Environment", Name = "OptionsForm_Keyboard",
    Resource = typeof(ShellSR), Feature = "Shortcuts")]
  [EnvironmentOptionPageCategoryAttribute]
  internal class EnvShortcutOptionsPage : Devart.Shell.Controls.BaseOptionsControl
  {
    #region Private members
    /// <summary>
    /// Window message id that ProcessKeyPreview removes from the queue when F1 is pressed while
    /// edKeys has focus.
    /// </summary>
    private const uint WM_KEYF1 = 0x004D;

    /// <summary>
    /// Schemes edited on this page since the last apply or discard, without duplicates.
    /// ApplyChanges saves these with Save(false).
    /// </summary>
    private ArrayList selectedSchemelList = new ArrayList();
    private IShortcutManager shortcutManager;
    /// <summary>
    /// Scheme shown and edited on the page. It can differ from shortcutManager.ActiveScheme until
    /// ApplyChanges assigns it.
    /// </summary>
    private IShortcutScheme activeScheme;

    /// <summary>
    /// Commands keyed by their text plus Group, so the list is ordered by that key. Two commands
    /// with the same key would make SortedList.Add throw.
    /// </summary>
    private SortedList categoryCommands;
    /// <summary>
    /// Captured chord, with modifier bits included. Shortcut.None means the slot is empty, and
    /// secondKey is only ever set while firstKey is set.
    /// </summary>
    private Shortcut firstKey;
    private Shortcut secondKey;

			#endregion

			#region Controls

			private System.ComponentModel.Container components = null;
      private DevExpress.XtraEditors.LabelControl lbSchemeText;
      private System.Windows.Forms.TableLayoutPanel layoutPanel;
      private DevExpress.XtraEditors.LabelControl lbCommandSearch;
      private DevExpress.XtraEditors.LabelControl lbSelected;
      private DevExpress.XtraEditors.LabelControl lbContext;
      private DevExpress.XtraEditors.LabelControl lbShortCut;
      private DevExpress.XtraEditors.SimpleButton btReset;
      private DevExpress.XtraEditors.SimpleButton btShowTable;
      private DevExpress.XtraEditors.SimpleButton btRemove;
      private DevExpress.XtraEditors.SimpleButton btAssign;
      private DevExpress.XtraEditors.ComboBoxEdit cbScheme;
      private DevExpress.XtraEditors.TextEdit edFindString;
      private DevExpress.XtraEditors.ComboBoxEdit cbShortcuts;
      private DevExpress.XtraEditors.ComboBoxEdit cbContexts;
      private DevExpress.XtraEditors.TextEdit edKeys;
      private DevExpress.XtraEditors.ComboBoxEdit cbCommands;
      private DevExpress.XtraEditors.LabelControl lbUsedBy;
      private DevExpress.XtraEditors.ListBoxControl lbxCommandList;

      #endregion

      #region Cstr/Dstr

      /// <summary>
      /// shortcutManager must be set before the Fill methods run, because each of them reads it.
      /// </summary>
      public EnvShortcutOptionsPage()
      {
        shortcutManager = ServiceManager.Shortcuts;

        InitializeComponent();
        // Runs after InitializeComponent because it overwrites the text of controls created there.
        LoadResurces();

        FillSchemes();
        FillContexts();
        FillCommands();

        // Remove, Assign and the two combos stay disabled until a command has shortcuts or keys
        // have been typed.
        btRemove.Enabled = false;
        btAssign.Enabled = false;
        cbShortcuts.Enabled = false;
        cbCommands.Enabled = false;
      }

      #endregion

      #region Protected Methods

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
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
		
      #region Public members
      public override string HelpKeyword
      {
        get
        {
          return CommonHelpKeywords.OptionsEnvironmentKeyboard;
        }
      }
      public override void ApplyChanges()
      {
        // A non-null Tag means Reset was confirmed during this session.
        bool reset = (btReset.Tag != null);
        foreach (ShortcutScheme scheme in shortcutManager.Schemes)
        {
          // Edited schemes are saved with false. Any other scheme is saved with true when it is
          // not built in, or when a reset happened and it is not the built-in default. By &&
          // precedence, a built-in scheme that is not the default is saved only after a reset.
          if (selectedSchemelList.Contains(scheme))
            scheme.Save(false);
          else
          {
            if (reset && (!scheme.BuiltInDefault) || (!scheme.BuiltIn))
              scheme.Save(true);
          }
        }

        selectedSchemelList.Clear();
        // Every scheme except the one chosen on the page is unloaded once saving is done.
        foreach (ShortcutScheme scheme in shortcutManager.Schemes)
        {
          if (scheme != activeScheme)
            scheme.Unload();
        }

        // When the scheme did not change, each context is sent RoleChanged instead of the manager
        // being given a new active scheme.
        if (shortcutManager.ActiveScheme != activeScheme)
          shortcutManager.ActiveScheme = activeScheme;
        else
        {
          foreach (ShortcutContext context in shortcutManager.Contexts)
            context.RoleChanged();
        }
      }

      public override void DiscardChanges()
      {
        // Reloads only after a reset or an edit to the manager's active scheme: that scheme is
        // loaded again with false and the rest are unloaded.
        if ((btReset.Tag != null) || selectedSchemelList.Contains(shortcutManager.ActiveScheme))
        {
          foreach (ShortcutScheme scheme in shortcutManager.Schemes)
          {
            if (shortcutManager.ActiveScheme == scheme)
              scheme.Load(false);
            else
              scheme.Unload();
          }
        }
        selectedSchemelList.Clear();
      }

      protected override bool ProcessDialogKey(Keys keyData)
      {
        // Enter in edKeys is consumed rather than passed to base dialog handling. It assigns the
        // chord only when a first key has been captured.
        if ((ActiveControl == edKeys) && (keyData == Keys.Return))
        {
          if ((keyData == Keys.Return) && (firstKey != Shortcut.None))
            btAssign_Click(null, EventArgs.Empty);
          return true;
        }
        return base.ProcessDialogKey(keyData);
      }

      #endregion
      
      public override void LoadToControls()
      {
        FillCommandList();
        // Selects the first context, which is the default target for a new shortcut.
        cbContexts.SelectedIndex = 0;
      }

			#region Scheme

			private void FillSchemes()
      {
        // Set before SelectedItem below, so the SelectedValueChanged that follows sees no change
        // and returns early.
        activeScheme = shortcutManager.ActiveScheme;
        SortedList schemes = new SortedList();
        foreach (IShortcutScheme scheme in shortcutManager.Schemes)
          schemes.Add(scheme.DisplayName, scheme);
        cbScheme.Properties.Items.Clear();
        foreach (IShortcutScheme item in schemes.Values)
          cbScheme.Properties.Items.Add(item);
        
        cbScheme.SelectedItem = activeScheme;
        // With only one scheme there is nothing to choose, so the combo is disabled.
        cbScheme.Enabled = cbScheme.Properties.Items.Count > 1;
      }

			#endregion

			#region Contexts

			private void FillContexts()
      {
        cbContexts.Properties.Items.Clear();
        // Contexts keep the manager's order. This runs again on every scheme change.
        foreach (IShortcutContext context in shortcutManager.Contexts)
          cbContexts.Properties.Items.Add(context);
      }

			#endregion

			#region Commands

			private void FillCommands()
      {
        categoryCommands = new SortedList();
        // Create list of existing commands in section
        IEnumerable commandslist = ((CommandService)ServiceManager.Commands).GetEnvironmentCommands();
        foreach (ICommand command in commandslist)
        {
          // Commands with no category are left out, as are those whose only control is a
          // LabelControl.
          if (!String.IsNullOrEmpty(command.Category))
          {
            // Add command unless its only control is a label control
            if (((command.Controls.Count != 1) || !(command.Controls[0] is LabelControl)))
            {
              categoryCommands.Add(command.ToString() + command.Group, command);
            }
          }
        }
      }

			#endregion

			#region CommandList

			/// <summary>
			/// Rebuilds the list from categoryCommands using a case-insensitive substring match. A
			/// blank or whitespace-only filter shows every command, but a non-blank filter is
			/// compared untrimmed, so " save" needs the leading space.
			/// </summary>
			private void FillCommandList()
      {
        String findStr = edFindString.Text;

        lbxCommandList.BeginUpdate();
        lbxCommandList.Items.Clear();
        foreach (ICommand command in categoryCommands.Values)
        {
          if ((findStr.Trim() == String.Empty) ||
            (command.ToString().ToUpper().IndexOf(findStr.ToUpper()) > -1))
          {
            lbxCommandList.Items.Add(command);
          }
        }

        // Selecting the first item raises SelectedValueChanged, which refreshes the shortcut
        // combo. With no items no event fires, so the combo is cleared here instead.
        if (lbxCommandList.Items.Count > 0)
          lbxCommandList.SelectedItem = lbxCommandList.Items[0];
        else
        {
          cbShortcuts.Properties.Items.Clear();
          cbShortcuts.Text = String.Empty;
        }

        lbxCommandList.EndUpdate();
      }

			/// <summary>
			/// Clears the shortcut combo and disables Remove first. Both are re-enabled, with the
			/// first entry selected, only when the selected command has entries in activeScheme.
			/// </summary>
			private void RefreshShortcuts()
      {
        if (activeScheme == null)
          return;

        cbShortcuts.Properties.Items.Clear();
        cbShortcuts.Text = String.Empty;

        btRemove.Enabled = false;
        cbShortcuts.Enabled = false;

        ICommand command = (ICommand) lbxCommandList.SelectedItem;
        if (command == null)
          return;

        List<IShortcutTableEntry> list = FillShortcuts(command);
        if (list.Count == 0)
          return;

        cbShortcuts.Properties.Items.AddRange(list);
        cbShortcuts.SelectedItem = list[0];

        btRemove.Enabled = true;
        cbShortcuts.Enabled = true;
      }

      /// <summary>
      /// Walks contexts in manager order, looks up activeScheme's table by context name, and
      /// collects entries whose Command is the same object reference as the one given. Contexts
      /// with no table are skipped. activeScheme must be non-null.
      /// </summary>
      private List<IShortcutTableEntry> FillShortcuts(ICommand command)
      {
        List<IShortcutTableEntry> list = new List<IShortcutTableEntry>();
        foreach (IShortcutContext context in shortcutManager.Contexts)
        {
          IShortcutTable table = activeScheme.ShortcutTables[context.Name];
          if (table != null)
          {
            foreach (IShortcutTableEntry entry in table)
            {
              if (entry.Command == command)
                list.Add(entry);
            }
          }
        }
        return list;
      }

			#endregion

			#region Kestroke

			/// <summary>
			/// Builds the text of the first key, then adds ", " and the second key when there is
			/// one.
			/// </summary>
			private void UpdateKeystroke()
      {
        string text = "";
        if (firstKey != Shortcut.None)
          text = TextUtilities.ConvertKeysToString((Keys)firstKey, true);
        if (secondKey != Shortcut.None)
          text += ", " + TextUtilities.ConvertKeysToString((Keys)secondKey, true);
        // Writes only on a real change, so an unchanged chord does not raise TextChanged and rerun
        // UpdateConflicts. The caret is then moved to the end.
        if (edKeys.Text != text)
        {
          edKeys.Text = text;
          edKeys.SelectionStart = edKeys.Text.Length;
        }
      }

			private void UpdateConflicts()
      {
        // Assign is enabled whenever some keystroke text is shown.
        btAssign.Enabled = (edKeys.Text != String.Empty);
        cbCommands.Properties.Items.Clear();
        cbCommands.Text = String.Empty;
        cbCommands.Enabled = false;

        bool needUpdate = false;
        if ((edKeys.Text != String.Empty) && (activeScheme != null))
        {
          int item;
          string caption = "{0} ({1})";
          // Each conflicting entry appears as "command (entry)". An entry in the currently
          // selected context is preferred, and because the loop keeps going, the last such entry
          // wins.
          foreach (IShortcutTableEntry entry in activeScheme.GetConflicts(firstKey, secondKey))
          {
            item = cbCommands.Properties.Items.Add(String.Format(CultureInfo.CurrentCulture, caption, entry.Command.ToString(),
              entry.ToString()));

            if ((cbContexts.SelectedItem != null) && (entry.Table.ContextName == ((IShortcutContext)cbContexts.SelectedItem).Name))
            {
              cbCommands.SelectedIndex = item;
              needUpdate = true;
            }
          }

          if (!needUpdate)
          {
            // Select the first conflict
            if (cbCommands.Properties.Items.Count > 0)
              cbCommands.SelectedIndex = 0;
          }
          if (cbCommands.SelectedIndex < 0)
            cbCommands.SelectedIndex = 0;
          // The conflict combo is enabled only when at least one conflict was listed.
          if (cbCommands.Properties.Items.Count > 0)
            cbCommands.Enabled = true;
        }
      }

			#endregion

			#region Flags methods

			/// <summary>
			/// Marks a scheme as edited so that ApplyChanges saves it and DiscardChanges can reload
			/// it.
			/// </summary>
			private void SetFlags(IShortcutScheme scheme)
      {
        if (!selectedSchemelList.Contains(scheme))
          selectedSchemelList.Add(scheme);
      }

			#endregion

			#region Key Down Handler
	    
      /// <summary>
      /// Decides whether a key press may become part of the chord. F1–F24 and Delete are accepted
      /// with any modifiers. Tab is accepted only with modifiers that include neither Shift nor
      /// Alt. The listed navigation, editing and punctuation keys need at least one modifier.
      /// Anything not matched is rejected.
      /// </summary>
      private bool IsValidKey(KeyEventArgs e)
      {
        // Check any keys
        if ((e.KeyCode >= Keys.F1) && (e.KeyCode <= Keys.F24))
          return true;
        if (e.KeyCode == Keys.Tab)
        {
          if ((e.Modifiers == Keys.None) || ((e.Modifiers & Keys.Shift) == Keys.Shift) || 
            ((e.Modifiers & Keys.Alt) == Keys.Alt))
            return false;
          return true;
        }

        if ((e.KeyCode == Keys.Delete))
          return true;

        if (((e.KeyCode == Keys.Home) || (e.KeyCode == Keys.End) || (e.KeyCode == Keys.Insert) ||
          (e.KeyCode == Keys.Prior) || (e.KeyCode == Keys.Next) || (e.KeyCode == Keys.Down) ||
          (e.KeyCode == Keys.Space) || (e.KeyCode == Keys.Enter) || (e.KeyCode == Keys.Back) ||
          (e.KeyCode == Keys.Left) || (e.KeyCode == Keys.Right) ||
          (e.KeyCode == Keys.Up) || (e.KeyCode == Keys.Cancel) ||
          (e.KeyCode == Keys.OemPeriod) || (e.KeyCode == Keys.OemQuotes) ||
          (e.KeyCode == Keys.OemSemicolon) || (e.KeyCode == Keys.Oemcomma) ||
          (e.KeyCode == Keys.Oemtilde) || (e.KeyCode == Keys.OemMinus) ||
          (e.KeyCode == Keys.OemBackslash) || (e.KeyCode == Keys.OemQuestion) ||
          (e.KeyCode == Keys.OemPipe) ||
          (e.KeyCode == Keys.OemOpenBrackets) || (e.KeyCode == Keys.OemCloseBrackets)))
          return (e.Modifiers != Keys.None); // required modifier


        // For keys in the D0–Z range, the first key needs Control or Alt, so plain A or Shift+A is
        // rejected. As the second key of a chord, any of these keys is accepted.
        if ((e.KeyCode >= Keys.D0) && (e.KeyCode <= Keys.Z))
        {
          // Disallow Press Shift for first key, other case return true
          if (firstKey == Shortcut.None)
          {
            if ((e.Modifiers == Keys.None) ||
              ((e.Modifiers & (Keys.Shift | Keys.Control | Keys.Alt)) == Keys.Shift))
              return false;
          }
          return true;
        }
        return false;
      }
			
			#endregion

			#region Message & character processing
      
      /// <summary>
      /// After base processing, an F1 key-down in edKeys removes every queued WM_KEYF1 message with
      /// PM_REMOVE. This lets F1 be captured without a help message being dispatched afterwards.
      /// </summary>
      protected override bool ProcessKeyPreview(ref Message m)
      {
        bool result = base.ProcessKeyPreview(ref m);
        if (m.Msg == NativeMethods.WM_KEYDOWN)
        {
          if (m.WParam.ToInt32() == (int)Keys.F1 && edKeys.Focused)
          {
            NativeMethods.Message msg = new NativeMethods.Message();
            while (UnsafeNativeMethods.PeekMessage(ref msg, 0,
              WM_KEYF1, WM_KEYF1, NativeMethods.PM_REMOVE))
              ;
          }
        }

        return result;
      }

      protected override bool ProcessDialogChar(char charCode)
      {
        // While edKeys has focus, characters are swallowed so that mnemonic letters in the labels
        // do not move focus away.
        if (edKeys.Focused)
          return true;

        return base.ProcessDialogChar(charCode);
      }
			#endregion

			#region Component Designer generated code
			/// <summary> 
			/// Required method for Designer support - do not modify 
			/// the contents of this method with the code editor.
			/// </summary>
			private void InitializeComponent()
      {
            this.layoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.lbSchemeText = new DevExpress.XtraEditors.LabelControl();
            this.cbScheme = new DevExpress.XtraEditors.ComboBoxEdit();
            this.btReset = new DevExpress.XtraEditors.SimpleButton();
            this.lbCommandSearch = new DevExpress.XtraEditors.LabelControl();
            this.edFindString = new DevExpress.XtraEditors.TextEdit();
            this.btShowTable = new DevExpress.XtraEditors.SimpleButton();
            this.lbxCommandList = new DevExpress.XtraEditors.ListBoxControl();
            this.lbSelected = new DevExpress.XtraEditors.LabelControl();
            this.cbShortcuts = new DevExpress.XtraEditors.ComboBoxEdit();
            this.btRemove = new DevExpress.XtraEditors.SimpleButton();
            this.lbContext = new DevExpress.XtraEditors.LabelControl();
            this.lbShortCut = new DevExpress.XtraEditors.LabelControl();
            this.cbContexts = new DevExpress.XtraEditors.ComboBoxEdit();
            this.edKeys = new DevExpress.XtraEditors.TextEdit();
            this.btAssign = new DevExpress.XtraEditors.SimpleButton();
            this.lbUsedBy = new DevExpress.XtraEditors.LabelControl();
            this.cbCommands = new DevExpress.XtraEditors.ComboBoxEdit();
            this.layoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbScheme)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbScheme.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edFindString)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edFindString.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lbxCommandList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbShortcuts)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbShortcuts.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbContexts)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbContexts.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edKeys)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edKeys.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbCommands)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbCommands.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // layoutPanel
            // 
            this.layoutPanel.ColumnCount = 3;
            this.layoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.layoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.layoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.layoutPanel.Controls.Add(this.lbSchemeText, 0, 0);
            this.layoutPanel.Controls.Add(this.cbScheme, 0, 1);
            this.layoutPanel.Controls.Add(this.btReset, 2, 1);
            this.layoutPanel.Controls.Add(this.lbCommandSearch, 0, 2);
            this.layoutPanel.Controls.Add(this.edFindString, 0, 3);
            this.layoutPanel.Controls.Add(this.btShowTable, 2, 3);
            this.layoutPanel.Controls.Add(this.lbxCommandList, 0, 4);
            this.layoutPanel.Controls.Add(this.lbSelected, 0, 5);
            this.layoutPanel.Controls.Add(this.cbShortcuts, 0, 6);
            this.layoutPanel.Controls.Add(this.btRemove, 2, 6);
            this.layoutPanel.Controls.Add(this.lbContext, 0, 7);
            this.layoutPanel.Controls.Add(this.lbShortCut, 1, 7);
            this.layoutPanel.Controls.Add(this.cbContexts, 0, 8);
            this.layoutPanel.Controls.Add(this.edKeys, 1, 8);
            this.layoutPanel.Controls.Add(this.btAssign, 2, 8);
            this.layoutPanel.Controls.Add(this.lbUsedBy, 0, 9);
            this.layoutPanel.Controls.Add(this.cbCommands, 0, 10);
            this.layoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutPanel.Location = new System.Drawing.Point(0, 0);
            this.layoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.layoutPanel.Name = "layoutPanel";
            this.layoutPanel.RowCount = 11;
            this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layoutPanel.Size = new System.Drawing.Size(544, 409);
            this.layoutPanel.TabIndex = 0;
            // 
            // lbSchemeText
            // 
            this.lbSchemeText.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.layoutPanel.SetColumnSpan(this.lbSchemeText, 3);
            this.lbSchemeText.Location = new System.Drawing.Point(0, 2);
            this.lbSchemeText.Margin = new System.Windows.Forms.Padding(0, 2, 2, 4);
            this.lbSchemeText.Name = "lbSchemeText";
            this.lbSchemeText.Size = new System.Drawing.Size(274, 13);
            this.lbSchemeText.TabIndex = 0;
            this.lbSchemeText.Text = "Apply the following additional keyboard &mapping scheme:";
            // 
            // cbScheme
            // 
            this.cbScheme.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.layoutPanel.SetColumnSpan(this.cbScheme, 2);
            this.cbScheme.Location = new System.Drawing.Point(0, 20);
            this.cbScheme.Margin = new System.Windows.Forms.Padding(0);
            this.cbScheme.Name = "cbScheme";
            this.cbScheme.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbScheme.Properties.DropDownRows = 8;
            this.cbScheme.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbScheme.Size = new System.Drawing.Size(464, 20);
            this.cbScheme.TabIndex = 1;
            this.cbScheme.SelectedValueChanged += new System.EventHandler(this.cbScheme_SelectedValueChanged);
            // 
            // btReset
            // 
            this.btReset.Location = new System.Drawing.Point(468, 19);
            this.btReset.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.btReset.Name = "btReset";
            this.btReset.Size = new System.Drawing.Size(75, 23);
            this.btReset.TabIndex = 2;
            this.btReset.Text = "R&eset";
            this.btReset.Click += new System.EventHandler(this.btReset_Click);
            // 
            // lbCommandSearch
            // 
            this.lbCommandSearch.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.layoutPanel.SetColumnSpan(this.lbCommandSearch, 3);
            this.lbCommandSearch.Location = new System.Drawing.Point(0, 50);
            this.lbCommandSearch.Margin = new System.Windows.Forms.Padding(0, 8, 2, 4);
            this.lbCommandSearch.Name = "lbCommandSearch";
            this.lbCommandSearch.Size = new System.Drawing.Size(135, 13);
            this.lbCommandSearch.TabIndex = 3;
            this.lbCommandSearch.Text = "Show &commands containing:";
            // 
            // edFindString
            // 
            this.edFindString.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.layoutPanel.SetColumnSpan(this.edFindString, 2);
            this.edFindString.Location = new System.Drawing.Point(0, 68);
            this.edFindString.Margin = new System.Windows.Forms.Padding(0);
            this.edFindString.Name = "edFindString";
            this.edFindString.Size = new System.Drawing.Size(464, 20);
            this.edFindString.TabIndex = 4;
            this.edFindString.TextChanged += new System.EventHandler(this.edFindString_TextChanged);
            // 
            // btShowTable
            // 
            this.btShowTable.Location = new System.Drawing.Point(468, 67);
            this.btShowTable.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.btShowTable.Name = "btShowTable";
            this.btShowTable.Size = new System.Drawing.Size(75, 23);
            this.btShowTable.TabIndex = 5;
            this.btShowTable.Text = "&Show Table";
            this.btShowTable.Click += new System.EventHandler(this.btShowTable_Click);
            // 
            // lbxCommandList
            // 
            this.lbxCommandList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.layoutPanel.SetColumnSpan(this.lbxCommandList, 3);
            this.lbxCommandList.Cursor = System.Windows.Forms.Cursors.Default;
            this.lbxCommandList.Location = new System.Drawing.Point(0, 98);
            this.lbxCommandList.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
            this.lbxCommandList.Name = "lbxCommandList";
            this.lbxCommandList.Size = new System.Drawing.Size(544, 94);
            this.lbxCommandList.TabIndex = 6;
            this.lbxCommandList.SelectedValueChanged += new System.EventHandler(this.lbCommandsList_SelectedValueChanged);
            // 
            // lbSelected
            // 
            this.lbSelected.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.layoutPanel.SetColumnSpan(this.lbSelected, 3);
            this.lbSelected.Location = new System.Drawing.Point(0, 200);
            this.lbSelected.Margin = new System.Windows.Forms.Padding(0, 8, 2, 4);
            this.lbSelected.Name = "lbSelected";
            this.lbSelected.Size = new System.Drawing.Size(158, 13);
            this.lbSelected.TabIndex = 7;
            this.lbSelected.Text = "Shor&tcuts for selected command:";
            // 
            // cbShortcuts
            // 
            this.cbShortcuts.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.layoutPanel.SetColumnSpan(this.cbShortcuts, 2);
            this.cbShortcuts.Location = new System.Drawing.Point(0, 218);
            this.cbShortcuts.Margin = new System.Windows.Forms.Padding(0);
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
            this.btRemove.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.btRemove.Name = "btRemove";
            this.btRemove.Size = new System.Drawing.Size(75, 23);
            this.btRemove.TabIndex = 9;
            this.btRemove.Text = "&Remove";
            this.btRemove.Click += new System.EventHandler(this.btRemove_Click);
            // 
            // lbContext
            // 
            this.lbContext.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lbContext.Location = new System.Drawing.Point(0, 248);
            this.lbContext.Margin = new System.Windows.Forms.Padding(0, 8, 2, 4);
            this.lbContext.Name = "lbContext";
            this.lbContext.Size = new System.Drawing.Size(99, 13);
            this.lbContext.TabIndex = 10;
            this.lbContext.Text = "Use &new shortcut in:";
            // 
            // lbShortCut
            // 
            this.lbShortCut.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lbShortCut.Location = new System.Drawing.Point(234, 248);
            this.lbShortCut.Margin = new System.Windows.Forms.Padding(2, 8, 2, 4);
            this.lbShortCut.Name = "lbShortCut";
            this.lbShortCut.Size = new System.Drawing.Size(98, 13);
            this.lbShortCut.TabIndex = 12;
            this.lbShortCut.Text = "&Press shortcut keys:";
            // 
            // cbContexts
            // 
            this.cbContexts.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cbContexts.Location = new System.Drawing.Point(0, 266);
            this.cbContexts.Margin = new System.Windows.Forms.Padding(0, 0, 2, 0);
            this.cbContexts.Name = "cbContexts";
            this.cbContexts.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbContexts.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbContexts.Size = new System.Drawing.Size(230, 20);
            this.cbContexts.TabIndex = 11;
            // 
            // edKeys
            // 
            this.edKeys.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.edKeys.Location = new System.Drawing.Point(234, 266);
            this.edKeys.Margin = new System.Windows.Forms.Padding(2, 0, 0, 0);
            this.edKeys.Name = "edKeys";
            this.edKeys.Size = new System.Drawing.Size(230, 20);
            this.edKeys.TabIndex = 13;
            this.edKeys.TextChanged += new System.EventHandler(this.edKeys_TextChanged);
            this.edKeys.KeyDown += new System.Windows.Forms.KeyEventHandler(this.edKeys_KeyDown);
            this.edKeys.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.edKeys_KeyPress);
            // 
            // btAssign
            // 
            this.btAssign.Location = new System.Drawing.Point(468, 265);
            this.btAssign.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.btAssign.Name = "btAssign";
            this.btAssign.Size = new System.Drawing.Size(75, 23);
            this.btAssign.TabIndex = 14;
            this.btAssign.Text = "A&ssign";
            this.btAssign.Click += new System.EventHandler(this.btAssign_Click);
            // 
            // lbUsedBy
            // 
            this.lbUsedBy.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.layoutPanel.SetColumnSpan(this.lbUsedBy, 3);
            this.lbUsedBy.Location = new System.Drawing.Point(0, 296);
            this.lbUsedBy.Margin = new System.Windows.Forms.Padding(0, 8, 2, 4);
            this.lbUsedBy.Name = "lbUsedBy";
            this.lbUsedBy.Size = new System.Drawing.Size(132, 13);
            this.lbUsedBy.TabIndex = 15;
            this.lbUsedBy.Text = "Shortcut c&urrently used by:";
            // 
            // cbCommands
            // 
            this.cbCommands.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.layoutPanel.SetColumnSpan(this.cbCommands, 3);
            this.cbCommands.Location = new System.Drawing.Point(0, 313);
            this.cbCommands.Margin = new System.Windows.Forms.Padding(0);
            this.cbCommands.Name = "cbCommands";
            this.cbCommands.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbCommands.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbCommands.Size = new System.Drawing.Size(544, 20);
            this.cbCommands.TabIndex = 16;
            // 
            // EnvShortcutOptionsPage
            // 
            this.Controls.Add(this.layoutPanel);
            this.Name = "EnvShortcutOptionsPage";
            this.Size = new System.Drawing.Size(544, 409);
            this.layoutPanel.ResumeLayout(false);
            this.layoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbScheme.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbScheme)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edFindString.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edFindString)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lbxCommandList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbShortcuts.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbShortcuts)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbContexts.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbContexts)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edKeys.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edKeys)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbCommands.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbCommands)).EndInit();
            this.ResumeLayout(false);

    }
    #endregion

			#region UI text

			private void LoadResurces()
      {
        this.lbSchemeText.Text = ShellRes.EnvShortcutOptionsPage_lbSchemeText_Text;
        this.btReset.Text = ShellRes.EnvShortcutOptionsPage_btReset_Text;
        this.lbCommandSearch.Text = ShellRes.EnvShortcutOptionsPage_lbCommandSearch_Text;
        this.lbSelected.Text = ShellRes.EnvShortcutOptionsPage_lbSelected_Text;
        this.btRemove.Text = ShellRes.EnvShortcutOptionsPage_btRemove_Text;
        this.lbContext.Text = ShellRes.EnvShortcutOptionsPage_lbContext_Text;
        this.lbShortCut.Text = ShellRes.EnvShortcutOptionsPage_lbShortCut_Text;
        this.btAssign.Text = ShellRes.EnvShortcutOptionsPage_btAssign_Text;
        this.lbUsedBy.Text = ShellRes.EnvShortcutOptionsPage_lbUsedBy_Text;
        this.btShowTable.Text = ShellRes.EnvShortcutOptionsPage_btShowTable_Text;
			}

			#endregion

			#region Common Event Handlers

			private void edFindString_TextChanged(object sender, EventArgs e)
      {
        FillCommandList();
      }

			private void lbCommandsList_SelectedValueChanged(object sender, EventArgs e)
      {
        RefreshShortcuts();
      }

      /// <summary>
      /// The combo holds an item here, because Remove is enabled only when RefreshShortcuts found
      /// entries. The removed binding may have been a listed conflict, so conflicts are recomputed.
      /// </summary>
      private void btRemove_Click(object sender, EventArgs e)
      {
        IShortcutTableEntry entry = (IShortcutTableEntry)cbShortcuts.SelectedItem;
        activeScheme.RemoveCommandShortcut(entry.Command.Name, entry.Command.Group, entry.Table.ContextName, entry.FirstKey,
          entry.SecondKey);
        cbShortcuts.Properties.Items.Remove(entry);
        SetFlags(activeScheme);
        RefreshShortcuts();
        UpdateConflicts();
      }

      /// <summary>
      /// After confirmation, the Tag marks the reset for ApplyChanges and DiscardChanges, edits are
      /// forgotten, and every scheme is loaded with true. The manager's active scheme then becomes
      /// Schemes[0] immediately. The combo change that follows skips Load(false) because Tag is now
      /// set.
      /// </summary>
      private void btReset_Click(object sender, EventArgs e)
      {
        if (!ServiceManager.Messages.AskQuestion(null, Shell.ShellSR.ShortcutResetQuestion))
          return;

        btReset.Tag = true;

        selectedSchemelList.Clear();
        foreach (IShortcutScheme scheme in shortcutManager.Schemes)
          scheme.Load(true);

        RefreshShortcuts();
        UpdateConflicts();
        cbScheme.SelectedItem = shortcutManager.ActiveScheme = shortcutManager.Schemes[0];
      }

			/// <summary>
			/// Builds one row per shortcut of each listed command, or one row with a null entry for
			/// a command with none. The rows are shown modally, and the form is disposed
			/// afterwards.
			/// </summary>
			private void btShowTable_Click(object sender, EventArgs e)
      {
        ShortcutTableForm form = new ShortcutTableForm();
        
        List<ShortcutTableFormEntry> entries = new List<ShortcutTableFormEntry>();
        List<IShortcutTableEntry> list;
        foreach (Command command in categoryCommands.Values)
        {
          list = FillShortcuts(command);
          if (list.Count > 0)
          {
            foreach (IShortcutTableEntry entry in list)
            {
              entries.Add(new ShortcutTableFormEntry(command.ToString(), entry));
            }
          }
          else
            entries.Add(new ShortcutTableFormEntry(command.ToString(), null));
        }
        form.Init(activeScheme.DisplayName, entries);
        form.ShowDialog();
        form.Dispose();
      }

			#endregion

			#region Event Hanlders

			/// <summary>
			/// Needs a selected command, an active scheme, at least one captured key and a named
			/// context. After assigning, the rebuilt combo selects the entry whose keys match, with
			/// the last match winning. The chord is then cleared, which empties edKeys and reruns
			/// UpdateConflicts.
			/// </summary>
			private void btAssign_Click(object sender, EventArgs e)
      {
        ICommand command = (ICommand)lbxCommandList.SelectedItem;
        IShortcutContext context = (IShortcutContext) cbContexts.SelectedItem;
        IShortcutTableEntry scientry = null;
        if ((command != null) && (activeScheme != null))
        {
          if ((firstKey != System.Windows.Forms.Shortcut.None) || (secondKey != System.Windows.Forms.Shortcut.None))
          {
            if ((context != null) && (context.Name != null))
            {
              activeScheme.AssignCommandShortcut(command.Name, command.Group, context.Name, firstKey, secondKey);
              SetFlags(activeScheme);
              RefreshShortcuts();
              // Update SelectedIndex for ComboBox
              for (int i = 0; i < cbShortcuts.Properties.Items.Count; i++)
              {
                scientry = (IShortcutTableEntry)cbShortcuts.Properties.Items[i];
                if ((scientry.FirstKey == firstKey) && (scientry.SecondKey == secondKey))
                  cbShortcuts.SelectedIndex = i;
              }

              firstKey = System.Windows.Forms.Shortcut.None;
              secondKey = System.Windows.Forms.Shortcut.None;

              UpdateKeystroke();
            }
          }
        }
      }

      private void edKeys_KeyDown(object sender, KeyEventArgs e)
      {
        // Every key is marked handled, so edKeys never edits its own text.
        e.Handled = true;
        // Check if first key pressed is not one of Alt/Shift/Control keys
        if ((e.KeyCode == Keys.ControlKey) || 
          (e.KeyCode == Keys.ShiftKey) ||
          (e.KeyCode == Keys.Menu) || 
          (e.KeyCode == Keys.Capital))
        {
          return;
        }

        // Process Backspace if pressed without modifiers
        if ((e.Modifiers == Keys.None) && (e.KeyCode == Keys.Back))
        {
          if (secondKey != Shortcut.None)
            secondKey = Shortcut.None;
          else
            firstKey = Shortcut.None;
        }
        else
        {
          if (!IsValidKey(e))
            return;
          // After a full chord, the next valid key starts over. For example, Ctrl+K then Ctrl+C
          // fills both slots, and a following Ctrl+X clears them and becomes firstKey.
          if ((firstKey != Shortcut.None) && (secondKey != Shortcut.None))
            firstKey = secondKey = Shortcut.None;
          
          if ((firstKey == Shortcut.None) || (secondKey != Shortcut.None))
          {
            firstKey = (Shortcut)(int)e.KeyData;
            secondKey = Shortcut.None;
          }
          else
            secondKey = (Shortcut)(int)e.KeyData;
        }
        UpdateKeystroke();
      }

			private void edKeys_TextChanged(object sender, EventArgs e)
      {
        UpdateConflicts();
      }

      /// <summary>
      /// Marks every character handled so that no typed character reaches the editor text.
      /// </summary>
      private void edKeys_KeyPress(object sender, KeyPressEventArgs e)
      {
        e.Handled = true;
      }

      private void cbScheme_SelectedValueChanged(object sender, System.EventArgs e)
      {
        // Returns when nothing changed, as happens on the selection made in FillSchemes.
        if (activeScheme == (IShortcutScheme)cbScheme.SelectedItem)
          return;

        activeScheme = (IShortcutScheme) cbScheme.SelectedItem;
        // A scheme is loaded fresh only when it has no edits this session and no reset is pending,
        // so changes held in memory are kept. The manager's active scheme is not touched here.
        if ((!selectedSchemelList.Contains(activeScheme)) && (btReset.Tag == null))
          activeScheme.Load(false);

        RefreshShortcuts();
        FillContexts();
        UpdateConflicts();
      }

			#endregion
		}
}
