/*
 * Edits a syntax scheme property at design time through a modal layout dialog shown by the Windows
 * Forms editor service. The incoming value comes back unchanged when the context, instance,
 * provider or service is missing, or when loading the scheme into the dialog throws. Otherwise the
 * dialog's scheme replaces it only when the dialog closes with OK.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;

namespace VelneNo.Design
{
	internal class SyntaxSchemeEditor : UITypeEditor
	{
		IWindowsFormsEditorService edSvc = null;

		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if ( (context == null) || ( context.Instance == null ) || ( provider == null ) )
				return value;
			edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if ( edSvc == null )
				return value;
			VelneNo.Design.Dialogs.EditorLayoutForm el = new VelneNo.Design.Dialogs.EditorLayoutForm(this);
			try
			{
				el.SetScheme((VelneNo.Syntax.SyntaxScheme)value);
			}
			catch
			{
				MessageBox.Show("Not implemented: Error loading scheme");
				el.Dispose();
				edSvc = null;
				return value;
			}
			if ( edSvc.ShowDialog(el) == DialogResult.OK )
				value = el.CurrentScheme;
			el.Dispose();
			edSvc = null;
			return value;
		}

		public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			// Modal only when an instance is being edited; without one the base style applies.
			if ( ( context != null ) && (context.Instance != null ) )
				return UITypeEditorEditStyle.Modal;
			return base.GetEditStyle(context);
		}
	}
}
