using Devart.Diagram;

namespace yi;

/// <summary>
/// Supplies the diagram's inline text editor.
/// </summary>
internal class InlineEditorFactory : IInlineEditorFactory
{
	public ITextBox CreateTextBox()
	{
		return new E46();
	}
}
