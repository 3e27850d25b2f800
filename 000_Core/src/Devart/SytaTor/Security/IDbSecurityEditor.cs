using System;

namespace Devart.SytaTor.Security
{
  /// <summary>The security manager's editor of a user or role, made by the provider's object editor factory.</summary>
  public interface IDbSecurityEditor
  {
    /// <summary>Raised when the edited object is replaced or changed.</summary>
    event EventHandler DbObjectChanged;

    /// <summary>Raised when another page of the editor becomes active.</summary>
    event EventHandler ActiveEditorPageChanged;

    /// <summary>Shows the privileges of the edited principal on the object.</summary>
    void ShowPrivileges(IDbObject dbObject);
  }
}
