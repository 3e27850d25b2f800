using Devart.Shell;

namespace Devart.SytaTor.Wizards
{
  /// <summary>
  /// Represents the base class for factories that implement IWizardFactory interface
  /// </summary>
  public abstract class WizardFactory: IWizardFactory
  {
    /// <summary>
    /// Kept for derived factories to resolve wizard dependencies. The constructor stores it without
    /// checking it.
    /// </summary>
    protected IIocContainer container;

    protected WizardFactory(IIocContainer container)
    {
      this.container = container;
    }

    /// <summary>
    /// Returns a IWizard object that represents wizard with specified type
    /// </summary>
    public abstract IWizard CreateWizard(string wizardType);

    #region Nested types

    /// <summary>
    /// Represents a delegate that is used to create IWizard object
    /// </summary>
    protected delegate IWizard WizardCreator();

    /// <summary>
    /// Invokes the creator directly, so a null creator throws when called.
    /// </summary>
    protected static IWizard Instantiate(WizardCreator creator)
    {
      return creator();
    }

    #endregion
  }
}
