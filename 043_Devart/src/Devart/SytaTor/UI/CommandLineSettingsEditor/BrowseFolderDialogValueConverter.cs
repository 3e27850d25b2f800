/*
 * Opens a folder browser that starts at the bound property's current value, which must be a
 * string.
 */
using System;
using System.Linq.Expressions;

namespace Devart.SytaTor.UI.CommandLineSettingsEditor
{
	public class BrowseFolderDialogValueConverter<TParameters> : AttributeValueConverter<TParameters>, Interfaces.IAttributeDialogValueConverter
		where TParameters : BaseCommandLineParameters
	{
		public BrowseFolderDialogValueConverter(Expression<Func<TParameters, object>> property)
			: base(property)
		{
		}

		public bool GetDialogValue(out object newValue, CmdEditorBuilderModel model)
		{
			// True and the chosen folder on OK; otherwise false with a null value.
			return CmdSettingsEditorUtils.GetFolderBrowserDialogValue(out newValue, (string)InvokeGet(model.Parameters));
		}
	}
}
