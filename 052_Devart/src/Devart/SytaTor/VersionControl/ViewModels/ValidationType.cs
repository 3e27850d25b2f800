/*
 * Validation kinds; SaveNew, SaveEdit and Modify share Create's or Edit's values.
 */
namespace Devart.SytaTor.VersionControl.ViewModels
{
  /// <exclude />
  public enum ValidationType
  {
    Connect,
    Browse,
    TestConnection,
    Create,
    Edit,
    SaveNew = Create, SaveEdit = Edit, Modify = Edit,
  }
}
