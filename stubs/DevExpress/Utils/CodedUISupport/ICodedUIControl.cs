// Stand-in for DevExpress.Utils.CodedUISupport: a control that names itself to UI test tools.
namespace DevExpress.Utils.CodedUISupport
{
  public interface ICodedUIControl
  {
    string GetCodedUIName();
  }
}
