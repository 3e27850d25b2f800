using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Devart.Shell.Wizards
{
  /// <summary>
  /// The base of the shell's wizards: the pages that a derived wizard registers (RegisterPages),
  /// the way through them (CanShowPage decides which registered page may follow or precede the
  /// current one, GetUISequenceStep what each step means), and the run (DoExecuteInternal) with its
  /// result. Execute shows the wizard in a WizardForm, which drives it through NextPage, PrevPage,
  /// PrepareToExecute and DoExecute and follows its events. Reaching a finish page runs the wizard.
  /// </summary>
  public abstract partial class Wizard : IWizard, IDisposable
  {
    private sealed class PageRegistration
    {
      public Type PageType;
      public string Id;
      public string Caption;
      public string Description;
      public string HelpKeyword;
      public WizardPage Page;
    }

    private readonly List<PageRegistration> pages = new List<PageRegistration>();
    private readonly Stack<string> history = new Stack<string>();
    private readonly Dictionary<string, object> properties = new Dictionary<string, object>();
    private bool pagesRegistered;
    private string currentPageId;
    private bool aborted;
    private bool executed;
    private bool executing;
    private string name;
    private string caption;
    private Image headerImage;
    private WizardForm form;
    private bool isModal = true;
    private Point minimalSizeCorrection;

    /// <summary>The text of the button that runs the wizard.</summary>
    protected string actionText = GlossaryRes.FinishBtnText;

    /// <summary>Whether the run's result is written to the output window.</summary>
    protected bool useOutputLog = true;

    /// <summary>The result of the current run, filled while the wizard runs.</summary>
    protected WizardResult wizardResult = new WizardResult();

    protected Wizard()
    {
      name = GetType().Name;
    }

    public event EventHandler<WizardButtonsChangeEventArgs> ButtonsChange;

    public event EventHandler<WizardExecutionDoneEventArgs> ExecutionDone;

    public event EventHandler StepsChanged;

    public event EventHandler SequenceChanged;

    public event EventHandler<WizardNavigationEventArgs> NavigationRequested;

    public event EventHandler<WizardProgressEventArgs> Progress;

    public event EventHandler PendingError;

    #region Properties

    public string Name
    {
      get { return name; }
      set { name = value; }
    }

    public string Caption
    {
      get { return caption; }
      set { caption = value; }
    }

    public Image HeaderImage
    {
      get { return headerImage; }
      set
      {
        headerImage = value;
        if (form != null && !form.IsDisposed)
          form.HeaderImage = value;
      }
    }

    public WizardResult Result
    {
      get { return wizardResult; }
    }

    public IWizardPage CurrentPage
    {
      get
      {
        PageRegistration registration = Find(currentPageId);
        return registration != null ? registration.Page : null;
      }
    }

    public string CurrentPageId
    {
      get { return currentPageId; }
    }

    /// <summary>What the current step means to the window; None when no page is shown.</summary>
    public UISequenceSteps Steps
    {
      get { return currentPageId == null ? UISequenceSteps.None : GetUISequenceStep(currentPageId); }
    }

    public bool Aborted
    {
      get { return aborted; }
    }

    public bool IsExecuting
    {
      get { return executing; }
    }

    public virtual bool Sizable
    {
      get { return false; }
    }

    /// <summary>Whether the window lists the steps and lets the user jump between them.</summary>
    public virtual bool IsNavigationSupported
    {
      get { return false; }
    }

    public virtual bool IsModal
    {
      get { return isModal; }
      set { isModal = value; }
    }

    public virtual bool AllowSaveTemplate
    {
      get { return false; }
    }

    public virtual bool AllowSaveToCommandLine
    {
      get { return false; }
    }

    public virtual string SaveTemplateCaption
    {
      get { return null; }
    }

    /// <summary>How much the window's minimum size differs from its start size.</summary>
    public Point MinimalSizeCorrection
    {
      get { return GetMinimalSizeCorrection(); }
      protected set { minimalSizeCorrection = value; }
    }

    protected virtual Point GetMinimalSizeCorrection()
    {
      return minimalSizeCorrection;
    }

    #endregion

    #region Properties by name (IPropertyProvider)

    public virtual bool IsPropertySupported(string propertyName)
    {
      return properties.ContainsKey(propertyName);
    }

    public virtual object GetProperty(string propertyName)
    {
      object value;
      return properties.TryGetValue(propertyName, out value) ? value : null;
    }

    public virtual void SetProperty(string propertyName, object value)
    {
      properties[propertyName] = value;
    }

    #endregion

    #region Pages

    /// <summary>Registers the wizard's pages, in their order, with RegisterPage.</summary>
    protected abstract void RegisterPages();

    /// <summary>
    /// Registers a page: its type (a WizardPage with a constructor taking IWizard, created when it
    /// is first shown), its id, header texts and help keyword. A page type may be registered under
    /// several ids.
    /// </summary>
    protected void RegisterPage(Type pageType, string pageId, string caption, string description, string helpKeyword)
    {
      if (pageType == null)
        throw new ArgumentNullException("pageType");
      if (!typeof(WizardPage).IsAssignableFrom(pageType))
        throw new ArgumentException(pageType.FullName + " is not a wizard page.", "pageType");
      if (Find(pageId) != null)
        throw new ArgumentException("A page with the id '" + pageId + "' is already registered.", "pageId");
      PageRegistration registration = new PageRegistration();
      registration.PageType = pageType;
      registration.Id = pageId;
      registration.Caption = caption;
      registration.Description = description;
      registration.HelpKeyword = helpKeyword;
      pages.Add(registration);
    }

    protected void RegisterPage(Type pageType, string pageId, string caption, string description)
    {
      RegisterPage(pageType, pageId, caption, description, null);
    }

    /// <summary>
    /// Whether the page candidateId may follow (forward) or precede the page currentPageId (null
    /// before the first page). The base goes through the pages in the order they were registered.
    /// </summary>
    protected virtual bool CanShowPage(bool forward, string currentPageId, string candidateId)
    {
      int current = IndexOf(currentPageId);
      int candidate = IndexOf(candidateId);
      return forward ? candidate == current + 1 : candidate < current;
    }

    /// <summary>What the step of the given page means: Finish on a finish page, else Next.</summary>
    protected virtual UISequenceSteps GetUISequenceStep(string pageId)
    {
      PageRegistration registration = Find(pageId);
      if (registration != null && typeof(FinishPage).IsAssignableFrom(registration.PageType))
        return UISequenceSteps.Finish;
      return UISequenceSteps.Next;
    }

    /// <summary>Whether the input of the given page (already saved to the wizard) lets it go on.</summary>
    protected virtual bool IsPageValid(string pageId)
    {
      return true;
    }

    /// <summary>Whether the wizard's input as a whole lets it run.</summary>
    protected virtual bool IsWizardValid()
    {
      return true;
    }

    /// <summary>
    /// Goes to the next page that CanShowPage allows, after the current page has saved its state
    /// and proved valid (else OperationCanceledException, and the page stays). With no page left
    /// the current page becomes null, which ends the sequence. Entering a finish page runs the
    /// wizard.
    /// </summary>
    public void NextPage()
    {
      EnsurePagesRegistered();
      if (currentPageId != null)
      {
        CurrentPage.SaveState();
        if (!IsPageValid(currentPageId))
          throw new OperationCanceledException();
      }
      string nextId = FindNext(currentPageId);
      if (currentPageId != null)
        history.Push(currentPageId);
      if (nextId == null)
      {
        currentPageId = null;
        OnStepsChanged();
        return;
      }
      ShowPage(nextId, true);
      if (CurrentPage is FinishPage && !executed && !aborted)
        DoExecute();
    }

    /// <summary>
    /// Goes back to the page shown before the current one, if CanShowPage allows it. With no page
    /// to go back to, OperationCanceledException.
    /// </summary>
    public void PrevPage()
    {
      if (history.Count == 0)
        throw new OperationCanceledException();
      string previousId = history.Peek();
      if (currentPageId != null && !CanShowPage(false, currentPageId, previousId))
        return;
      if (currentPageId != null)
        CurrentPage.SaveState();
      history.Pop();
      ShowPage(previousId, false);
    }

    /// <summary>
    /// Shows the page with the given id: one already passed is gone back to, one ahead is reached
    /// by going forward page by page.
    /// </summary>
    public void SetPage(string pageId)
    {
      if (pageId == null || pageId == currentPageId)
        return;
      if (history.Contains(pageId))
      {
        if (currentPageId != null)
          CurrentPage.SaveState();
        while (history.Peek() != pageId)
          history.Pop();
        history.Pop();
        ShowPage(pageId, false);
        return;
      }
      while (currentPageId != null && currentPageId != pageId)
      {
        string before = currentPageId;
        NextPage();
        if (currentPageId == before)
          break;
      }
    }

    /// <summary>Asks the window to show the page with the given id.</summary>
    protected void NavigateTo(string pageId)
    {
      EventHandler<WizardNavigationEventArgs> handler = NavigationRequested;
      if (handler != null)
        handler(this, new WizardNavigationEventArgs(pageId));
      else
        SetPage(pageId);
    }

    /// <summary>
    /// Fills steps with the pages passed, the current one and those that follow it, and returns
    /// the current page's index in the list (-1 with no page shown).
    /// </summary>
    public int GetSteps(List<WizardPageInfo> steps)
    {
      EnsurePagesRegistered();
      string[] passed = history.ToArray();
      for (int i = passed.Length - 1; i >= 0; i--)
        steps.Add(CreatePageInfo(passed[i], true));
      if (currentPageId == null)
        return -1;
      int currentIndex = steps.Count;
      steps.Add(CreatePageInfo(currentPageId, true));
      List<string> seen = new List<string>(passed);
      seen.Add(currentPageId);
      string id = FindNext(currentPageId);
      while (id != null && !seen.Contains(id))
      {
        seen.Add(id);
        steps.Add(CreatePageInfo(id, false));
        id = FindNext(id);
      }
      return currentIndex;
    }

    /// <summary>Marks every page created so far to reload, and reloads the one shown.</summary>
    protected void ForcePagesReload()
    {
      foreach (PageRegistration registration in pages)
      {
        if (registration.Page != null)
          registration.Page.NextTimeReload();
      }
      if (CurrentPage != null)
        CurrentPage.LoadState();
    }

    /// <summary>Marks the pages of the given ids that were created to reload when next shown.</summary>
    protected void ForcePagesReload(params string[] pageIds)
    {
      foreach (PageRegistration registration in pages)
      {
        if (registration.Page != null && Array.IndexOf(pageIds, registration.Id) >= 0)
          registration.Page.NextTimeReload();
      }
    }

    /// <summary>Tells the window that the sequence of pages has changed.</summary>
    protected void OnSequenceChanged()
    {
      EventHandler handler = SequenceChanged;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }

    #endregion

    #region Buttons

    public void SetButtonsState(WizardButtons buttons, bool enabled)
    {
      EventHandler<WizardButtonsChangeEventArgs> handler = ButtonsChange;
      if (handler != null)
        handler(this, new WizardButtonsChangeEventArgs(buttons, enabled));
    }

    /// <summary>A text of the wizard's own for the given button; null keeps the window's.</summary>
    public virtual string GetButtonText(WizardButtons button)
    {
      return null;
    }

    /// <summary>A hint of the wizard's own for the given button; null for none.</summary>
    public virtual string GetButtonHint(WizardButtons button)
    {
      return null;
    }

    #endregion

    #region Running

    /// <summary>Shows the wizard in its window and returns the result of the run.</summary>
    public WizardResult Execute()
    {
      EnsurePagesRegistered();
      if (pages.Count == 0)
        throw new InvalidOperationException("The wizard '" + name + "' has no pages.");
      Restart();
      IVisualStyleService visualStyle = ServiceManager.VisualStyle;
      form = CreateWizardForm();
      try
      {
        form.HeaderImage = headerImage;
        if (visualStyle != null)
          visualStyle.StyleChanged += VisualStyle_StyleChanged;
        form.StartExecution(this, needsNavigationButtons, actionText);
        if (!IsModal)
        {
          form.FormClosed += NonModalForm_FormClosed;
          form.Show(ServiceManager.MainWindow);
          return wizardResult;
        }
        DialogResult dialogResult = form.ShowDialog(ServiceManager.MainWindow);
        if (wizardResult.State == WizardResultState.Undefined && dialogResult != DialogResult.OK)
          wizardResult.State = WizardResultState.Canceled;
      }
      finally
      {
        if (IsModal)
        {
          if (visualStyle != null)
            visualStyle.StyleChanged -= VisualStyle_StyleChanged;
          form.Dispose();
          form = null;
          DisposePages();
        }
      }
      return wizardResult;
    }

    private void NonModalForm_FormClosed(object sender, FormClosedEventArgs e)
    {
      IVisualStyleService visualStyle = ServiceManager.VisualStyle;
      if (visualStyle != null)
        visualStyle.StyleChanged -= VisualStyle_StyleChanged;
      if (wizardResult.State == WizardResultState.Undefined)
        wizardResult.State = WizardResultState.Canceled;
      ((Form)sender).FormClosed -= NonModalForm_FormClosed;
      form = null;
      DisposePages();
    }

    private void VisualStyle_StyleChanged(object sender, EventArgs e)
    {
      SetupVisualStyle();
    }

    /// <summary>The window that shows the wizard.</summary>
    protected virtual WizardForm CreateWizardForm()
    {
      return new WizardForm();
    }

    /// <summary>Applies the shell's visual style to the wizard's window: its header image.</summary>
    protected virtual void SetupVisualStyle()
    {
      if (form != null && !form.IsDisposed)
        form.HeaderImage = headerImage;
    }

    /// <summary>
    /// Before Finish runs the wizard from the current page: saves the page and checks it and the
    /// wizard's input.
    /// </summary>
    public bool PrepareToExecute()
    {
      if (currentPageId == null)
        return IsWizardValid();
      CurrentPage.SaveState();
      return IsPageValid(currentPageId) && IsWizardValid();
    }

    /// <summary>Saves the current page and tells whether its input is valid.</summary>
    public bool SaveAndCheckPage()
    {
      if (currentPageId == null)
        return true;
      CurrentPage.SaveState();
      return IsPageValid(currentPageId);
    }

    /// <summary>
    /// Runs the wizard once (DoExecuteInternal), when it may run now; a failure is kept in the
    /// result (Failed, with the exception's message) and reported by PendingError. Then the result
    /// messages are set, written to the output window if the wizard uses it, and ExecutionDone is
    /// raised.
    /// </summary>
    public void DoExecute()
    {
      if (executed || executing || aborted || !CanExecuteNow() || !PreExecute())
        return;
      executing = true;
      Exception failure = null;
      try
      {
        DoExecuteInternal();
        if (wizardResult.State == WizardResultState.Undefined)
          wizardResult.State = WizardResultState.Finish;
        if (aborted) OnExecutionFailed(true); else OnExecutionSucceeded();
      }
      catch (Exception ex)
      {
        OnExecutionFailed(aborted);
        failure = ex;
        wizardResult.State = WizardResultState.Failed;
        wizardResult.Description = ex.Message;
      }
      finally
      {
        executing = false;
        executed = true;
      }
      if (failure != null)
      {
        EventHandler pendingError = PendingError;
        if (pendingError != null)
          pendingError(this, EventArgs.Empty);
      }
      else
        SetResultMessages();
      WriteResultToOutput();
      // A run from the last page (no page left to show, as the project wizard's Create) closes the window when it succeeds.
      OnExecutionDone(new WizardExecutionDoneEventArgs(failure == null && currentPageId == null));
    }

    /// <summary>
    /// Whether the wizard may run from where it stands: on a finish page, or with no page left
    /// (Finish was pressed on the last page), or on or just past a step that runs the wizard (the form runs it after
    /// leaving that step, as the execute script wizard's file page goes on to its progress page).
    /// </summary>
    protected virtual bool CanExecuteNow()
    {
      return currentPageId == null || CurrentPage is FinishPage ||
        (GetUISequenceStep(currentPageId) & UISequenceSteps.Execute) == UISequenceSteps.Execute ||
        (history.Count > 0 && (GetUISequenceStep(history.Peek()) & UISequenceSteps.Execute) == UISequenceSteps.Execute);
    }

    /// <summary>The wizard's work.</summary>
    protected abstract void DoExecuteInternal();

    /// <summary>Sets the result's texts after a run without failure; the base keeps them.</summary>
    protected virtual void SetResultMessages()
    {
    }

    protected virtual void OnExecutionDone(WizardExecutionDoneEventArgs e)
    {
      EventHandler<WizardExecutionDoneEventArgs> handler = ExecutionDone;
      if (handler != null)
        handler(this, e);
    }

    /// <summary>Reports the progress of the run to the window.</summary>
    protected virtual void OnProgress(WizardProgressEventArgs e)
    {
      EventHandler<WizardProgressEventArgs> handler = Progress;
      if (handler != null)
        handler(this, e);
    }

    /// <summary>
    /// Asks the wizard to stop; closing tells whether its window is being closed. The base stops
    /// the wizard at once, unless it is running; a run that was not finished counts as canceled.
    /// </summary>
    public virtual void Abort(bool closing)
    {
      if (executing)
        return;
      aborted = true;
      if (wizardResult.State == WizardResultState.Undefined)
        wizardResult.State = WizardResultState.Canceled;
    }

    /// <summary>Starts the wizard over: no page shown, nothing run, the result cleared.</summary>
    public void Restart()
    {
      history.Clear();
      currentPageId = null;
      aborted = false;
      executed = false;
      modified = false;
      wizardResult.Reset();
      foreach (PageRegistration registration in pages)
      {
        if (registration.Page != null)
          registration.Page.NextTimeReload();
      }
    }

    public virtual void SaveTemplate()
    {
      throw new NotSupportedException("The wizard '" + name + "' saves no templates.");
    }

    public virtual void SaveAsCommandLine()
    {
      throw new NotSupportedException("The wizard '" + name + "' saves no command lines.");
    }

    /// <summary>
    /// Checks a file name that the wizard is to write (mustExist false) or read (mustExist true):
    /// path becomes the full path; a file that must exist and does not, or a folder that can't be
    /// created, is reported and fails; an existing file to be written is overwritten only if the
    /// user agrees. Malformed paths throw as Path.GetFullPath does.
    /// </summary>
    protected bool ValidateFile(ref string path, bool mustExist)
    {
      path = Path.GetFullPath(path);
      IMessageService messages = ServiceManager.Messages;
      if (mustExist)
      {
        if (File.Exists(path))
          return true;
        if (messages != null)
          messages.ShowWarning(form, "File not found: " + path);
        return false;
      }
      if (Directory.Exists(path))
      {
        if (messages != null)
          messages.ShowWarning(form, "A folder of this name exists: " + path);
        return false;
      }
      string directory = Path.GetDirectoryName(path);
      if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
      {
        try
        {
          Directory.CreateDirectory(directory);
        }
        catch (IOException ex)
        {
          if (messages != null)
            messages.ShowWarning(form, ex.Message);
          return false;
        }
        catch (UnauthorizedAccessException ex)
        {
          if (messages != null)
            messages.ShowWarning(form, ex.Message);
          return false;
        }
      }
      if (File.Exists(path) && messages != null)
        return messages.AskQuestion(form, "The file already exists. Overwrite it?" + Environment.NewLine + path);
      return true;
    }

    #endregion

    #region Implementation

    private void EnsurePagesRegistered()
    {
      if (pagesRegistered)
        return;
      pagesRegistered = true;
      RegisterPages();
    }

    private PageRegistration Find(string pageId)
    {
      if (pageId == null)
        return null;
      foreach (PageRegistration registration in pages)
      {
        if (registration.Id == pageId)
          return registration;
      }
      return null;
    }

    private int IndexOf(string pageId)
    {
      if (pageId == null)
        return -1;
      for (int i = 0; i < pages.Count; i++)
      {
        if (pages[i].Id == pageId)
          return i;
      }
      return -1;
    }

    /// <summary>The first page after pageId, in the order of registration, that CanShowPage lets follow it.</summary>
    private string FindNext(string pageId)
    {
      for (int i = IndexOf(pageId) + 1; i < pages.Count; i++)
      {
        if (CanShowPage(true, pageId, pages[i].Id))
          return pages[i].Id;
      }
      return null;
    }

    private WizardPageInfo CreatePageInfo(string pageId, bool allowNavigation)
    {
      PageRegistration registration = Find(pageId);
      string pageCaption = registration.Page != null ? registration.Page.Caption : registration.Caption;
      return new WizardPageInfo(pageId, pageCaption, allowNavigation);
    }

    private PageRegistration pageToCreate;

    /// <summary>Creates the page being shown (of its registered type); a wizard may set it up further.</summary>
    protected virtual WizardPage CreatePage()
    {
      var page = (WizardPage)Activator.CreateInstance(pageToCreate.PageType, new object[] { this });
      page.Id = pageToCreate.Id;
      return page;
    }

    private void ShowPage(string pageId, bool forward)
    {
      PageRegistration registration = Find(pageId);
      if (registration.Page == null || registration.Page.IsDisposed)
      {
        pageToCreate = registration;
        WizardPage page = CreatePage();
        page.Caption = registration.Caption;
        page.Description = registration.Description;
        page.HelpKeyword = registration.HelpKeyword;
        registration.Page = page;
      }
      currentPageId = pageId;
      if (forward)
        registration.Page.NextTimeReload();
      SetButtonsState(WizardButtons.Prev, history.Count > 0);
      SetButtonsState(WizardButtons.Cancel, true);
      SetButtonsState(WizardButtons.Next, FindNext(pageId) != null);
      SetButtonsState(WizardButtons.Finish, CanFinishFrom(pageId));
      try
      {
        registration.Page.LoadState();
      }
      catch (OperationCanceledException) when (!registration.Page.IsDisposed)
      {
        // A login cancelled while the page loads: the page has cleared what it could not read and stays shown.
      }
      OnStepsChanged();
    }

    /// <summary>Finish runs the wizard: allowed where a finish page can follow, or on the last page when the wizard may run now (the project wizard's Create).</summary>
    private bool CanFinishFrom(string pageId)
    {
      if ((GetUISequenceStep(pageId) & (UISequenceSteps.Execute | UISequenceSteps.Finish)) != 0 || FindNext(pageId) == null && CanExecuteNow())
        return true;
      foreach (PageRegistration registration in pages)
      {
        if (typeof(FinishPage).IsAssignableFrom(registration.PageType) && registration.Id != pageId &&
          CanShowPage(true, pageId, registration.Id))
          return true;
      }
      return false;
    }

    private void OnStepsChanged()
    {
      EventHandler handler = StepsChanged;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }

    private void DisposePages()
    {
      foreach (PageRegistration registration in pages)
      {
        if (registration.Page != null)
        {
          registration.Page.Dispose();
          registration.Page = null;
        }
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (form != null)
        {
          form.Dispose();
          form = null;
        }
        DisposePages();
      }
    }

    private void WriteResultToOutput()
    {
      if (!useOutputLog || string.IsNullOrEmpty(wizardResult.Description))
        return;
      IOutputService output = ServiceManager.Output;
      if (output != null)
        output.OutputString(caption ?? name, wizardResult.Description + Environment.NewLine, false);
    }

    #endregion
  }
}
