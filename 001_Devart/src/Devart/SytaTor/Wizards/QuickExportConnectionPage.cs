using System.Drawing;
using System.Windows.Forms;

using Devart.SytaTor;
using Devart.SytaTor.Utils;
using Devart.SytaTor.Wizards;
using Devart.Shell;
using Devart.Shell.Wizards;
using Devart.Shell.Controls;
using Devart.Shell.Wizard;
using Devart.Shell.Utils;

namespace Devart.SytaTor.Wizards
{
    /// <summary>
    /// The connection page of the quick export wizard.
    /// </summary>
    public class QuickExportConnectionPage : SchemaConnectionPage
    {
        #region constructor

        /// <summary>
        /// Creates a new instance of the <c>QuickExportConnectionPage</c> class.
        /// </summary>
        public QuickExportConnectionPage(IWizard wizard) : base(wizard)
        {
            PlaceControls();
        }
        #endregion

        #region properties
        /// <summary>
        /// Overrides the <c>OnFileNameChanged</c> method.
        /// </summary>
        protected override void OnFileNameChanged()
        {
            // Only a user edit marks the name as changed; automatic or loading updates do not.
            if (!autoChanging && !IsLoading)
                nameChanged = true;
            base.OnFileNameChanged();
        }
        #endregion

        #region methods
        protected override void LoadStateInternal(bool reload)
        {
            base.LoadStateInternal(reload);
            // The page is always passable; connection and database are fixed for quick export.
            CanContinue = true;
            DatabaseControl.Enabled = ConnectionControl.Enabled = false;
        }

        /// <summary>
        /// Places controls on the page.
        /// </summary>
        private void PlaceControls()
        {
            SuspendLayout();
            // Fixed layout values for the browse button and file name box.
            this.btBrowse.Location = new Point(361, 135);
            this.edFileName.Size = new Size(330, 21);
            ResumeLayout(false);
        }
        #endregion
    }
}
