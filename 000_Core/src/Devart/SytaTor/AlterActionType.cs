namespace Devart.SytaTor
{
  public enum AlterActionType
  {
    None,
    Rebind
  }
}
