namespace Devart.SytaTor
{
  /// <summary>
  /// The designer support of an ADO.NET provider (AdoNetProviderSupport): SQL documents opened for the
  /// data components of a form designer.
  /// </summary>
  public interface IAdoNetProviderSupport
  {
  }
}
