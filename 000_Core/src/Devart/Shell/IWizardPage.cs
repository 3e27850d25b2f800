namespace Devart.Shell
{
  /// <summary>
  /// A page of a wizard: its header texts and help keyword, and the state that it loads from the
  /// wizard when shown and saves back when left.
  /// </summary>
  public interface IWizardPage
  {
    string Caption { get; }

    string Description { get; }

    string HelpKeyword { get; }

    void LoadState();

    void SaveState();
  }
}
