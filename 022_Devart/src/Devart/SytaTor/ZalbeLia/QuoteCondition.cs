/*
 * When identifiers are quoted; RefactoringEngine.Validate maps Allways to QuoteIfNeeded and the
 * others to QuoteIfKeyword.
 */
namespace Devart.SytaTor.ZalbeLia
{
  public enum QuoteCondition
  {
    WhenRequired,
    Allways,
    WhenConcursWithKeyword,
  }
}
