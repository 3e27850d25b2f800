namespace Devart.SytaTor.ZalbeLia.Refactor.Rename.Models
{
    public enum RefactorNodeType
    {
        Category,
        Declaration,
        File
    }
}
