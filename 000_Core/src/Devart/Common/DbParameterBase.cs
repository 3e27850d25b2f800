namespace Devart.Common
{
  /// <summary>
  /// A provider's parameter that belongs to one parameter collection at a time (DB2Parameter2 derives from it):
  /// the collection takes it in on Add and lets it go on Remove, and a change of the parameter's size, precision or
  /// scale (SetCollectionModified) tells the collection, which tells its command that what it prepared is stale.
  /// </summary>
  internal abstract class DbParameterBase : DBParameter
  {
    private DbParameterCollectionBase collection;

    internal void SetCollection(DbParameterCollectionBase value)
    {
      collection = value;
    }

    protected void SetCollectionModified()
    {
      if (collection != null)
        collection.OnParameterModified();
    }
  }
}
