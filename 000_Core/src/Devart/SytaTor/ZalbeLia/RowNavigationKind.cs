namespace Devart.SytaTor.ZalbeLia
{
    public enum RowNavigationKind
    {
        ActivateSelection,
        CheckPosition,
        Navigate
    }
}
