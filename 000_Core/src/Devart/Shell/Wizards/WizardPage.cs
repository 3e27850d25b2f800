using System;
using System.ComponentModel;
using Devart.Shell.Controls;

namespace Devart.Shell.Wizards
{
  /// <summary>
  /// The base of a wizard's pages: a scalable user control that the wizard creates with itself as
  /// argument (a constructor taking IWizard) when the page is first shown, and that its window
  /// hosts. The page loads its state from the wizard each time it is shown (LoadState, a reload
  /// when it is entered going forward or was marked by NextTimeReload) and saves it back when it is
  /// left (SaveState). Caption and Description head the window while the page is shown.
  /// </summary>
  public class WizardPage : ScalableControl, IWizardPage
  {
    private readonly IWizard wizard;
    private string caption;
    private string description;
    private string helpKeyword;
    private bool canContinue = true;
    private bool reloadNextTime = true;

    /// <summary>For the designer only.</summary>
    public WizardPage()
    {
    }

    public WizardPage(IWizard wizard)
    {
      this.wizard = wizard;
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IWizard Wizard
    {
      get { return wizard; }
    }

    /// <summary>The id the wizard registered the page under.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string Id { get; set; }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string Caption
    {
      get { return caption; }
      set { caption = value; }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string Description
    {
      get { return description; }
      set { description = value; }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string HelpKeyword
    {
      get { return helpKeyword; }
      set { helpKeyword = value; }
    }

    /// <summary>
    /// Whether the page lets the user go on (the Next button follows it). Setting it updates the
    /// buttons.
    /// </summary>
    protected virtual bool CanContinue
    {
      get { return canContinue; }
      set
      {
        canContinue = value;
        UpdateButtons();
      }
    }

    /// <summary>The next LoadState reloads the page from the wizard.</summary>
    public void NextTimeReload()
    {
      reloadNextTime = true;
    }

    /// <summary>Whether the page is loading itself from the wizard (LoadState runs); its controls' change handlers then leave the wizard alone.</summary>
    protected bool IsLoading { get; private set; }

    public void LoadState()
    {
      bool reload = reloadNextTime;
      reloadNextTime = false;
      IsLoading = true;
      try
      {
        LoadStateInternal(reload);
      }
      finally
      {
        IsLoading = false;
      }
    }

    /// <summary>
    /// Loads the page from the wizard; reload is false when the page is shown again with the
    /// user's input kept (going back to it). The base updates the buttons.
    /// </summary>
    protected virtual void LoadStateInternal(bool reload)
    {
      UpdateButtons();
    }

    /// <summary>Saves the page's input to the wizard; nothing in the base.</summary>
    public virtual void SaveState()
    {
    }

    /// <summary>Enables the Next button as far as the page lets the user go on.</summary>
    protected virtual void UpdateButtons()
    {
      if (wizard != null)
        wizard.SetButtonsState(WizardButtons.Next, CanContinue);
    }
  }
}
