// Stand-in for the DevExpress.Utils.Localization XtraLocalizer: the base of the localizers that answer a library's strings by id.
namespace DevExpress.Utils.Localization
{
  public abstract class XtraLocalizer<T> where T : struct
  {
    public abstract string GetLocalizedString(T id);
  }
}
