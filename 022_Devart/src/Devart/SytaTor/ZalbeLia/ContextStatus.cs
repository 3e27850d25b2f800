/*
 * Status values passed when checking whether a syntax or code context changed.
 */
namespace Devart.SytaTor.ZalbeLia
{
  public enum ContextStatus
  {
    PreUpdateCheck,
    UpdateSyntaxContext,
    UpdateCodeContext,
    CodeContextUpdated,
  }
}
