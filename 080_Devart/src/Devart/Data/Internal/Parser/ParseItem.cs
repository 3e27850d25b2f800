/*
 * Has no members; ParseLogger.GetItems declares lists of this type.
 */
namespace Devart.Data.Internal.Parser
{
  internal class ParseItem
  {
  }
}
