/*
 * Creates a VsCoreEditorPane for the Tds, CodeScript and Source editor types and leaves every
 * other type to the base TextEditorService.
 */
using Devart.Shell;
using Devart.Shell.Vs;

internal sealed class TextEditorFactory : TextEditorService
{
	public override object CreateEditor(TextEditorType editorType)
	{
		switch (editorType)
		{
			case TextEditorType.Tds:
			case TextEditorType.CodeScript:
			case TextEditorType.Source:
				return new VsCoreEditorPane(editorType);
			default:
				return base.CreateEditor(editorType);
		}
	}
}
