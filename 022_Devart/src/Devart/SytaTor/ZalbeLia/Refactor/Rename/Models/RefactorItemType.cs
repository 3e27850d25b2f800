/*
 * Kinds of refactor item: declaration, reference, comment or string.
 */
namespace Devart.SytaTor.ZalbeLia.Refactor.Rename.Models
{
    public enum RefactorItemType
    {
        Declaration,
        Reference,
        Comment,
        String
    }
}
