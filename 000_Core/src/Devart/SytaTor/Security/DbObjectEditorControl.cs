using System;
using System.Windows.Forms;
using Devart.SytaTor.DbObjects;

namespace Devart.SytaTor.Security
{
  /// <summary>
  /// The control of a security document that edits one object (user, role, login) through its
  /// object editor; a provider's control gives the members.
  /// </summary>
  public abstract class DbObjectEditorControl : UserControl
  {
    /// <summary>The editor of the object shown.</summary>
    public abstract IDbObjectEditor DbObjectEditor { get; }

    /// <summary>Asks to apply the pending changes; false if the user cancels.</summary>
    public abstract bool ConfirmApplyChanges();

    public abstract string GetCurrentDdlText(bool toUpdateDatabase);

    public abstract string GetCurrentAlterText(bool toUpdateDatabase);

    /// <summary>Shows the given object, describing it again when reDescribe is true.</summary>
    public abstract void Reload(IDbObject dbObject, bool reDescribe);
  }
}
