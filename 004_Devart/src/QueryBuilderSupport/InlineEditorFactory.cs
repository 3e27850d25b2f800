using Devart.Diagram;

namespace QueryBuilderSupport;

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
