/*
 * Three possible per-item outcomes, returned by completion filters' GetFilterAction.
 */
namespace Devart.SytaTor.ZalbeLia
{
    public enum FilterAction
    {
        SkipItem,
        AddItem,
        ClearAndAdd,
    }
}
