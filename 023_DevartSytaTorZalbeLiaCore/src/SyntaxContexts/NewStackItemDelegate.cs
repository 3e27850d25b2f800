/*
 * Factory delegate producing a new ComplexIdentifierStateBase stack item.
 */
namespace Devart.SytaTor.ZalbeLia.Core.SyntaxContexts
{
	public delegate ComplexIdentifierStateBase NewStackItemDelegate();
}
