/*
 * Lets the user edit keyboard shortcut schemes inside an options dialog. The constructor fills the
 * scheme, context and command lists from the shortcut manager. Picking a command shows its
 * shortcuts in every context of the working scheme fActiveScheme. Key presses in edKeys are
 * captured into a one- or two-key chord (k1, k2), and the chord's current users are listed as
 * conflicts. Assign and Remove change fActiveScheme in memory and record it in fModifiedSchemes;
 * ApplyChanges saves, unloads the other schemes and makes fActiveScheme the manager's active one,
 * while DiscardChanges reloads. A non-null btReset.Tag marks that Reset was used and changes how
 * applying, discarding and switching schemes behave.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel.Composition;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using Devart.Shell.Common;
using Devart.Shell.Controls;
using Devart.Common;

namespace Devart.Shell.OptionPages
{
  /// <summary>
  /// The attribute values identify the page by Id, Order, Category, Name, Resource and Feature to
  /// whatever reads OptionPage metadata. The base class BaseOptionsControl supplies the
  /// ApplyChanges, DiscardChanges and LoadToControls hooks overridden below.
  /// </summary>
  [OptionPage(Id="EnvKeyboard",
    Order=10,
    Category="Environment",
    Name="OptionsForm_Keyboard",
    Resource=typeof(ShellSR),
    Feature="Shortcuts")]
  [EnvironmentOptionPageCategory]
  internal class EnvShortcutOptionsPage : BaseOptionsControl
	{
    #region Declarations
    /// <summary>
    /// InitializeComponent never assigns this container, so it stays null and Dispose skips it.
    /// </summary>
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// These controls are created and placed in InitializeComponent; LoadResources then replaces
    /// the designer texts of the labels and buttons.
    /// </summary>
    private DevExpress.XtraEditors.LabelControl lbSchemeText;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
    private DevExpress.XtraEditors.LabelControl lbCommandSearch;
    private DevExpress.XtraEditors.LabelControl lbSelected;
    private DevExpress.XtraEditors.LabelControl lbContext;
    private DevExpress.XtraEditors.LabelControl lbShortCut;
    private DevExpress.XtraEditors.LabelControl lbUsedBy;
    private DevExpress.XtraEditors.SimpleButton btReset;
    private DevExpress.XtraEditors.SimpleButton btShowTable;
    private DevExpress.XtraEditors.SimpleButton btRemove;
    private DevExpress.XtraEditors.SimpleButton btAssign;
    /// <summary>
    /// Holds IShortcutScheme objects ordered by display name. Changing the selection switches
    /// fActiveScheme in cbScheme_SelectedValueChanged.
    /// </summary>
    private DevExpress.XtraEditors.ComboBoxEdit cbScheme;
    private DevExpress.XtraEditors.TextEdit edFindString;
    /// <summary>
    /// Holds the IShortcutTableEntry objects of the selected command; btRemove acts on its selected
    /// item.
    /// </summary>
    private DevExpress.XtraEditors.ComboBoxEdit cbShortcuts;
    /// <summary>
    /// Holds IShortcutContext objects. The selection is the context that Assign writes into, and
    /// BuildConflicts uses it to preselect a conflict.
    /// </summary>
    private DevExpress.XtraEditors.ComboBoxEdit cbContexts;
    /// <summary>
    /// Nothing is typed into this box directly: its KeyDown and KeyPress handlers swallow input,
    /// and BuildKeys rewrites its text from k1 and k2.
    /// </summary>
    private DevExpress.XtraEditors.TextEdit edKeys;
    /// <summary>
    /// Holds formatted "command (shortcut)" strings, one for each entry that already uses the
    /// captured chord.
    /// </summary>
    private DevExpress.XtraEditors.ComboBoxEdit cbCommands;
    /// <summary>
    /// Holds the ICommand objects from fCommandList whose text matches the filter in edFindString.
    /// </summary>
    private DevExpress.XtraEditors.ListBoxControl lbxCommandList;

    #region Local declarations
    /// <summary>
    /// Set from ServiceManager in the constructor; its Schemes and Contexts collections feed every
    /// list on the page.
    /// </summary>
    IShortcutManager fShortcutManager;
    /// <summary>
    /// The scheme being edited. It may differ from the manager's ActiveScheme until ApplyChanges
    /// assigns it there.
    /// </summary>
    private IShortcutScheme fActiveScheme;
    /// <summary>
    /// Keyed by the command's text concatenated with its group, so the commands are kept in order
    /// of that combined text.
    /// </summary>
    private System.Collections.SortedList fCommandList;
    /// <summary>
    /// Schemes changed by Assign or Remove since the last apply, discard or reset;
    /// RegisterModifiedScheme keeps each scheme in it at most once.
    /// </summary>
    private ArrayList fModifiedSchemes = new ArrayList();
    /// <summary>
    /// Together k1 and k2 form the chord being entered, with Shortcut.None meaning empty.
    /// edKeys_KeyDown only fills k2 once k1 is set.
    /// </summary>
    Shortcut k1; // first key
    Shortcut k2; // second key
    #endregion
    #endregion

    #region Construction/destruction

    /// <summary>
    /// Order matters. InitializeComponent must create the controls before the Load methods fill
    /// them. LoadSchemes sets fActiveScheme before selecting it in cbScheme, so the selection
    /// handler that fires then returns at once.
    /// </summary>
    public EnvShortcutOptionsPage() : base()
    {
      this.fShortcutManager = ServiceManager.Shortcuts;
      this.InitializeComponent();

      this.LoadResources();
      this.LoadSchemes();
      this.LoadContexts();
      this.LoadCommands();

      // These stay disabled until BuildShortcutsTable finds entries or BuildConflicts sees a
      // captured chord.
      this.btRemove.Enabled = false;
      this.btAssign.Enabled = false;
      this.cbShortcuts.Enabled = false;
      this.cbCommands.Enabled = false;
    }

    /// <summary>
    /// Disposes the component container when there is one, then defers to the base control.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if (this.components != null)
        {
          this.components.Dispose();
        }
      }
      base.Dispose( disposing );
    }
    #endregion

    #region Properties
    /// <summary>
    /// Ties the page to the keyboard options help topic.
    /// </summary>
    public override string HelpKeyword
    {
      get { return CommonHelpKeywords.OptionsEnvironmentKeyboard; }
    }
    #endregion

    #region Control methods
    /// <summary>
    /// Commits the page's edits in three steps: save, unload every scheme but the working one, then
    /// activate the working scheme or refresh the contexts.
    /// </summary>
    public override void ApplyChanges()
    {
      // btReset_Click sets this Tag; any non-null value means Reset was confirmed.
      bool reset = this.btReset.Tag != null;

      // Edited schemes get Save(false). For the others, && binds tighter than ||, so the test
      // reads (reset && !IsStoredOnDisk) || !IsDefaultSchemeFile. For example, with no reset, a
      // scheme whose IsDefaultSchemeFile is false still gets Save(true). The foreach casts each
      // item to ShortcutScheme, so every scheme must be that class or the loop throws
      // InvalidCastException.
      foreach (ShortcutScheme scheme in this.fShortcutManager.Schemes)
      {
        if (this.fModifiedSchemes.Contains(scheme))
          scheme.Save(false);
        else if (reset && !scheme.IsStoredOnDisk || !scheme.IsDefaultSchemeFile)
          scheme.Save(true);
      }
      // The list is emptied once its schemes are saved, so a later DiscardChanges does not treat
      // them as pending.
      this.fModifiedSchemes.Clear();
      
      // Unloading comes after the save loop, so every edit has been written before the other
      // schemes are dropped from memory.
      foreach (IShortcutScheme scheme in this.fShortcutManager.Schemes)
      {
        if (scheme != this.fActiveScheme)
          scheme.Unload();
      }

      // If the working scheme is not yet active it is assigned to the manager. Otherwise only the
      // else branch rebuilds each context's shortcut indexes, so edits to the already active
      // scheme take effect.
      if (this.fShortcutManager.ActiveScheme != this.fActiveScheme)
        this.fShortcutManager.ActiveScheme = this.fActiveScheme;
      else
      {
        // rebuild caches
        foreach (ShortcutContext context in this.fShortcutManager.Contexts)
          context.RebuildShortcutIndexes();
      }
    }

    /// <summary>
    /// Reloads the manager's active scheme and unloads the rest, but only after a reset or an edit
    /// to that active scheme. When only other schemes were edited, nothing is reloaded and just the
    /// list is cleared.
    /// </summary>
    public override void DiscardChanges()
    {
      if (this.btReset.Tag != null || this.fModifiedSchemes.Contains(this.fShortcutManager.ActiveScheme))
      {
        foreach (ShortcutScheme scheme in this.fShortcutManager.Schemes)
        {
          if (this.fShortcutManager.ActiveScheme == scheme)
            scheme.Load(false);
          else
            scheme.Unload();
        }
      }
      this.fModifiedSchemes.Clear();
    }

    /// <summary>
    /// Enter in edKeys works like Assign when a first key has been captured. It is reported as
    /// handled in either case, so it never reaches base dialog-key processing.
    /// </summary>
    protected override bool ProcessDialogKey(Keys keyData)
    {
      if (this.ActiveControl == this.edKeys && keyData == Keys.Return)
      {
        if (keyData == Keys.Return && this.k1 != Shortcut.None)
          this.btAssign_Click(null, EventArgs.Empty);
        return true;
      }
      return base.ProcessDialogKey (keyData);
    }

    /// <summary>
    /// Rebuilds the command list with the current filter and selects the first context, which
    /// assumes the manager has at least one.
    /// </summary>
    public override void LoadToControls()
    {
      this.BuildCommandList();
      this.cbContexts.SelectedIndex = 0;
    }

    #endregion

    #region Local methods
    /// <summary>
    /// Fills cbScheme in display-name order. SortedList.Add throws ArgumentException if two schemes
    /// share a DisplayName.
    /// </summary>
    private void LoadSchemes()
    {
      // This is set before the combo selection at the end, so cbScheme_SelectedValueChanged finds
      // it equal and skips reloading.
      this.fActiveScheme = this.fShortcutManager.ActiveScheme;

      SortedList schemes = new SortedList();

      foreach (IShortcutScheme scheme in this.fShortcutManager.Schemes)
        schemes.Add(scheme.DisplayName, scheme);

      this.cbScheme.Properties.Items.Clear();

      foreach (IShortcutScheme scheme in schemes.Values)
        this.cbScheme.Properties.Items.Add(scheme);

      this.cbScheme.SelectedItem = this.fActiveScheme;
      // With a single scheme there is nothing to choose, so the combo is disabled.
      this.cbScheme.Enabled = this.cbScheme.Properties.Items.Count > 1;
    }

    /// <summary>
    /// Lists the manager's contexts in its own order. It runs again after each scheme change.
    /// </summary>
    private void LoadContexts()
    {
      this.cbContexts.Properties.Items.Clear();
      foreach (IShortcutContext context in this.fShortcutManager.Contexts)
        this.cbContexts.Properties.Items.Add(context);
    }

    /// <summary>
    /// Keeps only commands with a non-empty Category, and drops any command whose single control is
    /// a SubMenuControl. Duplicate text-plus-group keys make SortedList.Add throw. The cast
    /// requires the commands service to be a CommandService.
    /// </summary>
    private void LoadCommands()
    {
      this.fCommandList = new SortedList();

      // The key concatenates the command's ToString text with its Group. For example, text "Open"
      // with group "File" gives the key "OpenFile".
      foreach (ICommand command in ((CommandService) ServiceManager.Commands).GetCommandList())
        if (!String.IsNullOrEmpty(command.Category))
          if (command.Controls.Count != 1 || !(command.Controls[0] is SubMenuControl))
            this.fCommandList.Add(command + command.Group, command);
    }

    /// <summary>
    /// Refills lbxCommandList with the commands whose text contains the filter, ignoring case.
    /// </summary>
    private void BuildCommandList()
    {
      String searchString = this.edFindString.Text;
      this.lbxCommandList.BeginUpdate();
      this.lbxCommandList.Items.Clear();

      foreach (ICommand command in this.fCommandList.Values)
      {
        // A blank or whitespace-only filter shows every command. Otherwise the untrimmed filter is
        // matched as an upper-cased substring, so "open" matches "Open File" but " open" needs the
        // leading space.
        if (searchString.Trim() == String.Empty || 
            command.ToString().ToUpper().IndexOf(searchString.ToUpper()) > -1)
          this.lbxCommandList.Items.Add(command);
      }

      // Selecting the first item raises SelectedValueChanged, which runs BuildShortcutsTable for
      // it. With no matches nothing fires, so the shortcut combo is cleared here instead.
      if (this.lbxCommandList.Items.Count > 0)
        this.lbxCommandList.SelectedItem = this.lbxCommandList.Items[0];
      else
      {
        this.cbShortcuts.Properties.Items.Clear();
        this.cbShortcuts.Text = String.Empty;
      }
      // BeginUpdate and EndUpdate bracket the refill so the list redraws once.
      this.lbxCommandList.EndUpdate();      
    }

    /// <summary>
    /// Shows the selected command's shortcuts from the working scheme and enables Remove only when
    /// at least one exists.
    /// </summary>
    private void BuildShortcutsTable()
    {
      // With no working scheme it returns before clearing, so the previous items stay.
      if (this.fActiveScheme == null)
        return;

      this.cbShortcuts.Properties.Items.Clear();
      this.cbShortcuts.Text = String.Empty;
      this.btRemove.Enabled = false;
      this.cbShortcuts.Enabled = false;

      ICommand command = (ICommand) this.lbxCommandList.SelectedItem;

      if (command == null)
        return;

      // An empty result leaves the combo and Remove disabled from the reset above.
      List<IShortcutTableEntry> entries = GetCommandEntries(command);
      if (entries.Count == 0)
        return;

      this.cbShortcuts.Properties.Items.AddRange(entries);
      // The first entry found is selected by default. btAssign_Click later reselects the newly
      // added one.
      this.cbShortcuts.SelectedItem = entries[0];
      this.btRemove.Enabled = true;
      this.cbShortcuts.Enabled = true;
    }

    /// <summary>
    /// Collects every entry bound to the command, context by context in the manager's order, then
    /// in each table's own order.
    /// </summary>
    private List<IShortcutTableEntry> GetCommandEntries(ICommand command)
    {
      List<IShortcutTableEntry> entries = new List<IShortcutTableEntry>();
      foreach (IShortcutContext context in this.fShortcutManager.Contexts)
      {
        // Tables are looked up by context name in the working scheme; a context with no table adds
        // nothing.
        IShortcutTable table = this.fActiveScheme.ShortcutTables[context.Name];
        if (table != null)
          foreach (IShortcutTableEntry entry in table)
            if (entry.Command == command)
              entries.Add(entry);
      }
      return entries;
    }

    /// <summary>
    /// Turns k1 and k2 into edKeys text: the KeyToString text of k1, plus ", " and the text of k2
    /// when a second key exists. Two empty keys give an empty string.
    /// </summary>
    private void BuildKeys()
    {
      String newShortcut = String.Empty;

      if (this.k1 != Shortcut.None)
        newShortcut = ShortcutTableEntry.KeyToString((Keys) this.k1, true);
      if (this.k2 != Shortcut.None)
        newShortcut += ", " + ShortcutTableEntry.KeyToString((Keys) this.k2, true);
      // Writing only on a real change means TextChanged, and with it BuildConflicts, runs only
      // when the chord changed. The caret is then placed at the end.
      if (this.edKeys.Text != newShortcut)
      {
        this.edKeys.Text = newShortcut;
        this.edKeys.SelectionStart = this.edKeys.Text.Length;
      }
    }
    
    /// <summary>
    /// Enables Assign whenever edKeys has a chord, and lists the scheme's entries that GetConflicts
    /// returns for k1 and k2.
    /// </summary>
    private void BuildConflicts()
    {
      this.btAssign.Enabled = this.edKeys.Text != String.Empty;
      this.cbCommands.Properties.Items.Clear();
      this.cbCommands.Text = String.Empty;
      this.cbCommands.Enabled = false;

      bool sameContext = false;
      int itemIndex;
      String itemFormat = "{0} ({1})";
      if (this.edKeys.Text != String.Empty && this.fActiveScheme != null)
      {
        // Each conflict adds one formatted line. When an entry's table belongs to the context
        // chosen in cbContexts, its line is selected, so the last such match wins.
        foreach (IShortcutTableEntry entry in this.fActiveScheme.GetConflicts(this.k1, this.k2))
        {
          itemIndex = this.cbCommands.Properties.Items.Add(String.Format(CultureInfo.CurrentCulture, itemFormat, entry.Command.ToString(), entry.ToString()));
          if (this.cbContexts.SelectedItem != null && entry.Table.ContextName == ((IShortcutContext) this.cbContexts.SelectedItem).Name)
          {
            this.cbCommands.SelectedIndex = itemIndex;
            sameContext = true;
          }
        }
        
        // When no conflict is in the chosen context, the first item of cbShortcuts is tried as the
        // selection. Failing that, index 0 is used.
        if (!sameContext && this.cbShortcuts.Properties.Items.Count > 0)
          this.cbCommands.SelectedItem = this.cbShortcuts.Properties.Items[0];
        
        if (this.cbCommands.SelectedIndex < 0)
          this.cbCommands.SelectedIndex = 0;

        // The conflict list is enabled only when at least one conflict was found.
        if (this.cbCommands.Properties.Items.Count > 0)
          this.cbCommands.Enabled = true;
      }
    }

    /// <summary>
    /// Adds a scheme only if it is not already listed, so each edited scheme is saved once.
    /// </summary>
    private void RegisterModifiedScheme(IShortcutScheme scheme)
    {
      if (!this.fModifiedSchemes.Contains(scheme))
        this.fModifiedSchemes.Add(scheme);
    }

    /// <summary>
    /// Decides whether a key press becomes part of the chord; false leaves k1 and k2 unchanged. F1
    /// to F24 and Delete are always taken, with or without modifiers.
    /// </summary>
    private bool CaptureShortcut(KeyEventArgs e)
    {
      // Keys 112..135 are F1..F24 key codes.
      if (e.KeyCode >= Keys.F1 && e.KeyCode <= Keys.F24)
        return true;

      // Tab alone, or with Shift or Alt, is left for focus navigation. Only a Tab with Control but
      // neither Shift nor Alt is captured.
      if (e.KeyCode == Keys.Tab)
      {
        if (e.Modifiers == Keys.None || ((e.Modifiers & Keys.Shift) == Keys.Shift) || ((e.Modifiers & Keys.Alt) == Keys.Alt))
          return false;
        else
          return true;
      }

      if (e.KeyCode == Keys.Delete)
        return true;

      // Navigation, editing and punctuation keys count only with some modifier, so a bare Space or
      // Left is ignored.
      if (e.KeyCode == Keys.Home ||
          e.KeyCode == Keys.End ||
          e.KeyCode == Keys.Insert ||
          e.KeyCode == Keys.PageUp ||
          e.KeyCode == Keys.PageDown ||
          e.KeyCode == Keys.Down ||
          e.KeyCode == Keys.Space ||
          e.KeyCode == Keys.Enter ||
          e.KeyCode == Keys.Back ||
          e.KeyCode == Keys.Left ||
          e.KeyCode == Keys.Right ||
          e.KeyCode == Keys.Up ||
          e.KeyCode == Keys.Cancel ||
          e.KeyCode == Keys.OemPeriod ||
          e.KeyCode == Keys.OemQuotes ||
          e.KeyCode == Keys.OemSemicolon ||
          e.KeyCode == Keys.Oemcomma ||
          e.KeyCode == Keys.Oemtilde ||
          e.KeyCode == Keys.OemMinus ||
          e.KeyCode == Keys.OemBackslash ||
          e.KeyCode == Keys.OemQuestion ||
          e.KeyCode == Keys.OemPipe ||
          e.KeyCode == Keys.OemOpenBrackets ||
          e.KeyCode == Keys.OemCloseBrackets)
        return e.Modifiers != Keys.None;

      // if we have selection between Keys.D0 and Keys.Z
      if (e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.Z)
      {
        // Digits and letters need Control or Alt as a first key, while plain or Shift-only presses
        // are ignored. As a second key they are accepted bare, so Ctrl+K followed by C gives k1 =
        // Ctrl+K and k2 = C.
        if (k1 == Shortcut.None)
        {
          if (e.Modifiers == Keys.None ||
              ((e.Modifiers & (Keys.Shift | Keys.Control | Keys.Alt)) == Keys.Shift))
            return false;
        }
        return true;
      }

      // Any key not listed above is not captured.
      return false;
    }

    /// <summary>
    /// After base preview, on an F1 key-down while edKeys has focus, it drains pending messages in
    /// that one message range, so F1 can be taken as a shortcut key. The base result is returned
    /// unchanged.
    /// </summary>
    protected override bool ProcessKeyPreview(ref Message m)
    {
      bool result = base.ProcessKeyPreview (ref m);
      // WM_KEYDOWN
      if (m.Msg == 0x0100)
        if (m.WParam.ToInt32() == (int) Keys.F1 && this.edKeys.Focused)
        {
          // remove pending WM_HELP messages
          Devart.Common.NativeMethods.Message nativeMsg = new Devart.Common.NativeMethods.Message();
          // The empty body is intended: the loop repeats until PeekMessage reports no further
          // matching message.
          do
          {
          } while (Devart.Common.UnsafeNativeMethods.PeekMessage(ref nativeMsg, 0, 0x004D, 0x004D, 1));
        }

      return result;
    }

    /// <summary>
    /// While edKeys has focus every character is reported handled, and the base is not called at
    /// all, so mnemonic characters cannot trigger other controls.
    /// </summary>
    protected override bool ProcessDialogChar(char charCode)
    {
      return this.edKeys.Focused || base.ProcessDialogChar(charCode);
    }
    #endregion
    #region Event handlers

    /// <summary>
    /// After a confirmation, reloads every scheme with Load(true), marks the reset and refreshes
    /// the shortcut and conflict views. Declining the question changes nothing.
    /// </summary>
    private void btReset_Click(object sender, EventArgs e)
    {
      if (!ServiceManager.Messages.AskQuestion(null, ShellSR.ShortcutResetQuestion))
        return;

      // ApplyChanges, DiscardChanges and cbScheme_SelectedValueChanged all test this flag.
      this.btReset.Tag = true;
      // Pending edits are dropped because every scheme is reloaded next; ApplyChanges then saves
      // through its reset branch.
      this.fModifiedSchemes.Clear();
      foreach (IShortcutScheme scheme in this.fShortcutManager.Schemes)
        scheme.Load(true);

      this.BuildShortcutsTable();
      this.BuildConflicts();
      // Schemes[0] is selected on the page and becomes the manager's active scheme on apply. The
      // combo's change handler then skips reloading because the reset flag is set.
      this.cbScheme.SelectedItem = this.fShortcutManager.Schemes[0];
    }

    /// <summary>
    /// Shows a modal table of every loaded command, not just the filtered ones, with one row per
    /// shortcut. A command with no shortcut gets one row with a null entry.
    /// </summary>
    private void btShowTable_Click(object sender, EventArgs e)
    {
      ShortcutsTableForm tableForm = new ShortcutsTableForm();

      List<ShortcutsListItem> items = new List<ShortcutsListItem>();
      // The foreach casts each value to the Command class, so every command must be that class.
      foreach (Command command in this.fCommandList.Values)
      {
        List<IShortcutTableEntry> entries = this.GetCommandEntries(command);
        if (entries.Count > 0)
          foreach (IShortcutTableEntry entry in entries)
            items.Add(new ShortcutsListItem(command.ToString(), entry));
        else
          items.Add(new ShortcutsListItem(command.ToString(), null));
      }

      // fActiveScheme supplies the table's title and must be non-null here.
      tableForm.Initialize(this.fActiveScheme.DisplayName, items);
      tableForm.ShowDialog();
      tableForm.Dispose();
    }

    /// <summary>
    /// Also invoked from ProcessDialogKey with a null sender. It needs a selected command, a
    /// working scheme, at least one captured key and a context with a name; otherwise it does
    /// nothing.
    /// </summary>
    private void btAssign_Click(object sender, EventArgs e)
    {
      ICommand command = (ICommand) this.lbxCommandList.SelectedItem;
      IShortcutContext context = (IShortcutContext) this.cbContexts.SelectedItem;
      IShortcutTableEntry newEntry = null;

      if (command != null && this.fActiveScheme != null)
        if (this.k1 != Shortcut.None || this.k2 != Shortcut.None)
          if (context != null && context.Name != null)
          {
            // The chord is bound in the selected context, and the scheme is recorded so that
            // ApplyChanges saves it.
            this.fActiveScheme.AssignCommandShortcut (command.Name, command.Group, context.Name,  this.k1, this.k2);
            this.RegisterModifiedScheme(this.fActiveScheme);
            this.BuildShortcutsTable();

            // After the rebuild it selects the entry whose keys equal the new chord; if several
            // match, the last one wins.
            for (int i = 0; i < this.cbShortcuts.Properties.Items.Count; i++)
            {
              newEntry = (IShortcutTableEntry) this.cbShortcuts.Properties.Items[i];
              if (newEntry.FirstKey == this.k1 && newEntry.SecondKey == this.k2)
                this.cbShortcuts.SelectedIndex = i;
            }

            // The chord is cleared, and BuildKeys empties edKeys, whose TextChanged then refreshes
            // the conflicts and disables Assign.
            this.k1 = Shortcut.None;
            this.k2 = Shortcut.None;
            this.BuildKeys();
          }
    }

    /// <summary>
    /// Builds the chord from key presses. Handled is set first so the text box never inserts
    /// characters itself.
    /// </summary>
    private void edKeys_KeyDown(object sender, KeyEventArgs e)
    {
      e.Handled = true;

      // Pressing only Control, Shift, Alt (Menu) or Caps Lock changes nothing, so the modifier is
      // read with the real key later.
      if (e.KeyCode == Keys.ControlKey || e.KeyCode == Keys.ShiftKey || 
          e.KeyCode == Keys.Menu || e.KeyCode == Keys.CapsLock)
        return;

      // A bare Backspace removes the last key, k2 first and then k1. For example, "Ctrl+K, C"
      // becomes "Ctrl+K" and then empty.
      if (e.Modifiers == Keys.None && e.KeyCode == Keys.Back)
      {
        // if backspace and no non-modifier pressed, reset
        if (this.k2 != Shortcut.None)
          this.k2 = Shortcut.None;
        else
          this.k1 = Shortcut.None;
      }
      else
      {
        if (!this.CaptureShortcut(e))
          return;

        // A third captured key starts a new chord: both keys are cleared, so it becomes k1.
        if (this.k1 != Shortcut.None && this.k2 != Shortcut.None)
          this.k1 = this.k2 = Shortcut.None;

        if (this.k1 == Shortcut.None || this.k2 != Shortcut.None)
        {
          // KeyData carries the modifiers, so k1 holds the full combination, for example Ctrl+K.
          this.k1 = (Shortcut) e.KeyData;
          this.k2 = Shortcut.None;
        }
        else
          this.k2 = (Shortcut) e.KeyData;
      }

      this.BuildKeys();
    }

    /// <summary>
    /// BuildKeys only writes changed text, so this runs once per real change of the chord.
    /// </summary>
    private void edKeys_TextChanged(object sender, EventArgs e)
    {
      this.BuildConflicts();
    }

    /// <summary>
    /// Wired to the list's SelectedValueChanged event, so it runs for each new selection, including
    /// the one set by BuildCommandList.
    /// </summary>
    private void lbxCommands_SelectedIndexChanged(object sender, EventArgs e)
    {
      this.BuildShortcutsTable();
    }

    /// <summary>
    /// Swallows the character so it never appears in edKeys.
    /// </summary>
    private void edKeys_KeyPress(object sender, KeyPressEventArgs e)
    {
      e.Handled = true;
    }

    /// <summary>
    /// Removes the selected entry's keys from the working scheme, using the entry's own context
    /// rather than cbContexts. btRemove is enabled only while BuildShortcutsTable has entries to
    /// select.
    /// </summary>
    private void btRemove_Click(object sender, EventArgs e)
    {
      IShortcutTableEntry entry = (IShortcutTableEntry) this.cbShortcuts.SelectedItem;
      this.fActiveScheme.RemoveCommandShortcut(entry.Command.Name, 
        entry.Command.Group, entry.Table.ContextName, entry.FirstKey, entry.SecondKey);
      this.cbShortcuts.Properties.Items.Remove(entry);
      this.RegisterModifiedScheme(this.fActiveScheme);
      // The rebuild refills cbShortcuts from the scheme, and BuildConflicts drops the removed
      // entry from the conflict list.
      this.BuildShortcutsTable();
      this.BuildConflicts();
    }

    /// <summary>
    /// The list is refiltered on every keystroke in the search box.
    /// </summary>
    private void edFindString_TextChanged(object sender, EventArgs e)
    {
      this.BuildCommandList();
    }

    /// <summary>
    /// Switches the working scheme when another one is picked; picking the current one again
    /// returns at once.
    /// </summary>
    private void cbScheme_SelectedValueChanged(object sender, EventArgs e)
    {
      if (this.fActiveScheme == (IShortcutScheme) this.cbScheme.SelectedItem)
        return;

      this.fActiveScheme = (IShortcutScheme) this.cbScheme.SelectedItem;

      // A scheme is reloaded from storage only if it has no pending edits and no reset happened;
      // otherwise its in-memory state is kept.
      if (!this.fModifiedSchemes.Contains(this.fActiveScheme) &&
        this.btReset.Tag == null)
        this.fActiveScheme.Load(false);

      // The views are rebuilt after fActiveScheme changes so that they read the new scheme.
      this.BuildShortcutsTable();
      this.LoadContexts();
      this.BuildConflicts();
    }
    #endregion

    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent ()
    {
			this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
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
			// SuspendLayout and BeginInit here pair with EndInit and ResumeLayout at the end, so
			// the property changes in between are applied as one batch.
			this.tableLayoutPanel.SuspendLayout();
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
			// tableLayoutPanel
			// 
			this.tableLayoutPanel.ColumnCount = 3;
			// The two percent columns split the spare width equally; the third column is
			// auto-sized and holds the buttons.
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			// Controls.Add takes the column first and then the row, so btReset goes in column 2 of
			// row 1.
			this.tableLayoutPanel.Controls.Add(this.lbSchemeText, 0, 0);
			this.tableLayoutPanel.Controls.Add(this.cbScheme, 0, 1);
			this.tableLayoutPanel.Controls.Add(this.btReset, 2, 1);
			this.tableLayoutPanel.Controls.Add(this.lbCommandSearch, 0, 2);
			this.tableLayoutPanel.Controls.Add(this.edFindString, 0, 3);
			this.tableLayoutPanel.Controls.Add(this.btShowTable, 2, 3);
			this.tableLayoutPanel.Controls.Add(this.lbxCommandList, 0, 4);
			this.tableLayoutPanel.Controls.Add(this.lbSelected, 0, 5);
			this.tableLayoutPanel.Controls.Add(this.cbShortcuts, 0, 6);
			this.tableLayoutPanel.Controls.Add(this.btRemove, 2, 6);
			this.tableLayoutPanel.Controls.Add(this.lbContext, 0, 7);
			this.tableLayoutPanel.Controls.Add(this.lbShortCut, 1, 7);
			this.tableLayoutPanel.Controls.Add(this.cbContexts, 0, 8);
			this.tableLayoutPanel.Controls.Add(this.edKeys, 1, 8);
			this.tableLayoutPanel.Controls.Add(this.btAssign, 2, 8);
			this.tableLayoutPanel.Controls.Add(this.lbUsedBy, 0, 9);
			this.tableLayoutPanel.Controls.Add(this.cbCommands, 0, 10);
			this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.Padding = new System.Windows.Forms.Padding(8, 0, 0, 8);
			// Eleven rows, all auto-sized, stack the labels and editors from top to bottom.
			this.tableLayoutPanel.RowCount = 11;
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.Size = new System.Drawing.Size(544, 409);
			this.tableLayoutPanel.TabIndex = 0;
			// 
			// lbSchemeText
			// 
			this.lbSchemeText.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			this.tableLayoutPanel.SetColumnSpan(this.lbSchemeText, 3);
			this.lbSchemeText.Location = new System.Drawing.Point(8, 2);
			this.lbSchemeText.Margin = new System.Windows.Forms.Padding(0, 2, 2, 4);
			this.lbSchemeText.Name = "lbSchemeText";
			this.lbSchemeText.Size = new System.Drawing.Size(274, 13);
			this.lbSchemeText.TabIndex = 0;
			// These designer texts are overwritten by LoadResources; the & marks the mnemonic
			// letter.
			this.lbSchemeText.Text = "Apply the following additional keyboard &mapping scheme:";
			// 
			// cbScheme
			// 
			this.cbScheme.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel.SetColumnSpan(this.cbScheme, 2);
			this.cbScheme.Location = new System.Drawing.Point(8, 21);
			this.cbScheme.Margin = new System.Windows.Forms.Padding(0);
			this.cbScheme.Name = "cbScheme";
			this.cbScheme.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbScheme.Properties.DropDownRows = 8;
			// With the text editor disabled, a value can only be chosen from the drop-down list.
			this.cbScheme.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.cbScheme.Size = new System.Drawing.Size(456, 20);
			this.cbScheme.TabIndex = 1;
			this.cbScheme.SelectedValueChanged += new System.EventHandler(this.cbScheme_SelectedValueChanged);
			// 
			// btReset
			// 
			this.btReset.Location = new System.Drawing.Point(468, 19);
			this.btReset.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
			this.btReset.Name = "btReset";
			this.btReset.Size = new System.Drawing.Size(75, 25);
			this.btReset.TabIndex = 2;
			this.btReset.Text = "R&eset";
			this.btReset.Click += new System.EventHandler(this.btReset_Click);
			// 
			// lbCommandSearch
			// 
			this.lbCommandSearch.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			this.tableLayoutPanel.SetColumnSpan(this.lbCommandSearch, 3);
			this.lbCommandSearch.Location = new System.Drawing.Point(8, 52);
			this.lbCommandSearch.Margin = new System.Windows.Forms.Padding(0, 8, 2, 4);
			this.lbCommandSearch.Name = "lbCommandSearch";
			this.lbCommandSearch.Size = new System.Drawing.Size(135, 13);
			this.lbCommandSearch.TabIndex = 3;
			this.lbCommandSearch.Text = "Show &commands containing:";
			// 
			// edFindString
			// 
			this.edFindString.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel.SetColumnSpan(this.edFindString, 2);
			this.edFindString.Location = new System.Drawing.Point(8, 71);
			this.edFindString.Margin = new System.Windows.Forms.Padding(0);
			this.edFindString.Name = "edFindString";
			this.edFindString.Size = new System.Drawing.Size(456, 20);
			this.edFindString.TabIndex = 4;
			this.edFindString.TextChanged += new System.EventHandler(this.edFindString_TextChanged);
			// 
			// btShowTable
			// 
			this.btShowTable.Location = new System.Drawing.Point(468, 69);
			this.btShowTable.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
			this.btShowTable.Name = "btShowTable";
			this.btShowTable.Size = new System.Drawing.Size(75, 25);
			this.btShowTable.TabIndex = 5;
			this.btShowTable.Text = "&Show Table";
			this.btShowTable.Click += new System.EventHandler(this.btShowTable_Click);
			// 
			// lbxCommandList
			// 
			this.lbxCommandList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel.SetColumnSpan(this.lbxCommandList, 3);
			this.lbxCommandList.Location = new System.Drawing.Point(8, 102);
			this.lbxCommandList.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.lbxCommandList.Name = "lbxCommandList";
			this.lbxCommandList.Size = new System.Drawing.Size(536, 94);
			this.lbxCommandList.TabIndex = 6;
			// The list's selection drives BuildShortcutsTable through this handler.
			this.lbxCommandList.SelectedValueChanged += new System.EventHandler(this.lbxCommands_SelectedIndexChanged);
			// 
			// lbSelected
			// 
			this.lbSelected.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			this.tableLayoutPanel.SetColumnSpan(this.lbSelected, 3);
			this.lbSelected.Location = new System.Drawing.Point(8, 204);
			this.lbSelected.Margin = new System.Windows.Forms.Padding(0, 8, 2, 4);
			this.lbSelected.Name = "lbSelected";
			this.lbSelected.Size = new System.Drawing.Size(158, 13);
			this.lbSelected.TabIndex = 7;
			this.lbSelected.Text = "Shor&tcuts for selected command:";
			// 
			// cbShortcuts
			// 
			this.cbShortcuts.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel.SetColumnSpan(this.cbShortcuts, 2);
			this.cbShortcuts.Location = new System.Drawing.Point(8, 223);
			this.cbShortcuts.Margin = new System.Windows.Forms.Padding(0);
			this.cbShortcuts.Name = "cbShortcuts";
			this.cbShortcuts.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbShortcuts.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.cbShortcuts.Size = new System.Drawing.Size(456, 20);
			this.cbShortcuts.TabIndex = 8;
			// 
			// btRemove
			// 
			this.btRemove.Location = new System.Drawing.Point(468, 221);
			this.btRemove.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
			this.btRemove.Name = "btRemove";
			this.btRemove.Size = new System.Drawing.Size(75, 25);
			this.btRemove.TabIndex = 9;
			this.btRemove.Text = "&Remove";
			this.btRemove.Click += new System.EventHandler(this.btRemove_Click);
			// 
			// lbContext
			// 
			this.lbContext.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			this.lbContext.Location = new System.Drawing.Point(8, 254);
			this.lbContext.Margin = new System.Windows.Forms.Padding(0, 8, 2, 4);
			this.lbContext.Name = "lbContext";
			this.lbContext.Size = new System.Drawing.Size(99, 13);
			this.lbContext.TabIndex = 10;
			this.lbContext.Text = "Use &new shortcut in:";
			// 
			// lbShortCut
			// 
			this.lbShortCut.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			this.lbShortCut.Location = new System.Drawing.Point(238, 254);
			this.lbShortCut.Margin = new System.Windows.Forms.Padding(2, 8, 2, 4);
			this.lbShortCut.Name = "lbShortCut";
			this.lbShortCut.Size = new System.Drawing.Size(98, 13);
			this.lbShortCut.TabIndex = 12;
			this.lbShortCut.Text = "&Press shortcut keys:";
			// 
			// cbContexts
			// 
			this.cbContexts.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.cbContexts.Location = new System.Drawing.Point(8, 273);
			this.cbContexts.Margin = new System.Windows.Forms.Padding(0, 0, 2, 0);
			this.cbContexts.Name = "cbContexts";
			this.cbContexts.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbContexts.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.cbContexts.Size = new System.Drawing.Size(226, 20);
			this.cbContexts.TabIndex = 11;
			// 
			// edKeys
			// 
			this.edKeys.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.edKeys.Location = new System.Drawing.Point(238, 273);
			this.edKeys.Margin = new System.Windows.Forms.Padding(2, 0, 0, 0);
			this.edKeys.Name = "edKeys";
			this.edKeys.Size = new System.Drawing.Size(226, 20);
			this.edKeys.TabIndex = 13;
			// edKeys has three handlers. KeyDown builds the chord, KeyPress swallows characters,
			// and TextChanged refreshes the conflicts.
			this.edKeys.TextChanged += new System.EventHandler(this.edKeys_TextChanged);
			this.edKeys.KeyDown += new System.Windows.Forms.KeyEventHandler(this.edKeys_KeyDown);
			this.edKeys.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.edKeys_KeyPress);
			// 
			// btAssign
			// 
			this.btAssign.Location = new System.Drawing.Point(468, 271);
			this.btAssign.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
			this.btAssign.Name = "btAssign";
			this.btAssign.Size = new System.Drawing.Size(75, 25);
			this.btAssign.TabIndex = 14;
			this.btAssign.Text = "A&ssign";
			this.btAssign.Click += new System.EventHandler(this.btAssign_Click);
			// 
			// lbUsedBy
			// 
			this.lbUsedBy.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			this.tableLayoutPanel.SetColumnSpan(this.lbUsedBy, 3);
			this.lbUsedBy.Location = new System.Drawing.Point(8, 304);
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
			this.tableLayoutPanel.SetColumnSpan(this.cbCommands, 3);
			this.cbCommands.Location = new System.Drawing.Point(8, 321);
			this.cbCommands.Margin = new System.Windows.Forms.Padding(0);
			this.cbCommands.Name = "cbCommands";
			this.cbCommands.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbCommands.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.cbCommands.Size = new System.Drawing.Size(536, 20);
			this.cbCommands.TabIndex = 16;
			// 
			// EnvShortcutOptionsPage
			// 
			this.Controls.Add(this.tableLayoutPanel);
			// The control's Name is set to "EnvShortcutOptions", which is not the class name.
			this.Name = "EnvShortcutOptions";
			this.Size = new System.Drawing.Size(544, 409);
			this.tableLayoutPanel.ResumeLayout(false);
			this.tableLayoutPanel.PerformLayout();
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
			// ResumeLayout(false) resumes layout without forcing an immediate layout pass; the
			// table panel already ran PerformLayout.
			this.ResumeLayout(false);

		}
		#endregion

		#region Resource loading
		/// <summary>
		/// Replaces the designer texts with ShellRes strings. The constructor calls it after
		/// InitializeComponent, once the controls exist.
		/// </summary>
		private void LoadResources()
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
    
  }
}
