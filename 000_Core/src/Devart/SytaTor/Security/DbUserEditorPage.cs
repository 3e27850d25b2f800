using System;
using System.ComponentModel;
using DevExpress.XtraEditors;
using Devart.Shell;

namespace Devart.SytaTor.Security
{
  /// <summary>
  /// A user's general page: the name (edPrivilegeGroupName) and the password typed twice. A provider's
  /// page places these controls and adds its own; the name goes to the object through
  /// OnPrivilegeGroupNameTextChanged, the password to the object's Password once both boxes agree.
  /// </summary>
  public abstract class DbUserEditorPage : SecurityEditorPage
  {
    protected LabelControl lbName;
    protected TextEdit edPrivilegeGroupName;
    protected LabelControl lbPassword;
    protected TextEdit edPassword;
    protected LabelControl lbConfirmPassword;
    protected TextEdit edConfirmPassword;

    protected DbUserEditorPage()
    {
      lbName = new LabelControl { Name = "lbName", Text = "&Name:", Location = new System.Drawing.Point(16, 12) };
      edPrivilegeGroupName = new TextEdit { Name = "edPrivilegeGroupName" };
      lbPassword = new LabelControl { Name = "lbPassword", Text = "&Password:" };
      edPassword = new TextEdit { Name = "edPassword" };
      lbConfirmPassword = new LabelControl { Name = "lbConfirmPassword", Text = "Con&firm Password:" };
      edConfirmPassword = new TextEdit { Name = "edConfirmPassword" };
      edPrivilegeGroupName.TextChanged += delegate { OnPrivilegeGroupNameTextChanged(); };
      edPassword.TextChanged += OnPasswordTextChanged;
      edConfirmPassword.TextChanged += OnPasswordTextChanged;
      Controls.AddRange(new System.Windows.Forms.Control[] { lbName, edPrivilegeGroupName, lbPassword, edPassword, lbConfirmPassword, edConfirmPassword });
    }

    public override string Id
    {
      get { return "General"; }
    }

    /// <summary>The user typed another name.</summary>
    protected virtual void OnPrivilegeGroupNameTextChanged()
    {
    }

    protected override void LoadToControlsInternal(DbObjects.DbObject dbObject)
    {
      edPassword.Text = edConfirmPassword.Text = string.Empty;
    }

    private void OnPasswordTextChanged(object sender, EventArgs e)
    {
      if (Loading || edPassword.Text != edConfirmPassword.Text)
        return;
      PropertyDescriptor password = TypeDescriptor.GetProperties(LocalObject)["Password"];
      if (password != null)
        password.SetValue(LocalObject, edPassword.Text);
      WasChanged = true;
    }

    /// <summary>Refuses to apply a password that the confirmation does not repeat.</summary>
    public override void BeforeApplyChanges()
    {
      if (edPassword.Text != edConfirmPassword.Text)
        throw new MessageException("The password and its confirmation differ.");
      base.BeforeApplyChanges();
    }
  }
}
