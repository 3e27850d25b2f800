namespace Devart.Shell
{
  /// <summary>
  /// An optional feature of the edition (object editors, advanced formatting...): registered in the
  /// container under its name when the edition has it, so that callers test
  /// ServiceManager.Container.IsRegistered&lt;IFeature&gt;(name).
  /// </summary>
  public interface IFeature
  {
  }
}
