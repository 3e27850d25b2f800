/*
 * Hosts a two-pane text comparison control that plugs into the shell's command routing and text
 * search. When the base control creates each pane, the left and right panes are captured and their
 * editor-change events are hooked; each new editor then reports which view features it supports,
 * gets the local commands registered and receives persisted settings. Shell commands, search and
 * view toggles go to the active editor or to both editors, and toggles are saved to the
 * "TextCompare" option group. Comparison runs through a nested comparer that uses lexical parsers
 * when a language service was supplied.
 */
using Devart.IoC;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.LanguageService;
using Devart.Shell.TextCompare;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using IocContainer = Devart.IoC.IocContainer;

namespace TextCompareViews
{
  /// <summary>
  /// Also serves as the command target and search provider for the comparison, forwarding both to
  /// whichever editor is active.
  /// </summary>
  internal class TextCompareView : TextCompareControl, ICommandTarget, ITextCompareControl, ITextSearchProvider
  {
    private bool readOnly;
    private ILanguageService languageService;
    /// <summary>
    /// Set only by CreateUnitInstance for UnitIndex.First and stays null until then. Most members
    /// below dereference it without a check, so they need the panes to exist.
    /// </summary>
    private CompareMapHints.DiffMapCompareUnit leftUnit;
    private CompareMapHints.DiffMapCompareUnit rightUnit;
    /// <summary>
    /// These support flags are overwritten by every InitializeEditor call, so they always reflect
    /// the editor that was initialized most recently.
    /// </summary>
    private bool supportsLineNumbers;
    private bool supportsWordWrap;
    private bool supportsFont;
    private bool supportsWhiteSpaces;
    private FontSize fontValue;

    /// <summary>
    /// The base receives a FastTextCompareEngine, and LexicalTextComparer later casts it to
    /// ITextCompareEngineEx. The StyleChanged subscription uses the same TryGetService check that
    /// Dispose uses to remove it.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public TextCompareView(ILanguageService languageService)
      : base((ITextCompareEngine) new FastTextCompareEngine(), false)
    {
      this.languageService = languageService;
      this.Initialize();
      this.Options.EnableScrollSynchronization = true;
      // Subscribes only when a visual style service exists, so hosts without one still get working
      // colors from UpdateColors.
      if (ServiceManager.TryGetService<IVisualStyleService>() != null)
        ServiceManager.VisualStyle.StyleChanged += new EventHandler(this.OnStyleChanged);
      this.UpdateColors();
    }

    public override bool CanSynchronizeScrollbars
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return true;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void InitializeServices()
    {
      // OnStyleChanged casts this ColorProvider service back to DiffColors.DiffColorProvider, so
      // registering a different provider type would make that cast throw.
      this.ServiceProvider.AddService(typeof (ColorProvider), (object) new DiffColors.DiffColorProvider());
      // Both registrations are made before the base services are set up.
      this.ServiceProvider.AddService(typeof (TextCompareView), (object) this);
      base.InitializeServices();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        IVisualStyleService visualStyle = ServiceManager.TryGetService<IVisualStyleService>();
        if (visualStyle != null)
          visualStyle.StyleChanged -= new EventHandler(this.OnStyleChanged);
      }
      base.Dispose(disposing);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private ITextEditor GetActiveEditor()
    {
      return this.ActiveUnit.Editor;
    }

