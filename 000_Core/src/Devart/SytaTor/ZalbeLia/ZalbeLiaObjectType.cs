namespace Devart.SytaTor.ZalbeLia
{
    public enum ZalbeLiaObjectType
    {
        Comparer,
        Controller,
        ControllerContext,
        HighlightContextHelper,
        KeywordComparer
    }
}
