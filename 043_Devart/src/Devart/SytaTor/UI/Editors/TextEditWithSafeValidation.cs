/*
 * Base text editor whose validation parses the text and converts EditValue through its properties'
 * IProviderValueConverter. Any exception, including a failed cast when the properties lack that
 * interface, cancels validation and shows its message as ErrorText.
 */
using DevExpress.XtraEditors;
using System;
using System.ComponentModel;
using Devart.Shell;

namespace Devart.SytaTor.UI.Editors
{
    public abstract class TextEditWithSafeValidation : TextEdit
    {
        protected override void OnValidating(CancelEventArgs e)
        {
            try
            {
                ParseEditorValue();
                EditValue = ((IProviderValueConverter)Properties).ConvertToProviderValue(EditValue);
            }
            catch (Exception ex)
            {
                e.Cancel = true;
                ErrorText = ex.Message;
            }
        }
    }
}
