using System;

namespace Devart.Shell
{
  /// <summary>
  /// Marks a class as a document factory registered under the given factory id.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
  public sealed class DocumentFactoryAttribute : Attribute
  {
    private readonly Guid id;

    public DocumentFactoryAttribute(string id)
    {
      this.id = new Guid(id);
    }

    public Guid Id
    {
      get { return this.id; }
    }
  }
}
