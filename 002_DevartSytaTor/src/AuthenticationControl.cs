using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using Devart.Shell.Controls;
using Devart.Shell;

namespace Devart.SytaTor
{
    /// <summary>
    /// Allows user to enter user credentials when establishing a connection
    /// </summary>
    public partial class AuthenticationControl : ScalableControl
    {
        /// <summary>
        /// One group of caption, user name and password, stacked by ConnectFormBase.
        /// </summary>
        public AuthenticationControl()
        {
            InitializeComponent();
            lbCaption.Font = VisualStyleConstants.FontUIBold;
        }
        #region public members

        /// <summary>
        /// Authentication control caption.
        /// </summary>
        /// <remarks>
        /// By default caption is empty.
        /// </remarks>
        public string Caption
        {
            get { return lbCaption.Text; }
            set
            {
                this.lbCaption.Text = value;
                // An empty caption hides its label. The user and password labels are indented by 4
                // only under a visible caption.
                bool hasCaption = !string.IsNullOrEmpty(this.lbCaption.Text);
                this.lbCaption.Visible = hasCaption;
                this.lbUser.Margin = new Padding(hasCaption ? 4 : 0, 0, 4, 8);
                this.lbPassword.Margin = new Padding(hasCaption ? 4 : 0, 0, 4, 0);
            }
        }

        public string UserCaption
        {
            get { return lbUser.Text; }
            set { lbUser.Text = value; }
        }

        /// <summary>
        /// Password label caption
        /// </summary>
        public string PasswordCaption
        {
            get { return lbPassword.Text; }
            set { lbPassword.Text = value; }
        }

        /// <summary>
        /// Get/set user name
        /// </summary>
        public virtual string User
        {
            get { return edUser.Text; }
            set { edUser.Text = value; }
        }

        /// <summary>
        /// Get/set password
        /// </summary>
        public string Password
        {
            get { return edPassword.Text; }
            set { edPassword.Text = value; }
        }

        /// <summary>
        /// Control for password entering
        /// </summary>
        public DevExpress.XtraEditors.TextEdit PasswordControl
        {
            // Exposed so the dialog can move focus to the password after loading and after an
            // error.
            get { return edPassword; }
        }
        #endregion
    }
}
