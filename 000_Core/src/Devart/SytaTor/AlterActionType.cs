namespace Devart.SytaTor
{
  public enum AlterActionType
  {
    None,
    Rebind,
    Add,
    Alter,
    Empty,
    ModifyObject,
    RemoveObject
  }
}
