using System;
using System.ComponentModel.Composition;

namespace Devart.Shell
{
  /// <summary>
  /// Exports a document factory (IDocumentFactory) to the MEF service under its factory id (a GUID
  /// string); Feature names the product feature it belongs to, so that the MEF service lists it
  /// only where the feature is available. Its extensions, filters and new-file items are read from
  /// the class's DocumentFactoryExtension, DocumentFactoryFilter and NewFileDialog* attributes.
  /// </summary>
  [MetadataAttribute]
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
  public sealed class DocumentFactoryAttribute : ExportAttribute
  {
    public DocumentFactoryAttribute(string id)
      : base(typeof(IDocumentFactory))
    {
      this.Id = id;
    }

    /// <summary>The factory id, as a GUID string.</summary>
    public string Id { get; private set; }

    public string Feature { get; set; }
  }
}
