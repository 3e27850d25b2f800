/*
 * Empty abstract base for expression nodes, with a protected constructor.
 */
namespace Devart.Data
{
  internal abstract class ExpressionBase
  {
    protected ExpressionBase()
    {
    }
  }
}
