namespace Devart.SytaTor.DbObjectModels.Controllers.Crud
{
    /// <summary>Asked by an explorer menu item before it shows: whether it is enabled and visible.</summary>
    public delegate void UpdateMenuEventHandler(out bool enabled, out bool visible);
}
