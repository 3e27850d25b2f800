using System;

namespace Devart.Shell
{
  /// <summary>
  /// A file extension (without the dot; "*" for any file) that a document factory opens. Of the
  /// factories for one extension, the one with the lowest Order is offered first.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
  public sealed class DocumentFactoryExtensionAttribute : Attribute
  {
    public string Extension { get; set; }

    public int Order { get; set; }
  }
}
