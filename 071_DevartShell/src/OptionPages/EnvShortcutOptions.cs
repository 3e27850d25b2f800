/*
 * Lets the user browse commands, see the key chords bound to them in a chosen keyboard scheme,
 * record a new one- or two-stroke chord, assign or remove it, and see which commands already use
 * that chord. All edits go to `currentScheme`, and every scheme touched is remembered in
 * `modifiedSchemes`. A confirmed reset is marked by a non-null `btReset.Tag`. `ApplyChanges` saves
 * and activates the result, while `DiscardChanges` reloads the active scheme. Key capture is a
 * chain: `edKeys_KeyDown` updates `firstKey`/`secondKey`, `UpdateShortcutEditor` writes them as
 * text, and the resulting `TextChanged` refreshes the conflict list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Devart.Common;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using Devart.Shell.Wizard;

namespace Devart.Shell.OptionPages
{
    /// <summary>
    /// The `tableLayoutPanel` filled in `InitializeComponent` is not declared here, so it comes
    /// from `BaseOptionsControl`.
    /// </summary>
    internal class EnvShortcutOptions : BaseOptionsControl
    {
        private Container components;
        private LabelControl lbSchemeText;
        private LabelControl lbCommandSearch;
        private LabelControl lbSelected;
        private LabelControl lbContext;
        private LabelControl lbShortCut;
        private LabelControl lbUsedBy;
        private SimpleButton btReset;
        private SimpleButton btShowTable;
        private SimpleButton btRemove;
        private SimpleButton btAssign;
        private ComboBoxEdit cbScheme;
        private TextEdit edFindString;
        private ComboBoxEdit cbShortcuts;
        private ComboBoxEdit cbContexts;
        private TextEdit edKeys;
        private ComboBoxEdit cbCommands;
        private ListBoxControl lbxCommandList;

        /// <summary>
        /// Taken from `ServiceManager.Shortcuts` once in the constructor; all scheme and context
        /// lists below are read through it.
        /// </summary>
        private IShortcutManager shortcutManager;
        /// <summary>
        /// The scheme shown and edited on this page. It can differ from the manager's
        /// `ActiveScheme` until `ApplyChanges` runs.
        /// </summary>
        private IShortcutScheme currentScheme;
        /// <summary>
        /// Schemes changed by Assign or Remove since the last apply, discard or reset.
        /// `SetModifiedFlag` keeps it free of duplicates.
        /// </summary>
        private ArrayList modifiedSchemes = new ArrayList();

        /// <summary>
        /// Keyed by command text followed by its group, so the list is ordered by display text. Two
        /// commands with the same text and group would make `SortedList.Add` throw.
        /// </summary>
        private SortedList commandList;

        /// <summary>
        /// First stroke of the recorded chord, as key code plus modifiers; `None` means nothing
        /// recorded yet.
        /// </summary>
        private System.Windows.Forms.Shortcut firstKey;
        /// <summary>
        /// Second stroke. `edKeys_KeyDown` only sets it while `firstKey` is already set, so it is
        /// never set on its own.
        /// </summary>
        private System.Windows.Forms.Shortcut secondKey;

        public EnvShortcutOptions()
        {
            shortcutManager = ServiceManager.Shortcuts;

            { //BEGIN Winforms initlialization
                // Controls must exist before any of the initializers below touch them.
                InitializeComponent();

                this.InitializeStrings();

                // Schemes come before the command list because `currentScheme` must be set before
                // any shortcut lookup.
                this.InitializeSchemes();
                this.InitializeContexts();

                this.InitializeCommandList();

                // These stay disabled until `UpdateShortcutList` finds shortcuts or
                // `UpdateSameCommandsList` finds a chord and conflicts.
                btRemove.Enabled = false;
                btAssign.Enabled = false;
                cbShortcuts.Enabled = false;
                cbCommands.Enabled = false;
            } //END Winforms initlialization
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public override string HelpKeyword
        {
            get
            {
                return CommonHelpKeywords.OptionsEnvironmentKeyboard;
            }
        }

        #region Public methods

        public override void ApplyChanges()
        {
            // Only `btReset_Click` sets the tag, so non-null means the user confirmed a reset on
            // this page.
            bool _btResetClicked = this.btReset.Tag != null;

            //save modified schemes
            foreach (ShortcutScheme scheme in shortcutManager.Schemes)
                if (modifiedSchemes.Contains(scheme))
                    scheme.Save(false);
                else
                    if (_btResetClicked && (!scheme.IsStoredOnDisk || !scheme.IsDefaultSchemeFile))//saving because of reset and
                        scheme.Save(true);                                                //scheme wasn't modified
            // Emptied so that a later apply does not save the same schemes again.
            modifiedSchemes.Clear();

            //Unload unused schemes
            foreach (ShortcutScheme scheme in shortcutManager.Schemes)
                if (scheme != currentScheme)
                    scheme.Unload();

            // If the edited scheme is already active, nothing else signals the change, so each
            // context's indexes are rebuilt here to pick up the in-place edits.
            if (shortcutManager.ActiveScheme != currentScheme)
                shortcutManager.ActiveScheme = currentScheme;
            else
                //Rebuild shortcut indexes
                foreach (ShortcutContext context in shortcutManager.Contexts)
                    context.RebuildShortcutIndexes();
        }

        public override void DiscardChanges()
        {
            // Only the active scheme is reloaded from storage, and only when it was edited or a
            // reset happened; every other scheme is unloaded.
            if (btReset.Tag != null || modifiedSchemes.Contains(shortcutManager.ActiveScheme))
                foreach (ShortcutScheme scheme in shortcutManager.Schemes)
                    if (shortcutManager.ActiveScheme == scheme)
                        scheme.Load(false);
                    else
                        scheme.Unload();

            this.modifiedSchemes.Clear();
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Enter in the key editor never reaches base dialog-key handling. It assigns the chord
            // when one is recorded, and is swallowed otherwise.
            if (ActiveControl == edKeys && keyData == Keys.Return)
            {
                if (keyData == Keys.Return && firstKey != System.Windows.Forms.Shortcut.None)
                    btAssign_Click(null, EventArgs.Empty);
                return true;
            }
            else
                return base.ProcessDialogKey(keyData);
        }

        public override void LoadToControls()
        {
            // Rebuilding the list selects its first command, which in turn fills the shortcut
            // combo through the selection handler.
            UpdateCommandList();
            cbContexts.SelectedIndex = 0;
        }

        #endregion

        #region Private methods
        private void InitializeSchemes()
        {
            // Set before `SelectedItem` below, so the selection handler sees no change and returns
            // without loading the scheme.
            this.currentScheme = shortcutManager.ActiveScheme;

            SortedList sortedListOfSchemes = new SortedList();
            // Sorted by `DisplayName`; two schemes with the same display name would make
            // `SortedList.Add` throw.
            foreach (IShortcutScheme scheme in shortcutManager.Schemes)
                sortedListOfSchemes.Add(scheme.DisplayName, scheme);

            cbScheme.Properties.Items.Clear();
            foreach (IShortcutScheme scheme in sortedListOfSchemes.Values)
                cbScheme.Properties.Items.Add(scheme);

            cbScheme.SelectedItem = this.currentScheme;
            // Choosing a scheme only makes sense when there are at least two.
            cbScheme.Enabled = cbScheme.Properties.Items.Count > 1;
        }

        private void InitializeContexts()
        {
            cbContexts.Properties.Items.Clear();
            foreach (IShortcutContext context in shortcutManager.Contexts)
                cbContexts.Properties.Items.Add(context);
        }

        private void InitializeCommandList()
        {
            commandList = new SortedList();
            CommandService cs = (CommandService)ServiceManager.Commands;
            // Keeps only commands that have a category and are not a lone submenu control.
            foreach (ICommand command in cs.GetCommandList())
                if (!String.IsNullOrEmpty(command.Category))
                    if (!(command.Controls.Count == 1 && command.Controls[0] is SubMenuControl))
                        commandList.Add(command.ToString() + command.Group, command);
        }

        private void UpdateCommandList()
        {
            // The match is a case-insensitive substring test done by upper-casing both sides, so
            // "ope" matches "Open". A filter of only spaces shows every command, but leading or
            // trailing spaces in a non-blank filter are part of the search text.
            string s = edFindString.Text;
            lbxCommandList.BeginUpdate();
            lbxCommandList.Items.Clear();

            foreach (ICommand command in commandList.Values)
                if (s.Trim() == string.Empty || command.ToString().ToUpper().IndexOf(s.ToUpper()) > -1)
                    lbxCommandList.Items.Add(command);

            // Selecting the first item raises `SelectedValueChanged`, which refreshes the shortcut
            // combo. An empty list raises no such event, so the combo is cleared by hand below.
            if (lbxCommandList.Items.Count > 0)
                lbxCommandList.SelectedItem = lbxCommandList.Items[0];
            else
            { //BEGIN - if there aren't any commands that suits to the filter then cleaning resources
                cbShortcuts.Properties.Items.Clear();
                cbShortcuts.Text = String.Empty;
            } //END - if there aren't any commands that suits to the filter then cleaning resources

            lbxCommandList.EndUpdate();
        }

        private void UpdateShortcutList()
        {
            // Resets the shortcut combo and Remove button, then fills them with the selected
            // command's bindings in the current scheme. The first binding is selected, and both
            // controls are enabled only when at least one binding exists.
            if (currentScheme == null)
                return;

            cbShortcuts.Properties.Items.Clear();
            cbShortcuts.Text = String.Empty;

            btRemove.Enabled = false;
            cbShortcuts.Enabled = false;

            ICommand selectedCommand = (ICommand)lbxCommandList.SelectedItem;
            if (selectedCommand == null)
                return;

            List<IShortcutTableEntry> shList = GetShortcutsForCommand(selectedCommand);
            if (shList.Count == 0)
                return;

            cbShortcuts.Properties.Items.AddRange(shList);
            cbShortcuts.SelectedItem = shList[0];

            btRemove.Enabled = true;
            cbShortcuts.Enabled = true;
        }

        private List<IShortcutTableEntry> GetShortcutsForCommand(ICommand command)
        {
            List<IShortcutTableEntry> shList = new List<IShortcutTableEntry>();
            // Contexts are visited in manager order. A context with no table in the current scheme
            // is skipped, and entries match by command reference.
            foreach (IShortcutContext sc in shortcutManager.Contexts)
            {
                IShortcutTable table = currentScheme.ShortcutTables[sc.Name];
                if (table != null)
                    foreach (IShortcutTableEntry entry in table)
                        if (entry.Command == command)
                            shList.Add(entry);
            }

            return shList;
        }

        private void UpdateShortcutEditor()
        {
            // Builds the editor text from the two strokes, joined by ", " when a second stroke
            // exists.
            string sShortcutText = String.Empty;

            if (firstKey != System.Windows.Forms.Shortcut.None)
                sShortcutText = ShortcutTableEntry.KeyToString((Keys)firstKey, true);

            if (secondKey != System.Windows.Forms.Shortcut.None)
                sShortcutText += ", " + ShortcutTableEntry.KeyToString((Keys)secondKey, true);

            // Text is written only when it changes, so `TextChanged`, and with it the conflict
            // refresh, fires only on a real change. The caret is then moved to the end.
            if (edKeys.Text != sShortcutText)
            {
                edKeys.Text = sShortcutText;
                edKeys.SelectionStart = edKeys.Text.Length;
            }
        }

        private void UpdateSameCommandsList()
        {
            // Assign is enabled only while a chord is shown. The "used by" combo is rebuilt from
            // `GetConflicts` for that chord, and is left empty and disabled otherwise.
            btAssign.Enabled = edKeys.Text != String.Empty;
            cbCommands.Properties.Items.Clear();
            cbCommands.Text = String.Empty;
            cbCommands.Enabled = false;

            bool hasCommandInCurrentContext = false;

            // {0} is the command's text and {1} the conflicting entry's own text. The combo holds
            // these strings, not the entries.
            const string DisplayedText = "{0} ({1})";
            int newIndex;
            if (edKeys.Text != String.Empty && currentScheme != null)
            {
                foreach (IShortcutTableEntry entry in currentScheme.GetConflicts(firstKey, secondKey))
                {
                    newIndex = cbCommands.Properties.Items.Add(
                        String.Format(
                            CultureInfo.CurrentCulture,
                            DisplayedText,
                            entry.Command.ToString(),
                            entry.ToString()
                        )
                    );
                    // A conflict in the context chosen for the new shortcut is preferred. If
                    // several match, the last one added stays selected; with none, the first
                    // conflict is shown.
                    if (cbContexts.SelectedItem != null && entry.Table.ContextName == ((IShortcutContext)cbContexts.SelectedItem).Name)
                    {
                        cbCommands.SelectedIndex = newIndex;
                        hasCommandInCurrentContext = true;
                    }
                }

                if (!hasCommandInCurrentContext && cbCommands.Properties.Items.Count > 0)
                    cbCommands.SelectedIndex = 0;

                if (cbCommands.SelectedIndex < 0)
                    cbCommands.SelectedIndex = 0;

                if (cbCommands.Properties.Items.Count > 0)
                    cbCommands.Enabled = true;
            }
        }

        private void SetModifiedFlag(IShortcutScheme scheme)
        {
            if (!modifiedSchemes.Contains(scheme))
                this.modifiedSchemes.Add(scheme);
        }

        /// <summary>
        /// Decides whether a key press may become a stroke. F1–F24 and Delete are always accepted.
        /// Tab is accepted only with Ctrl and without Shift or Alt. Navigation, space, Enter, Back,
        /// Cancel and punctuation keys need at least one modifier, and Shift alone counts. Digits
        /// and letters as the first stroke need Ctrl or Alt, while as the second stroke a bare key
        /// is accepted. For example, Ctrl+K then C is allowed, but a bare C to start a chord is
        /// not. Every other key is rejected.
        /// </summary>
        private bool ValidKeyShortcut(KeyEventArgs e)
        {
            if (e.KeyCode >= Keys.F1 && e.KeyCode <= Keys.F24)
                return true;
            else if (e.KeyCode == Keys.Tab)
                if (e.Modifiers == Keys.None || (e.Modifiers & Keys.Shift) == Keys.Shift || (e.Modifiers & Keys.Alt) == Keys.Alt)
                    return false;
                else
                    return true;
            else if (e.KeyCode == Keys.Delete)
                return true;
            else if (e.KeyCode == Keys.Home || e.KeyCode == Keys.End || e.KeyCode == Keys.Insert ||
                e.KeyCode == Keys.PageUp || e.KeyCode == Keys.PageDown ||
                e.KeyCode == Keys.Down || e.KeyCode == Keys.Space ||
                e.KeyCode == Keys.Return || e.KeyCode == Keys.Back ||
                e.KeyCode == Keys.Left || e.KeyCode == Keys.Right || e.KeyCode == Keys.Up ||
                e.KeyCode == Keys.Cancel ||
                e.KeyCode == Keys.OemPeriod || e.KeyCode == Keys.OemQuotes ||
                e.KeyCode == Keys.OemSemicolon || e.KeyCode == Keys.Oemcomma ||
                e.KeyCode == Keys.Oemtilde || e.KeyCode == Keys.OemMinus ||
                e.KeyCode == Keys.OemBackslash || e.KeyCode == Keys.OemQuestion ||
                e.KeyCode == Keys.OemPipe || e.KeyCode == Keys.OemOpenBrackets ||
                e.KeyCode == Keys.OemCloseBrackets
                )
                return e.Modifiers != Keys.None;
            else if (e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.Z)
            {
                // True when this press would start a new chord: nothing recorded yet, or a full
                // chord already recorded that the press will replace.
                if (firstKey == System.Windows.Forms.Shortcut.None || secondKey != System.Windows.Forms.Shortcut.None)
                    if (e.Modifiers == Keys.None || (e.Modifiers & (Keys.Shift | Keys.Control | Keys.Alt)) == Keys.Shift)
                        return false;
                return true;
            }
            else
                return false;
        }

        protected override bool ProcessKeyPreview(ref Message m)
        {
            // The base result is kept and returned unchanged; the extra work only happens on F1
            // key-down while the key editor has focus.
            bool ret = base.ProcessKeyPreview(ref m);

            if (m.Msg == (int)NativeMethods.WM_KEYDOWN)
                if (m.WParam.ToInt32() == (int)Keys.F1 && edKeys.Focused)
                {
                    NativeMethods.Message msg = new NativeMethods.Message();
                    // Calls `PeekMessage` for the single message id given, with the flag shown,
                    // repeatedly until it reports nothing pending.
                    do
                    {
                    } while (UnsafeNativeMethods.PeekMessage(ref msg, 0, 0x4D, 0x4D, 1));
                }

            return ret;
        }

        protected override bool ProcessDialogChar(char charCode)
        {
            // While the key editor has focus, every character counts as processed, so label
            // mnemonics cannot move focus away while a chord is being typed.
            return (edKeys.Focused) || base.ProcessDialogChar(charCode);
        }

        #endregion

        #region Designer Code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbSchemeText = new DevExpress.XtraEditors.LabelControl();
            this.lbCommandSearch = new DevExpress.XtraEditors.LabelControl();
            this.lbSelected = new DevExpress.XtraEditors.LabelControl();
            this.lbContext = new DevExpress.XtraEditors.LabelControl();
            this.lbShortCut = new DevExpress.XtraEditors.LabelControl();
            this.lbUsedBy = new DevExpress.XtraEditors.LabelControl();
            this.cbScheme = new DevExpress.XtraEditors.ComboBoxEdit();
            this.btReset = new DevExpress.XtraEditors.SimpleButton();
            this.edFindString = new DevExpress.XtraEditors.TextEdit();
            this.btShowTable = new DevExpress.XtraEditors.SimpleButton();
            this.lbxCommandList = new DevExpress.XtraEditors.ListBoxControl();
            this.btRemove = new DevExpress.XtraEditors.SimpleButton();
            this.cbShortcuts = new DevExpress.XtraEditors.ComboBoxEdit();
            this.cbContexts = new DevExpress.XtraEditors.ComboBoxEdit();
            this.edKeys = new DevExpress.XtraEditors.TextEdit();
            this.btAssign = new DevExpress.XtraEditors.SimpleButton();
            this.cbCommands = new DevExpress.XtraEditors.ComboBoxEdit();
            ((System.ComponentModel.ISupportInitialize)(this.cbScheme.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbShortcuts.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbContexts.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbCommands.Properties)).BeginInit();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbSchemeText
            // 
            this.lbSchemeText.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lbSchemeText.Name = "lbSchemeText";
            this.lbSchemeText.Margin = new System.Windows.Forms.Padding(0, 2, 2, 2);
            this.lbSchemeText.TabIndex = 0;
            this.lbSchemeText.Text = "Apply the following additional keyboard &mapping scheme:";
            // 
            // cbScheme
            // 
            this.cbScheme.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right)));
            this.cbScheme.Name = "cbScheme";
            this.cbScheme.Margin = new System.Windows.Forms.Padding(0, 2, 4, 2);
            this.cbScheme.TabIndex = 1;
            this.cbScheme.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.cbScheme.Properties.DropDownRows = 8;
            this.cbScheme.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbScheme.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbScheme.SelectedValueChanged += new System.EventHandler(this.cbScheme_SelectedValueChanged);
            // 
            // btReset
            // 
            this.btReset.Name = "btReset";
            this.btReset.Margin = new System.Windows.Forms.Padding(0);
            this.btReset.Size = new Size(75, 25);
            this.btReset.TabIndex = 2;
            this.btReset.Click += new System.EventHandler(this.btReset_Click);
            this.btReset.Text = "R&eset";
            // 
            // lbCommandSearch
            // 
            this.lbCommandSearch.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lbCommandSearch.Name = "lbCommandSearch";
            this.lbCommandSearch.Margin = new System.Windows.Forms.Padding(0, 12, 2, 2);
            this.lbCommandSearch.TabIndex = 3;
            this.lbCommandSearch.Text = "Show &commands containing:";
            // 
            // edFindString
            // 
            this.edFindString.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right)));
            this.edFindString.Name = "edFindString";
            this.edFindString.Margin = new System.Windows.Forms.Padding(0, 2, 4, 2);
            this.edFindString.TabIndex = 4;
            this.edFindString.TextChanged += new System.EventHandler(this.edFindString_TextChanged);
            // 
            // btShowTable
            // 
            this.btShowTable.Name = "btShowTable";
            this.btShowTable.Margin = new System.Windows.Forms.Padding(0);
            this.btShowTable.Size = new Size(75, 25);
            this.btShowTable.TabIndex = 5;
            this.btShowTable.Click += new System.EventHandler(this.btShowTable_Click);
            this.btShowTable.Text = "&Show Table";
            // 
            // lbxCommandList
            // 
            this.lbxCommandList.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right)));
            this.lbxCommandList.Name = "lbxCommandList";
            this.lbxCommandList.Margin = new System.Windows.Forms.Padding(0, 12, 2, 2);
            this.lbxCommandList.Size = new Size(461, 94);
            this.lbxCommandList.TabIndex = 6;
            this.lbxCommandList.SelectedValueChanged += new System.EventHandler(this.lbxCommandList_SelectedValueChanged);
            // 
            // lbSelected
            // 
            this.lbSelected.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lbSelected.Name = "lbSelected";
            this.lbSelected.Margin = new System.Windows.Forms.Padding(0, 8, 2, 2);
            this.lbSelected.TabIndex = 7;
            this.lbSelected.Text = "Shor&tcuts for selected command:";
            // 
            // cbShortcuts
            // 
            this.cbShortcuts.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right)));
            this.cbShortcuts.Name = "cbShortcuts";
            this.cbShortcuts.Margin = new System.Windows.Forms.Padding(0, 2, 4, 2);
            this.cbShortcuts.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.cbShortcuts.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbShortcuts.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbShortcuts.TabIndex = 8;
            // 
            // btRemove
            // 
            this.btRemove.Name = "btRemove";
            this.btRemove.Margin = new System.Windows.Forms.Padding(0);
            this.btRemove.Size = new Size(75, 25);
            this.btRemove.TabIndex = 9;
            this.btRemove.Click += new System.EventHandler(this.btRemove_Click);
            this.btRemove.Text = "&Remove";
            // 
            // lbContext
            // 
            this.lbContext.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lbContext.Name = "lbContext";
            this.lbContext.Margin = new System.Windows.Forms.Padding(0, 8, 2, 2);
            this.lbContext.TabIndex = 10;
            this.lbContext.Text = "Use &new shortcut in:";
            // 
            // cbContexts
            // 
            this.cbContexts.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right)));
            this.cbContexts.Name = "cbContexts";
            this.cbContexts.Margin = new System.Windows.Forms.Padding(0, 2, 2, 2);
            this.cbContexts.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.cbContexts.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbContexts.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbContexts.TabIndex = 11;
            // 
            // lbShortCut
            // 
            this.lbShortCut.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lbShortCut.Name = "lbShortCut";
            this.lbShortCut.Margin = new System.Windows.Forms.Padding(2, 8, 2, 2);
            this.lbShortCut.TabIndex = 12;
            this.lbShortCut.Text = "&Press shortcut keys:";
            // 
            // edKeys
            // 
            this.edKeys.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right)));
            this.edKeys.Name = "edKeys";
            this.edKeys.Margin = new System.Windows.Forms.Padding(2, 2, 4, 2);
            this.edKeys.TabIndex = 13;
            this.edKeys.KeyDown += new System.Windows.Forms.KeyEventHandler(this.edKeys_KeyDown);
            this.edKeys.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.edKeys_KeyPress);
            this.edKeys.TextChanged += new System.EventHandler(this.edKeys_TextChanged);
            // 
            // btAssign
            // 
            this.btAssign.Name = "btAssign";
            this.btAssign.Margin = new System.Windows.Forms.Padding(0);
            this.btAssign.Size = new Size(75, 25);
            this.btAssign.TabIndex = 14;
            this.btAssign.Click += new System.EventHandler(this.btAssign_Click);
            this.btAssign.Text = "A&ssign";
            // 
            // lbUsedBy
            // 
            this.lbUsedBy.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lbUsedBy.Name = "lbUsedBy";
            this.lbUsedBy.Margin = new System.Windows.Forms.Padding(0, 8, 2, 2);
            this.lbUsedBy.TabIndex = 15;
            this.lbUsedBy.Text = "Shortcut c&urrently used by:";
            // 
            // cbCommands
            // 
            this.cbCommands.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right)));
            this.cbCommands.Name = "cbCommands";
            this.cbCommands.Margin = new System.Windows.Forms.Padding(0, 2, 2, 2);
            this.cbCommands.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.cbCommands.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbCommands.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbCommands.TabIndex = 16;
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.ColumnCount = 3;
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize)); //For Reset/Show Shortcut table
            this.tableLayoutPanel.Controls.Add(this.lbSchemeText, 0, 0);
            this.tableLayoutPanel.SetColumnSpan(this.lbSchemeText, 3);
            this.tableLayoutPanel.Controls.Add(this.cbScheme, 0, 1);
            this.tableLayoutPanel.SetColumnSpan(this.cbScheme, 2);
            this.tableLayoutPanel.Controls.Add(this.btReset, 2, 1);
            this.tableLayoutPanel.Controls.Add(this.lbCommandSearch, 0, 2);
            this.tableLayoutPanel.SetColumnSpan(this.lbCommandSearch, 3);
            this.tableLayoutPanel.Controls.Add(this.edFindString, 0, 3);
            this.tableLayoutPanel.SetColumnSpan(this.edFindString, 2);
            this.tableLayoutPanel.Controls.Add(this.btShowTable, 2, 3);
            this.tableLayoutPanel.Controls.Add(this.lbxCommandList, 0, 4);
            this.tableLayoutPanel.SetColumnSpan(this.lbxCommandList, 3);
            this.tableLayoutPanel.Controls.Add(this.lbSelected, 0, 5);
            this.tableLayoutPanel.SetColumnSpan(this.lbSelected, 3);
            this.tableLayoutPanel.Controls.Add(this.cbShortcuts, 0, 6);
            this.tableLayoutPanel.SetColumnSpan(this.cbShortcuts, 2);
            this.tableLayoutPanel.Controls.Add(this.btRemove, 2, 6);
            this.tableLayoutPanel.Controls.Add(this.lbContext, 0, 7);
            this.tableLayoutPanel.Controls.Add(this.lbShortCut, 1, 7);
            this.tableLayoutPanel.Controls.Add(this.cbContexts, 0, 8);
            this.tableLayoutPanel.Controls.Add(this.edKeys, 1, 8);
            this.tableLayoutPanel.Controls.Add(this.btAssign, 2, 8);
            this.tableLayoutPanel.Controls.Add(this.lbUsedBy, 0, 9);
            this.tableLayoutPanel.SetColumnSpan(this.lbUsedBy, 3);
            this.tableLayoutPanel.Controls.Add(this.cbCommands, 0, 10);
            this.tableLayoutPanel.SetColumnSpan(this.cbCommands, 3);
            this.tableLayoutPanel.Margin = new Padding(0);
            this.tableLayoutPanel.Padding = new Padding(8, 0, 0, 8);
            this.tableLayoutPanel.RowCount = 11;
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            // 
            // EnvShortcutOptions
            // 
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(400, 286);
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "EnvShortcutOptions";
            ((System.ComponentModel.ISupportInitialize)(this.cbScheme.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbShortcuts.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbContexts.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbCommands.Properties)).EndInit();
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void InitializeStrings()
        {
            // Replaces the designer texts with resource strings; this must run after
            // `InitializeComponent` has created the controls.
            lbSchemeText.Text = ShellRes.EnvShortcutOptions_lbSchemeText_Text;
            btReset.Text = ShellRes.EnvShortcutOptions_btReset_Text;
            lbCommandSearch.Text = ShellRes.EnvShortcutOptions_lbCommandSearch_Text;
            lbSelected.Text = ShellRes.EnvShortcutOptions_lbSelected_Text;
            btRemove.Text = ShellRes.EnvShortcutOptions_btRemove_Text;
            lbContext.Text = ShellRes.EnvShortcutOptions_lbContext_Text;
            lbShortCut.Text = ShellRes.EnvShortcutOptions_lbShortCut_Text;
            btAssign.Text = ShellRes.EnvShortcutOptions_btAssign_Text;
            lbUsedBy.Text = ShellRes.EnvShortcutOptions_lbUsedBy_Text;
            btShowTable.Text = ShellRes.EnvShortcutOptions_btShowTable_Text;
        }
        #endregion

        #region Handlers

        private void edFindString_TextChanged(object sender, EventArgs e)
        {
            UpdateCommandList();
        }

        private void lbxCommandList_SelectedValueChanged(object sender, EventArgs e)
        {
            UpdateShortcutList();
        }

        private void btRemove_Click(object sender, EventArgs e)
        {
            // Remove is enabled only when the combo holds an entry, and it always has one selected
            // then. The binding is removed by command name, group, context and both strokes.
            IShortcutTableEntry shortcutToRemove = (IShortcutTableEntry)(this.cbShortcuts.SelectedItem);
            currentScheme.RemoveCommandShortcut(
                shortcutToRemove.Command.Name,
                shortcutToRemove.Command.Group,
                shortcutToRemove.Table.ContextName,
                shortcutToRemove.FirstKey,
                shortcutToRemove.SecondKey
            );

            this.cbShortcuts.Properties.Items.Remove(shortcutToRemove);

            // After the removal, the scheme is marked for saving and the combo is rebuilt from the
            // scheme. The conflict list is refreshed because the removed chord may be the one
            // currently shown in the key editor.
            SetModifiedFlag(currentScheme);
            UpdateShortcutList();
            UpdateSameCommandsList();
        }

        private void btReset_Click(object sender, EventArgs e)
        {
            if (!ServiceManager.Messages.AskQuestion(null, ShellSR.ShortcutResetQuestion))
                return;

            // Read by `ApplyChanges` and `DiscardChanges` as the reset marker.
            this.btReset.Tag = (bool)true;

            // Every scheme is reloaded with `true` below, which discards edits made so far, so the
            // edit list is emptied first.
            this.modifiedSchemes.Clear();
            foreach (IShortcutScheme scheme in shortcutManager.Schemes)
                scheme.Load(true);

            UpdateShortcutList();
            UpdateSameCommandsList();

            // After a reset, the first scheme is selected in the combo box and becomes the
            // manager's active scheme on apply; the combo's change handler then refreshes the view.
            this.cbScheme.SelectedItem = shortcutManager.Schemes[0];
        }

        private void btShowTable_Click(object sender, EventArgs e)
        {
            // One row is built per command and binding pair, in command-list order. A command with
            // no binding gets a single row with a null entry.
            ShortcutsTableForm form = new ShortcutsTableForm();
            List<ShortcutsListItem> lstItems = new List<ShortcutsListItem>();

            foreach (Command command in commandList.Values)
            {
                List<IShortcutTableEntry> shList = GetShortcutsForCommand(command);
                if (shList.Count > 0)
                    foreach (IShortcutTableEntry entry in shList)
                        lstItems.Add(new ShortcutsListItem(command.ToString(), entry));
                else
                    lstItems.Add(new ShortcutsListItem(command.ToString(), null));
            }

            form.Initialize(this.currentScheme.DisplayName, lstItems);
            form.ShowDialog();
            // `ShowDialog` returns only when the form is closed, so the form can be disposed right
            // after.
            form.Dispose();
        }

        private void btAssign_Click(object sender, EventArgs e)
        {
            ICommand selectedCommand = (ICommand)lbxCommandList.SelectedItem;
            IShortcutContext selectedContext = (IShortcutContext)(cbContexts.SelectedItem);
            IShortcutTableEntry newShortcut = null;

            // Assigning needs a selected command, a current scheme, at least one recorded stroke,
            // and a context with a name.
            if (selectedCommand != null && currentScheme != null)
                if (firstKey != System.Windows.Forms.Shortcut.None || secondKey != System.Windows.Forms.Shortcut.None)
                    if (selectedContext != null && selectedContext.Name != null)
                    {
                        currentScheme.AssignCommandShortcut(
                            selectedCommand.Name,
                            selectedCommand.Group,
                            selectedContext.Name,
                            firstKey,
                            secondKey
                        );

                        this.SetModifiedFlag(currentScheme);

                        // The combo is rebuilt from the scheme, then the entry matching the
                        // recorded chord is selected. If several contexts carry the same chord,
                        // the last match wins.
                        UpdateShortcutList();

                        for (int i = 0; i < cbShortcuts.Properties.Items.Count; i++)
                        {
                            newShortcut = (IShortcutTableEntry)cbShortcuts.Properties.Items[i];
                            if (newShortcut.FirstKey == firstKey && newShortcut.SecondKey == secondKey)
                                cbShortcuts.SelectedIndex = i;
                        }

                        // Both strokes are cleared, so the editor text becomes empty. Its
                        // `TextChanged` then empties the conflict list and disables Assign.
                        firstKey = System.Windows.Forms.Shortcut.None;
                        secondKey = System.Windows.Forms.Shortcut.None;
                        UpdateShortcutEditor();
                    }
        }

        private void edKeys_KeyDown(object sender, KeyEventArgs e)
        {
            // Marked handled so the editor never changes its own text; `UpdateShortcutEditor`
            // alone writes it.
            e.Handled = true;

            // Pressing only Ctrl, Shift, Alt or Caps Lock records nothing, so holding a modifier
            // does not create a stroke.
            if (e.KeyCode == Keys.ControlKey || e.KeyCode == Keys.ShiftKey || e.KeyCode == Keys.Menu || e.KeyCode == Keys.Capital)
                return;

            // A bare Backspace deletes the last stroke: the second if present, otherwise the
            // first.
            if (e.Modifiers == Keys.None && e.KeyCode == Keys.Back)
            {
                if (secondKey != System.Windows.Forms.Shortcut.None)
                    secondKey = System.Windows.Forms.Shortcut.None;
                else
                    firstKey = System.Windows.Forms.Shortcut.None;
            }
            else
            {
                if (!ValidKeyShortcut(e))
                    return;

                // A valid press after a complete chord starts over. For example, Ctrl+K, Ctrl+C,
                // then Ctrl+X leaves just Ctrl+X.
                if (firstKey != System.Windows.Forms.Shortcut.None && secondKey != System.Windows.Forms.Shortcut.None)
                    this.firstKey = this.secondKey = System.Windows.Forms.Shortcut.None;

                if (firstKey == System.Windows.Forms.Shortcut.None || secondKey != System.Windows.Forms.Shortcut.None)
                {
                    firstKey = (System.Windows.Forms.Shortcut)e.KeyData;
                    secondKey = System.Windows.Forms.Shortcut.None;
                }
                else
                    this.secondKey = (System.Windows.Forms.Shortcut)e.KeyData;
            }

            UpdateShortcutEditor();
        }

        private void edKeys_TextChanged(object sender, EventArgs e)
        {
            UpdateSameCommandsList();
        }

        private void edKeys_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Blocks the typed character, since the key editor shows only the formatted chord.
            e.Handled = true;
        }

        private void cbScheme_SelectedValueChanged(object sender, System.EventArgs e)
        {
            // Returns early when the selection did not actually change, which also covers the
            // initial selection made in `InitializeSchemes`.
            if (currentScheme == (IShortcutScheme)cbScheme.SelectedItem)
                return;

            currentScheme = (IShortcutScheme)cbScheme.SelectedItem;

            // A scheme is reloaded only if it has no pending edits and no reset happened.
            // Switching back to an edited scheme therefore keeps its unsaved bindings.
            if (!modifiedSchemes.Contains(currentScheme) && this.btReset.Tag == null)
                currentScheme.Load(false);

            UpdateShortcutList();
            InitializeContexts();
            UpdateSameCommandsList();
        }

        #endregion
    }
}
