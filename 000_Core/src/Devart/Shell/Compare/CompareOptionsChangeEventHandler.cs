namespace Devart.Shell.Compare
{
  /// <summary>Handles CompareOptionsBase.OptionChanged: the categories of the options changed in one batch.</summary>
  public delegate void CompareOptionsChangeEventHandler(object sender, CompareOptionsChangeEventArgs e);
}
