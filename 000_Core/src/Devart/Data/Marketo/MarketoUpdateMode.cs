namespace Devart.Data.Marketo
{
  /// <summary>
  /// The path of an update request: the object's collection, one record by its id, or one
  /// record's content.
  /// </summary>
  internal enum MarketoUpdateMode
  {
    CreateObj,
    CreateSubObj,
    PopObjUri
  }
}
