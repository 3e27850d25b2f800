/*
 * Registers through MEF a "KeyValue" content type based on both "text" and "projection", and maps
 * files with the .keyvalue extension to that content type through the exported static properties.
 */
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Utilities;


namespace ContentTypeDefinitions
{

  internal static class ContentTypeRegistration
  {
    [Export(typeof(ContentTypeDefinition))]
    [Name("KeyValue")]
    [BaseDefinition("text")]
    [BaseDefinition("projection")]
    internal static ContentTypeDefinition KeyValueContentType { get; set; }

    [Export(typeof(FileExtensionToContentTypeDefinition))]
    [ContentType("KeyValue")]
    [FileExtension(".keyvalue")]
    internal static FileExtensionToContentTypeDefinition KeyValueFileExtension { get; set; }
  }
}
