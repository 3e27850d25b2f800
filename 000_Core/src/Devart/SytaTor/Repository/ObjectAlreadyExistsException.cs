using System;

namespace Devart.SytaTor.Repository
{
  /// <summary>
  /// Two objects with a location (two definitions) came under one UID.
  /// </summary>
  public class ObjectAlreadyExistsException : Exception
  {
    public ObjectAlreadyExistsException(IDbObjectModel model, IDbObjectModel existing)
      : base(string.Format("The object '{0}' ({1}) is defined more than once.", model.Name, DbObjectType.ToString(model.Type, true)))
    {
      Model = model;
      Existing = existing;
    }

    public IDbObjectModel Model { get; private set; }

    public IDbObjectModel Existing { get; private set; }
  }
}