    public TextCompareControlType ActiveEditorType
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        // A null active editor becomes a null control, and Controls.Contains(null) is false, so
        // that case ends with None.
        Control control = this.GetActiveEditor() as Control;
        // Contains checks only direct child controls. A focus control nested deeper inside an
        // editor is not matched. The left pane is tested first.
        if ((object) control == (object) (Control) this.leftUnit.Editor || ((Control) this.leftUnit.Editor).Controls.Contains(control))
          return TextCompareControlType.LeftEditor;
        if ((object) control == (object) (Control) this.rightUnit.Editor || ((Control) this.rightUnit.Editor).Controls.Contains(control))
          return TextCompareControlType.RightEditor;
        return TextCompareControlType.None;
      }
    }

    public FontSize FontValue
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return this.fontValue;
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
        this.fontValue = value;
      }
    }

    public bool ReadOnly
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return this.readOnly;
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
        this.readOnly = value;
        // Applies to every unit in the container, not only the two captured panes.
        foreach (CompareUnit unit in (IEnumerable) this.UnitsContainer)
          unit.Editor.ReadOnly = this.readOnly;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetTexts(string leftText, string rightText, IOptionGroup options)
    {
      // If either pane has not been created yet, the call does nothing and both the texts and the
      // options stay as they are.
      if (this.leftUnit == null || this.rightUnit == null)
        return;
      // Suspending keeps the option changes and the text assignments from each starting a
      // comparison. The finally block resumes it even when a step throws.
      this.SuspendComparison();
      try
      {
        string currentLeft = this.leftUnit.Editor.Text;
        string currentRight = this.rightUnit.Editor.Text;
        // The length tests are a quick shortcut, and string.Equals decides the rest. A null
        // argument counts as different from any non-null current text, so null clears the editor.
        // When both texts already match, the options are not applied either.
        if (leftText != null && currentLeft.Length != leftText.Length || rightText != null && currentRight.Length != rightText.Length || !string.Equals(currentLeft, leftText) || !string.Equals(currentRight, rightText))
        {
          if (options != null)
          {
            // Each option value is unboxed to bool, so it must be stored as a boxed bool or the
            // cast throws.
            if (options.IsOptionSupported("IgnoreCase"))
              this.ExecuteLocalCommand("IgnoreCaseLocal", (bool) options.GetValue("IgnoreCase"));
            if (options.IsOptionSupported("IgnoreWhiteSpace"))
              this.ExecuteLocalCommand("IgnoreSpacesLocal", (bool) options.GetValue("IgnoreWhiteSpace"));
            if (options.IsOptionSupported("IgnoreComments"))
              this.ExecuteLocalCommand("IgnoreCommentsLocal", (bool) options.GetValue("IgnoreComments"));
            if (options.IsOptionSupported("CompareTextByWords"))
            {
              bool byWords = (bool) options.GetValue("CompareTextByWords");
              // Word mode maps to Separate symbol comparison. False restores Default.
              this.Options.SymbolComparison = byWords ? SymbolComparisonType.Separate : SymbolComparisonType.Default;
            }
            // These quality settings are applied only when an options group is passed, and they
            // stay in place for later calls.
            this.Options.FindSimilarLines = true;
            this.Options.UseQuickSimilarFinding = true;
            this.Options.ComparisonQuality = 4;
          }
          // Clears the results both panes hold for each side before the new texts arrive, so
          // markers from the old comparison are not carried over.
          this.leftUnit.LeftResultsContainer.Clear();
          this.leftUnit.RightResultsContainer.Clear();
          this.rightUnit.LeftResultsContainer.Clear();
          this.rightUnit.RightResultsContainer.Clear();
          this.leftUnit.Editor.Text = leftText;
          this.rightUnit.Editor.Text = rightText;
          int count = this.leftUnit.Editor.Markers.Count;
          // Runs after both texts are assigned. The comparison itself is held until
          // ResumeComparison in the finally block.
          this.StartPendingInitialization();
        }
      }
      finally
      {
        this.ResumeComparison();
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Create(IWin32Window parent)
    {
      this.Dock = DockStyle.Fill;
      // The window must actually be a Control, or the cast throws.
      this.Parent = (Control) parent;
    }

    public TextCompareControlProperties Capabilities
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        // Builds the flags from the support probes. Example: with line numbers and white space
        // supported but no word wrap, the result is LineNumbers | ViewWhiteSpaces. Font support is
        // never reported here.
        TextCompareControlProperties controlProperties = TextCompareControlProperties.None;
        if (this.supportsLineNumbers)
          controlProperties |= TextCompareControlProperties.LineNumbers;
        if (this.supportsWordWrap)
          controlProperties |= TextCompareControlProperties.WordWrap;
        if (this.supportsWhiteSpaces)
          controlProperties |= TextCompareControlProperties.ViewWhiteSpaces;
        return controlProperties;
      }
    }

    public bool WordWrap
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        // The left editor stands for both sides, since the setter and ExecuteLocalCommand always
        // write the same value to both.
        if (this.supportsWordWrap)
          return (bool) this.leftUnit.Editor.GetProperty("WordWrap");
        return false;
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
        if (!this.supportsWordWrap)
          return;
        this.leftUnit.Editor.SetProperty("WordWrap", (object) value);
        this.rightUnit.Editor.SetProperty("WordWrap", (object) value);
        // Persisting the value lets InitializeEditor apply it to editors created later. When word
        // wrap is unsupported, nothing is stored.
        ServiceManager.Options.SetValue("TextCompare", "WordWrap", (object) value);
      }
    }

    public bool ShowLineNumbers
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        if (this.supportsLineNumbers)
          return (bool) this.leftUnit.Editor.GetProperty("ShowLineNumbers");
        return false;
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
        if (!this.supportsLineNumbers)
          return;
        this.leftUnit.Editor.SetProperty("ShowLineNumbers", (object) value);
        this.rightUnit.Editor.SetProperty("ShowLineNumbers", (object) value);
        ServiceManager.Options.SetValue("TextCompare", "ShowLineNumbers", (object) value);
      }
    }

    public bool ShowWhiteSpaces
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        if (this.supportsWhiteSpaces)
          return (bool) this.leftUnit.Editor.GetProperty("ViewWhiteSpaces");
        return false;
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
        if (!this.supportsWhiteSpaces)
          return;
        this.leftUnit.Editor.SetProperty("ViewWhiteSpaces", (object) value);
        this.rightUnit.Editor.SetProperty("ViewWhiteSpaces", (object) value);
        ServiceManager.Options.SetValue("TextCompare", "ViewWhiteSpaces", (object) value);
      }
    }

    public event TextComparePropertyChangedEventHandler PropertyChanged;

    public string ShortcutContext
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        // An empty context, with no shortcut scope of its own.
        return string.Empty;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RegisterCommandHandlers(string commandName, string category, CommandHandler invokeHandler, CommandHandler updateHandler)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public CommandStatus UpdateCommand(ICommand command, object parameter)
    {
      // Commands always go to the active editor, which must implement ICommandTarget or the cast
      // throws. With no active editor, the command reports NotSupported.
      ITextEditor editor = this.GetActiveEditor();
      if (editor != null)
        return ((ICommandTarget) editor).UpdateCommand(command, parameter);
      return CommandStatus.NotSupported;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public CommandStatus InvokeCommand(ICommand command, object parameter)
    {
      ITextEditor editor = this.GetActiveEditor();
      if (editor != null)
        return ((ICommandTarget) editor).InvokeCommand(command, parameter);
      return CommandStatus.NotSupported;
    }

    public int ItemCount
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        // Search sees this view as one item with no next target in a chain, and the actual search
        // is handed to the active editor.
        return 1;
      }
    }

    public ITextSearchProvider NextTarget
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return (ITextSearchProvider) null;
      }
    }

    public ITextSearchProvider SearchTarget
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        // The active editor must implement ITextSearchProvider. A null active editor throws here,
        // because nothing guards against it.
        return ((ITextSearchProvider) this.GetActiveEditor()).SearchTarget;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override TextCompareControl.TextComparer CreateTextComparer()
    {
      // Passes along the language service from the constructor, which decides whether lexical
      // comparison is used.
      return (TextCompareControl.TextComparer) new TextCompareView.LexicalTextComparer(this.languageService, this);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override CompareUnit CreateUnitInstance(UnitIndex index, HostPanel hostPanel)
    {
      CompareMapHints.DiffMapCompareUnit unit = new CompareMapHints.DiffMapCompareUnit(this.ServiceProvider, this, hostPanel, this.languageService);
      // Only First and Second are stored. Any other index still gets colored and hooked but is not
      // tracked as a side.
      if (index == UnitIndex.First)
        this.leftUnit = unit;
      else if (index == UnitIndex.Second)
        this.rightUnit = unit;
      this.ApplySidePanelColors((Panel) unit.HostPanel.SidePanel);
      // When a pane's editor appears or is replaced, InitializeEditor re-probes its features and
      // registers the local commands on it.
      unit.EditorChanged += new EventHandler(this.OnUnitEditorChanged);
      return (CompareUnit) unit;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void UpdateColors()
    {
      // The base colors are applied first, then each pane that exists. The null checks let this
      // run before the panes are created.
      base.UpdateColors();
      if (this.leftUnit != null)
      {
        this.leftUnit.ApplyColors();
        this.ApplySidePanelColors((Panel) this.leftUnit.HostPanel.SidePanel);
        this.ApplyEditorColors((ITextEditorEx) this.leftUnit.Editor);
      }
      if (this.rightUnit == null)
        return;
      this.rightUnit.ApplyColors();
      this.ApplySidePanelColors((Panel) this.rightUnit.HostPanel.SidePanel);
      this.ApplyEditorColors((ITextEditorEx) this.rightUnit.Editor);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ApplyEditorColors(ITextEditorEx editor)
    {
      ILineStylesProvider lineStyles = editor as ILineStylesProvider;
      // Phantom lines use the palette's Changed color, and only editors that expose line styles
      // are affected.
      if (lineStyles != null)
        lineStyles.SetLineStyleBackColor(TextMarkerType.Phantom.ToString(), ((IDiffPalette) GdiPlusDiffPalette.Instance).GetColor(DiffPaletteColors.Changed));
      // ServiceProvider must be an IocContainer, or this cast throws.
      if (((IocContainer) this.ServiceProvider).CanResolve(typeof (ColorProvider)))
      {
        ColorProvider colorProvider = ((IocContainer) this.ServiceProvider).Resolve<ColorProvider>();
        ((Control) editor).Parent.Parent.BackColor = colorProvider.GetColor(ColorIndex.SidePanelColor);
      }
      // Writes the current ScrollBars value back unchanged, so any effect depends on how the
      // editor handles being set.
      editor.SetProperty("ScrollBars", editor.GetProperty("ScrollBars"));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ApplySidePanelColors(Panel panel)
    {
      // Without a registered ColorProvider the panel keeps its current color.
      if (!((IocContainer) this.ServiceProvider).CanResolve(typeof (ColorProvider)))
        return;
      ColorProvider colorProvider = ((IocContainer) this.ServiceProvider).Resolve<ColorProvider>();
      panel.BackColor = colorProvider.GetColor(ColorIndex.DifferencePanelBackground);
      // Invalidate makes the panel repaint with the new background.
      panel.Invalidate();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void InitializeEditor(ITextEditor editor)
    {
      // Probes this editor and overwrites the flags that drive Capabilities, the property getters
      // and setters, and command visibility.
      this.supportsLineNumbers = editor.IsPropertySupported("ShowLineNumbers");
      this.supportsWordWrap = editor.IsPropertySupported("WordWrap");
      this.supportsFont = editor.IsPropertySupported("Font");
      this.supportsWhiteSpaces = editor.IsPropertySupported("ViewWhiteSpaces");
      // All seven local commands share one invoke handler and one update handler, and both switch
      // on the command name.
      editor.RegisterCommandHandlers("ShowLineNumbersLocal", "TextCompare", new CommandHandler(this.InvokeLocalCommand), new CommandHandler(this.UpdateLocalCommand));
      editor.RegisterCommandHandlers("WordWrapLocal", "TextCompare", new CommandHandler(this.InvokeLocalCommand), new CommandHandler(this.UpdateLocalCommand));
      editor.RegisterCommandHandlers("ViewWhiteSpaceLocal", "TextCompare", new CommandHandler(this.InvokeLocalCommand), new CommandHandler(this.UpdateLocalCommand));
      editor.RegisterCommandHandlers("IgnoreSpacesLocal", "TextCompare", new CommandHandler(this.InvokeLocalCommand), new CommandHandler(this.UpdateLocalCommand));
      editor.RegisterCommandHandlers("IgnoreCommentsLocal", "TextCompare", new CommandHandler(this.InvokeLocalCommand), new CommandHandler(this.UpdateLocalCommand));
      editor.RegisterCommandHandlers("IgnoreLineBreaksLocal", "TextCompare", new CommandHandler(this.InvokeLocalCommand), new CommandHandler(this.UpdateLocalCommand));
      editor.RegisterCommandHandlers("IgnoreCaseLocal", "TextCompare", new CommandHandler(this.InvokeLocalCommand), new CommandHandler(this.UpdateLocalCommand));
      // Restores the persisted view settings, but only for the features this editor supports.
      IOptionGroup options = ServiceManager.Options.GetOptionGroup("TextCompare");
      if (this.supportsWordWrap)
        editor.SetProperty("WordWrap", (object) (bool) options.GetValue("WordWrap"));
      if (this.supportsLineNumbers)
        editor.SetProperty("ShowLineNumbers", (object) (bool) options.GetValue("ShowLineNumbers"));
      if (!this.supportsWhiteSpaces)
        return;
      editor.SetProperty("ViewWhiteSpaces", (object) (bool) options.GetValue("ViewWhiteSpaces"));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ExecuteLocalCommand(string commandName, bool value = false)
    {
      TextCompareControlProperties controlProperties = TextCompareControlProperties.None;
      // Both panes must exist here. SetTexts checks this, but the command handlers do not.
      ITextEditor leftEditor = this.leftUnit.Editor;
      ITextEditor rightEditor = this.rightUnit.Editor;
      switch (commandName)
      {
        case "ShowLineNumbersLocal":
          // The view toggles ignore the value argument and flip the left editor's current state.
          // Example: if the left editor shows line numbers, both editors stop showing them, false
          // is saved, and the event carries LineNumbers.
          bool showLineNumbers = !(bool) leftEditor.GetProperty("ShowLineNumbers");
          leftEditor.SetProperty("ShowLineNumbers", (object) showLineNumbers);
          rightEditor.SetProperty("ShowLineNumbers", (object) showLineNumbers);
          ServiceManager.Options.SetValue("TextCompare", "ShowLineNumbers", (object) showLineNumbers);
          controlProperties = TextCompareControlProperties.LineNumbers | controlProperties;
          break;
        case "WordWrapLocal":
          bool wordWrap = !(bool) leftEditor.GetProperty("WordWrap");
          leftEditor.SetProperty("WordWrap", (object) wordWrap);
          rightEditor.SetProperty("WordWrap", (object) wordWrap);
          ServiceManager.Options.SetValue("TextCompare", "WordWrap", (object) wordWrap);
          controlProperties = TextCompareControlProperties.WordWrap | controlProperties;
          break;
        case "ViewWhiteSpaceLocal":
          bool viewWhiteSpaces = !(bool) leftEditor.GetProperty("ViewWhiteSpaces");
          leftEditor.SetProperty("ViewWhiteSpaces", (object) viewWhiteSpaces);
          rightEditor.SetProperty("ViewWhiteSpaces", (object) viewWhiteSpaces);
          ServiceManager.Options.SetValue("TextCompare", "ViewWhiteSpaces", (object) viewWhiteSpaces);
          controlProperties = TextCompareControlProperties.ViewWhiteSpaces | controlProperties;
          break;
        case "IgnoreSpacesLocal":
          // The ignore options take the value as given and invalidate the control and its children
          // so the display is repainted.
          this.Options.IgnoreSpaces = value;
          this.Invalidate(true);
          break;
        case "IgnoreCommentsLocal":
          this.Options.IgnoreComments = value;
          this.Invalidate(true);
          break;
        case "IgnoreLineBreaksLocal":
          this.Options.IgnoreNewLines = value;
          this.Invalidate(true);
          break;
        case "IgnoreCaseLocal":
          this.Options.IgnoreCase = value;
          this.Invalidate(true);
          break;
      }
      // The event carries only the flag changed by a view toggle. Ignore options and unknown names
      // report None.
      if (this.PropertyChanged == null)
        return;
      this.PropertyChanged(controlProperties);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateLocalCommand(ICommand command, ref CommandStatus status, object parameter)
    {
      ITextEditor editor = this.leftUnit.Editor;
      string name = command.Name;
      switch (name)
      {
        case "ShowLineNumbersLocal":
          // Visible always matches Enabled. Checked is read from the editor only when the feature
          // is supported, so an unsupported property is never queried.
          command.Enabled = command.Visible = this.supportsLineNumbers;
          if (!command.Enabled)
            break;
          command.Checked = (bool) editor.GetProperty("ShowLineNumbers");
          break;
        case "WordWrapLocal":
          command.Enabled = command.Visible = this.supportsWordWrap;
          if (!command.Enabled)
            break;
          command.Checked = (bool) editor.GetProperty("WordWrap");
          break;
        case "ViewWhiteSpaceLocal":
          command.Enabled = command.Visible = this.supportsWhiteSpaces;
          if (!command.Enabled)
            break;
          command.Checked = (bool) editor.GetProperty("ViewWhiteSpaces");
          break;
        case "IgnoreSpacesLocal":
          command.Enabled = command.Visible = true;
          command.Checked = this.Options.IgnoreSpaces;
          break;
        case "IgnoreCommentsLocal":
          // Ignore comments and ignore case are always hidden and disabled here, but Checked still
          // mirrors the current option value.
          command.Enabled = command.Visible = false;
          command.Checked = this.Options.IgnoreComments;
          break;
        case "IgnoreLineBreaksLocal":
          command.Enabled = command.Visible = true;
          command.Checked = this.Options.IgnoreNewLines;
          break;
        case "IgnoreCaseLocal":
          command.Enabled = command.Visible = false;
          command.Checked = this.Options.IgnoreCase;
          break;
      }
      // Reported as supported for every name, including ones not matched above.
      status = CommandStatus.Supported;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void InvokeLocalCommand(ICommand command, ref CommandStatus status, object parameter)
    {
      // The new value is the opposite of the checked state that UpdateLocalCommand set, so a
      // checked Ignore Spaces command turns ignoring off. The view toggles ignore this value and
      // flip the editor state instead.
      this.ExecuteLocalCommand(command.Name, !command.Checked);
      status = CommandStatus.Supported;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnStyleChanged(object sender, EventArgs e)
    {
      ((DiffColors.DiffColorProvider) this.ServiceProvider.GetService(typeof (ColorProvider))).RefreshColors();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnUnitEditorChanged(object sender, EventArgs e)
    {
      // The sender must be a DiffMapCompareUnit, which holds for every unit made by
      // CreateUnitInstance.
      this.InitializeEditor(((CompareMapHints.DiffMapCompareUnit) sender).Editor);
    }

    /// <summary>
    /// Explicit interface access simply forwards to the base ShowDifferences property.
    /// </summary>
    bool ITextCompareControl.ShowDifferences
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return this.ShowDifferences;
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
        this.ShowDifferences = value;
      }
    }

    /// <summary>
    /// Compares the two texts with the extended engine and lexical parsers when a language service
    /// is available, and otherwise uses the base comparison.
    /// </summary>
    protected class LexicalTextComparer : TextCompareControl.TextComparer
    {
      private ILexicalParser leftParser;
      private ILexicalParser rightParser;
      private ILanguageService languageService;
      private ITextCompareEngineEx engine;

      [MethodImpl(MethodImplOptions.NoInlining)]
      public LexicalTextComparer(ILanguageService languageService, TextCompareControl control)
        : base(control)
      {
        // The explicit cast throws if the control's engine lacks ITextCompareEngineEx, so engine
        // is null only when Engine itself is null.
        this.engine = (ITextCompareEngineEx) control.Engine;
        this.languageService = languageService;
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      protected override void OnPrepareCompare(CompareUnit left, CompareUnit right)
      {
        base.OnPrepareCompare(left, right);
        // Without a language service no parsers are made, and CompareWorker falls back to the base
        // comparison.
        if (this.languageService == null)
          return;
        // Each comparison gets fresh parsers for each side, so no parser state carries over
        // between comparisons.
        this.leftParser = (ILexicalParser) new TextLexicalParser();
        this.rightParser = (ILexicalParser) new TextLexicalParser();
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      protected override void CompareWorker(string leftText, string rightText, out IComparedBlocks leftBlocks, out IComparedBlocks rightBlocks, out IComparedBlocks leftConflicts, out IComparedBlocks rightConflicts)
      {
        if (this.engine == null || this.languageService == null)
        {
          // The fallback path, taken when either the extended engine or the language service is
          // missing.
          base.CompareWorker(leftText, rightText, out leftBlocks, out rightBlocks, out leftConflicts, out rightConflicts);
        }
        else
        {
          // A two-way comparison has no conflicts, so both conflict outputs are returned empty.
          leftConflicts = (IComparedBlocks) new ComparedBlocks();
          rightConflicts = (IComparedBlocks) new ComparedBlocks();
          string[] lines1 = StringSplitHelper.GetLines(leftText);
          string[] lines2 = StringSplitHelper.GetLines(rightText);
          List<StructureResult> structure = new List<StructureResult>(1);
          // A single structure entry covers the whole of both texts. Example: 10 left lines and 12
          // right lines give scopes built from (0, 10) and (0, 12).
          structure.Add(new StructureResult(new BlockScope(0, lines1.Length), new BlockScope(0, lines2.Length)));
          CompareTextInfo compareTextInfo1 = new CompareTextInfo(leftText, this.leftParser, (IList<ConflictBlock>) null);
          CompareTextInfo compareTextInfo2 = new CompareTextInfo(rightText, this.rightParser, (IList<ConflictBlock>) null);
          // The engine writes its results into the structure list, which is then flattened and
          // split into the left and right block sets.
          this.engine.CompareTexts((ICompareTextInfo) compareTextInfo1, (ICompareTextInfo) compareTextInfo2, (IList<StructureResult>) structure);
          ITextCompareResults results = this.ConvertResultsToFlatForm(structure);
          this.ConvertResults(results, out leftBlocks, out rightBlocks);
        }
      }
    }
  }
}
