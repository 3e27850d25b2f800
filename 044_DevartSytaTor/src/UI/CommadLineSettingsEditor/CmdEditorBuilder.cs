/*
 * Builds the view model for a command-line settings editor from a parameter set and leaves the
 * tool-specific parts to a derived class. The constructor asks the subclass to fill the model. It
 * then composes a CmdSettingsEditorViewModel from the subclass's own attributes plus three shared
 * ones: echo-off, pause and PowerShell. Every attribute, own or shared, goes through
 * GetAttributeViewModel. That method picks the display name, group and kind, wires a dependency
 * checker and records the enabled state in the model.
 */
using System.Collections.Generic;
using Devart.SytaTor.UI.CommadLineSettingsEditor.ViewModels;
using Devart.Shell;

namespace Devart.SytaTor.UI.CommadLineSettingsEditor
{
  public abstract class CmdEditorBuilder
  {
    private IIocContainer container;
    private CmdSettingsEditorViewModel viewModel;
    private CmdEditorBuilderModel model;

    /// <summary>
    /// InitializeModel and the abstract attribute builders are called from this base constructor,
    /// so they run before any derived constructor body and cannot rely on fields a subclass sets
    /// there.
    /// </summary>
    public CmdEditorBuilder(IIocContainer container, BaseCommandLineParameters parameters)
    {
      this.Container = container;
      // This call has to assign Model, because InitializeViewModel passes it on and
      // GetAttributeViewModel dereferences it.
      InitializeModel(parameters);
      this.InitializeViewModel(this.Model);
    }
    /// <summary>
    /// Initializes the model.
    /// </summary>
    /// <param name="parameters">The parameters.</param>
    protected abstract void InitializeModel(BaseCommandLineParameters parameters);

    public IIocContainer Container
    {
      get { return container; }
      set { container = value; }
    }

    public CmdSettingsEditorViewModel ViewModel
    {
      get { return viewModel; }
      protected set { viewModel = value; }
    }

    public CmdEditorBuilderModel Model
    {
      get { return model; }
      protected set { model = value; }
    }

    public void InitializeViewModel(CmdEditorBuilderModel model)
    {
      // C# evaluates arguments left to right, so the subclass's attributes are built and
      // registered in the model before the three shared ones.
      this.ViewModel = new CmdSettingsEditorViewModel(
        model,
        this.BuildAttributesViewModel(),
        this.BaseAttributesViewModel()
        );
    }


    protected abstract IList<CmdAttributeViewModel> BuildAttributesViewModel();

    protected CmdAttributeViewModel GetAttributeViewModel(string attributeKey, CmdAttributeViewModel parent = null, bool isComposite = false, bool isOptional = true)
    {
      GeneralAttributeProperties props;
      // Shared attributes get a null group and every other attribute goes to
      // "defaultAttributesGroup". The remaining arguments are the same in both branches.
      if (this.IsBaseAttribute(attributeKey))
      {
        props = new GeneralAttributeProperties(this.GetAttributeName(attributeKey), this.MainAttributeName, attributeKey,
          this.GetAttributeEnabledStatus(attributeKey), this.GetAttributeInputState(attributeKey), isOptional, true, null);
      }
      else
      {
        props = new GeneralAttributeProperties(this.GetAttributeName(attributeKey), this.MainAttributeName, attributeKey,
          this.GetAttributeEnabledStatus(attributeKey), this.GetAttributeInputState(attributeKey), isOptional, true,
          "defaultAttributesGroup");
      }

      var attributeViewModel = isComposite
        ? (CmdAttributeViewModel)new CmdCompositeAttributeViewModel(
          props,
          Model,
          parent,
          this.GetAttributeValueViewModel(attributeKey))
        : new CmdAttributeViewModel(
          props,
          Model,
          parent,
          this.GetAttributeValueViewModel(attributeKey));
      attributeViewModel.GetAttributeDependencyCheker = this.GetAttributeDependencyCheker(attributeKey);
      // Stores the attribute's initial enabled state in the model, keyed by its attribute key.
      Model.AttributesToEnabledStatus.Add(attributeViewModel.AttributeKey, attributeViewModel.IsEnabled);
      return attributeViewModel;
    }


    protected abstract bool GetAttributeInputState(string attributeKey);

    protected abstract CmdAttributeValueViewModel GetAttributeValueViewModel(string attributeKey);

    /// <summary>
    /// By default every attribute starts disabled unless a subclass overrides this.
    /// </summary>
    protected virtual bool GetAttributeEnabledStatus(string attributeKey)
    {
      return false;
    }

    #region base attributes
    /// <summary>
    /// Only the three shared keys are named here. Any other key yields null unless a subclass
    /// overrides this.
    /// </summary>
    protected virtual string GetAttributeName(string attributeKey)
    {
      switch (attributeKey)
      {
        case "EnableEchoOff":
          return UISR.CmdEditorBuilder_EnableEchoOff;
        case "PowerShell":
          return UISR.CmdEditorBuilder_PowerShell;
        case "pause":
          return UISR.CmdEditorBuilder_Pause;
      }
      return null;
    }

    private IList<CmdAttributeViewModel> BaseAttributesViewModel()
    {
      return new List<CmdAttributeViewModel>
      {
        GetAttributeViewModel("EnableEchoOff", isComposite: false, isOptional: true),
        GetAttributeViewModel("pause", isComposite: false, isOptional: true),
        GetAttributeViewModel("PowerShell", isComposite: false, isOptional: true),
      };
    }

    private bool IsBaseAttribute(string attributeKey)
    {
      // String equality is ordinal and case-sensitive, so "pause" matches only in lower case,
      // while the other two keys are capitalised.
      if ((attributeKey == "EnableEchoOff") || (attributeKey == "PowerShell") || (attributeKey == "pause"))
        return true;
      else return false;
    }
    #endregion


    protected abstract AttributeDependebcyCheker GetAttributeDependencyCheker(string attributeKey);
    public abstract string MainAttributeName { get; }
  }
}
