/*
 * Declares a dialog page that shows the DocumentCategoriesOptionsPage control and reports the
 * ENVIRONMENTGENERALPAGE ID as its container.
 */
namespace Devart.SytaTor.SqlServer.Vs {
    using System;
    using System.Runtime.InteropServices;
    using Devart.Shell;
    using System.Windows.Forms;
    using Devart.Shell.Utils;
    using Devart.Shell.OptionPages;

    /// <summary>
    /// This fixed COM Guid is the page's identity, so changing it makes the page a new one.
    /// </summary>
    [Guid("FB4905B9-E6E5-4931-AEB2-C7E97D932595")]
    [OptionsPageControl(typeof(DocumentCategoriesOptionsPage))]
    public class EnvDocumentCategoriesOptionsPage : VsDialogPage {
        protected override System.Guid ContainerId {
            get {
                return sytaTor.Shell.Resources.DogmaID.ENVIRONMENTGENERALPAGE;
            }
        }
        public EnvDocumentCategoriesOptionsPage()
            : base() {
        }
    }
}
