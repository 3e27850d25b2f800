// Stand-in for DevExpress.XtraEditors.WaitAnimationOptions: how a view shows that its data is loading.
namespace DevExpress.XtraEditors
{
  public enum WaitAnimationOptions
  {
    Default,
    Panel,
    Indicator
  }
}
