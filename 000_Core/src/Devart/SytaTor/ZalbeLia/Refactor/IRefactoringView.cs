namespace Devart.SytaTor.ZalbeLia.Refactor
{
    /// <summary>
    /// The code completion engine's IRefactoringView, as its callers use it.
    /// </summary>
    public interface IRefactoringView
    {
    }
}
