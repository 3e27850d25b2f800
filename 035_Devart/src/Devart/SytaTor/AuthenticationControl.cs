using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Devart.Shell.Controls;
using Devart.Shell.Utils;

namespace Devart.SytaTor
{
  /// <summary>
  /// The AuthenticationControl class represents the panel where users are suggested to enter the user name and password.
  /// </summary>
  public partial class AuthenticationControl : ScalableControl
  {
    /// <summary>
    /// Creates an instance of the AuthenticationControl class.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]public AuthenticationControl()
    {
      // Controls must exist before their fonts can be set, so the bold caption font is applied
      // after InitializeComponent.
      InitializeComponent();
      lbCaption.Font = Devart.Shell.Utils.VisualStyleConstants.FontUIBold;
    }

    /// <summary>
    /// Specifies the panel's caption.
    /// </summary>
    /// <value>
    /// Contains a string value that specifies the displayed caption.
    /// </value>
    public string Caption
    {
      [MethodImpl(MethodImplOptions.NoInlining)]get {	return lbCaption.Text; }
      [MethodImpl(MethodImplOptions.NoInlining)]set {
        lbCaption.Text = value; 
        // The state is read back from the label, so null and empty both hide the caption row.
        lbCaption.Visible = !String.IsNullOrEmpty(lbCaption.Text);
        // With a caption shown, the field labels are indented 4 pixels under it; without one they
        // sit flush at 0. The bottom margin of 8 keeps the gap between the user and password rows.
        lbUser.Margin = new Padding(!String.IsNullOrEmpty(lbCaption.Text) ? 4 : 0, 0, 4, 8);
        lbPassword.Margin = new Padding(!String.IsNullOrEmpty(lbCaption.Text) ? 4 : 0, 0, 4, 0);
      }
    }

    /// <summary>
    /// Specifies the user caption.
    /// </summary>
    /// <value>
    /// Contains a string value that specifies the user name caption.
    /// </value>
    public string UserCaption
    {
      [MethodImpl(MethodImplOptions.NoInlining)]get {	return lbUser.Text; }
      [MethodImpl(MethodImplOptions.NoInlining)]set {	lbUser.Text = value; }
    }

    /// <summary>
    /// Specifies the password caption.
    /// </summary>
    /// <value>
    /// Contains a string value that specifies the password caption.
    /// </value>
    public string PasswordCaption
    {
      [MethodImpl(MethodImplOptions.NoInlining)]get {	return lbPassword.Text; }
      [MethodImpl(MethodImplOptions.NoInlining)]set {	lbPassword.Text = value; }
    }

    /// <summary>
    /// Specifies the user name.
    /// </summary>
    /// <value>
    /// Contains a string value that specifies the user name of the username-password pair.
    /// </value>
    virtual public string User
    {
      [MethodImpl(MethodImplOptions.NoInlining)]get {	return edUser.Text; }
      [MethodImpl(MethodImplOptions.NoInlining)]set {	edUser.Text = value; }
    }

    /// <summary>
    /// Specifies the password.
    /// </summary>
    /// <value>
    /// Contains a string value that specifies the password of the user name-password pair.
    /// </value>
    public string Password
    {
      [MethodImpl(MethodImplOptions.NoInlining)]get {	return edPassword.Text; }
      [MethodImpl(MethodImplOptions.NoInlining)]set {	edPassword.Text = value; }
    }

    /// <summary>
    /// Specifies the password control.
    /// </summary>
    /// <value>
    /// Contains a reference to the TextEdit object implementing the password input control.
    /// </value>
    public TextEdit PasswordControl
    {
      // Returns the editor itself, so callers can change its properties or focus it directly.
      [MethodImpl(MethodImplOptions.NoInlining)]get { return edPassword; }
    }
  }
}
