using System.Linq;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace Devart.Shell.UI.XtraEditors
{
    #region ButtonEditExtensions
/// <summary>
/// Provides additional methods for the <see cref="ButtonEdit"/> object.
/// </summary>
	public static class ButtonEditExtensions
	{
        #region PerformDefaultButtonClick
        /// <summary>
        /// Performs default button click.
        /// </summary>
        public static void PerformDefaultButtonClick(this ButtonEdit self)
        {
            // Only the first default button is clicked; with none, nothing happens.
            var btn = self.Properties.Buttons.FirstOrDefault(b => b.IsDefaultButton);
            if (btn != null)
                self.PerformClick(btn);
        }
        #endregion PerformDefaultButtonClick
	}
    #endregion ButtonEditExtensions
}
