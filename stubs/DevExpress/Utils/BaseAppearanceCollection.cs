// Stand-in for DevExpress.Utils.BaseAppearanceCollection: a control's set of named appearances, copied from another set.
namespace DevExpress.Utils
{
  public abstract class BaseAppearanceCollection
  {
    /// <summary>Takes the appearances of source (of the same kind).</summary>
    public abstract void Assign(BaseAppearanceCollection source);
  }
}
