/*
 * Lets a property grid edit a Language scheme in a modal SchemeEditorDialog. GetEditStyle asks for
 * the modal style when there is a target instance. EditValue loads the current value into the
 * dialog and returns the dialog's Scheme only on OK; in every other case it returns the original
 * value.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using VelneNo.Common;
using VelneNo.Syntax;
using VelneNo.Design.Dialogs;

namespace VelneNo.Design
{
	internal class SchemeTypeEditor : System.Drawing.Design.UITypeEditor
	{
		/// <summary>
		/// Holds the editor service only during one EditValue call. It is cleared on each exit path
		/// after the dialog is created.
		/// </summary>
		IWindowsFormsEditorService edSvc = null;
		
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
            if ((context == null) || (context.Instance == null) || (provider == null))
                return value;
			
			edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			
			if (edSvc == null)
				return value;

			SchemeEditorDialog schemeEditor = new SchemeEditorDialog(this);
            try
            {
                // The cast or the SchemeValue setter can throw, for example when value is not a
                // Language. The catch then disposes the dialog and hands back the value unchanged.
                schemeEditor.SchemeValue = (Language)value;
            }
            catch
            {
				System.Windows.Forms.MessageBox.Show("Not implemented: Error loading scheme");
				schemeEditor.Dispose();
				edSvc = null;
                return value;
            }

			DialogResult result = edSvc.ShowDialog(schemeEditor);
			if (result == DialogResult.OK)
                value = schemeEditor.Scheme;
			
			schemeEditor.Dispose();
			
			edSvc = null;

			return value;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if ((context != null) && (context.Instance != null))
                return UITypeEditorEditStyle.Modal;

            return base.GetEditStyle(context);
        }
	}
}
