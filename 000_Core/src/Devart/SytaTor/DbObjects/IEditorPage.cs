using Devart.Shell;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>
  /// A page of an object editor (General, Roles, Privileges...), made by the editor from its page
  /// info when the page is first shown.
  /// </summary>
  public interface IEditorPage
  {
    string Id { get; }

    bool Visible { get; set; }

    string HelpKeyword { get; }

    IHelpContext HelpContext { get; }

    DbObjectEditor Editor { get; set; }

    /// <summary>Shows the given object on the page.</summary>
    void LoadToControls(DbObject dbObject);

    /// <summary>Checks the page's values before they are applied; throws to stop the apply.</summary>
    void BeforeApplyChanges();

    void AfterApplyChanges();

    /// <summary>Makes the page the active one of its editor's window.</summary>
    void Activate();

    /// <summary>Writes what the page's controls hold into the editor's object.</summary>
    void SaveControlsState();
  }
}
