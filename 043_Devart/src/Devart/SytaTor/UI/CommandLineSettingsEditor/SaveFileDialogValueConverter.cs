/*
 * Opens a save-file dialog seeded with the bound string property's value and limited by the filter
 * given at construction.
 */
using System;
using System.Linq.Expressions;

namespace Devart.SytaTor.UI.CommandLineSettingsEditor
{
	public class SaveFileDialogValueConverter<TParameters> : AttributeValueConverter<TParameters>, Interfaces.IAttributeDialogValueConverter
		where TParameters : BaseCommandLineParameters
	{
		private readonly string _filter;

		public SaveFileDialogValueConverter(Expression<Func<TParameters, object>> property, string filter)
			: base(property)
		{
			_filter = filter;
		}

		public bool GetDialogValue(out object newValue, CmdEditorBuilderModel model)
		{
			// The property value must be a string or null; any other type makes the cast throw.
			return CmdSettingsEditorUtils.GetSaveFileDialogValue(out newValue, (string)InvokeGet(model.Parameters), _filter);
		}
	}
}
