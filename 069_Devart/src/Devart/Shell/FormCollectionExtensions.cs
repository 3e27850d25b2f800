using System.Windows.Forms;

namespace Devart.Shell
{
  ///<summary>An extension for getting the sinchronization object of the collection</summary>
  public static class FormCollectionExtensions
  {
    ///<summary>Gets an object that can be used to synchronize access to the collection of forms.</summary>
    ///<param name="collection">A collection of open MDI child forms</param>
    ///<returns>An object that can be used to synchronize access to the collection of forms.</returns>
    public static object GetCollectionSyncRoot(this FormCollection collection)
    {
      // The sync root is read by member name through reflection, so it relies on FormCollection
      // having a CollectionSyncRoot member.
      return Common.Utils.Accessor.Get<object>(collection, "CollectionSyncRoot");
    }
  }
}
