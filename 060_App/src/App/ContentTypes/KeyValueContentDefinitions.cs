/*
 * Declares a "KeyValue" content type based on both "projection" and "text", and maps files ending
 * in .keyvalue to it. MEF reads these exports from the attributes, so only the attributes carry
 * meaning.
 */
using System.Windows.Forms;
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Utilities;

namespace App.ContentTypes
{
    internal static class KeyValueContentDefinitions
    {

        [Export(typeof(ContentTypeDefinition))]
        [BaseDefinition("projection")]
        [Name("KeyValue")]
        [BaseDefinition("text")]
        internal static ContentTypeDefinition KeyValueContentType { get; set; }

        [Export(typeof(FileExtensionToContentTypeDefinition))]
        [ContentType("KeyValue")]
        [FileExtension(".keyvalue")]
        internal static FileExtensionToContentTypeDefinition KeyValueFileExtensionMapping { get; set; }
    }
}
