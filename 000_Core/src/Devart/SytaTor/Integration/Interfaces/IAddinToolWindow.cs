namespace Devart.SytaTor.Integration.Interfaces
{
  /// <summary>
  /// A tool window that the host made for an add-in (IToolWindowManager.Create).
  /// </summary>
  public interface IAddinToolWindow
  {
    void Activate();

    IAddinView GetView();
  }
}
