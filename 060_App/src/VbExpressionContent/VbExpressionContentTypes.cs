/*
 * Registers with the editor through MEF a VBExpression content type that derives from both
 * projection and code, and maps the .vbexpr file extension to it.
 */
namespace VbExpressionContent {
	using Microsoft.VisualStudio.Utilities;
	using System.ComponentModel.Composition;

	internal static class VbExpressionContentTypes {
		[BaseDefinition("projection")]
		[Export(typeof(ContentTypeDefinition))]
		[Name("VBExpression")]
		[BaseDefinition("code")]
		internal static ContentTypeDefinition VbExpressionContentType { get; set; }

		[ContentType("VBExpression")]
		[Export(typeof(FileExtensionToContentTypeDefinition))]
		[FileExtension(".vbexpr")]
		internal static FileExtensionToContentTypeDefinition VbExpressionFileExtension { get; set; }
	}
}
