using Devart.Shell;

namespace Devart.SytaTor.Compare
{
  /// <summary>
  /// The data comparison wizard that 054's package command resolves from a provider's comparison container and
  /// shows as a wizard, its Comparison set to the provider's IDataComparison. No file holds the wizard and no
  /// provider registers it.
  /// </summary>
  public interface IDataComparisonWizard : IWizard
  {
  }
}
