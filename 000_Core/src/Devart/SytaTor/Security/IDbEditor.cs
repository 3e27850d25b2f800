namespace Devart.SytaTor.Security
{
  /// <summary>A security object editor whose pages refresh one another: a page that changed the object asks for a page's controls to be updated.</summary>
  public interface IDbEditor
  {
    void UpdatePageControls(string pageId);

    /// <summary>Brings the global privileges page to the front.</summary>
    void ShowSystemPrivilegesPage();
  }
}
