/*
 * Parameterless factory signature that returns a new ComplexIdentifierStateBase.
 */
namespace Devart.SytaTor.ZalbeLia
{
  public delegate ComplexIdentifierStateBase NewStackItemDelegate();
}
