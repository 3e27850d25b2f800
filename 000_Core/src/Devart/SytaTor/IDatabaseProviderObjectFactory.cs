using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// A database provider's factory of its objects, with the ids of its SQL editor, object editor and language service.
  /// </summary>
  public interface IDatabaseProviderObjectFactory
  {
    string Name { get; }

    Guid EditorFactoryId { get; }

    Guid ObjectEditorFactoryId { get; }

    Guid LanguageServiceId { get; }

    Guid Guid { get; }

    object CreateObject(string objectType);
  }
}
