/*
 * Returns the object behind a wrapper, typed only as object.
 */
namespace Devart.AdoNetWrapper
{
  public interface IWrappedObjectProvider
  {
    object GetWrappedObject();
  }
}
