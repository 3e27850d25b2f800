/*
 * Edits an attribute whose value comes from a dialog run by the converter; the value is replaced
 * only when the dialog reports success.
 */
using Devart.SytaTor.UI.CommadLineSettingsEditor.Interfaces;
using Devart.SytaTor.UI.CommadLineSettingsEditor.ViewModels;

namespace Devart.SytaTor.UI.CommadLineSettingsEditor.ViewModels
{
	public class CmdAttributeDialogValueViewModel : CmdAttributeValueViewModel
	{
		RelayCommand openWisardCommand;

		public CmdAttributeDialogValueViewModel(CmdEditorBuilderModel model, IAttributeDialogValueConverter valueConverter) : base(model, valueConverter)
		{
			this.openWisardCommand = new RelayCommand(this.OpenWisardHandler);
		}

		/// <summary>
		/// Reads AttributeProperties, which stays null until an owning CmdAttributeViewModel
		/// assigns it.
		/// </summary>
		public bool IsInputDisabled { get { return !this.AttributeProperties.IsInputEnabled; } }

		public RelayCommand OpenWisardCommand { get { return this.openWisardCommand; } set { this.openWisardCommand = value; OnPropertyChanged("OpenWisardCommand"); } }

		void OpenWisardHandler(object parameter)
		{
			object resultObject;
			var result = ((IAttributeDialogValueConverter)ValueConverter).GetDialogValue(out resultObject, this.Model);


			// Any other result, such as a cancelled dialog, leaves the current value untouched.
			if (result == true)
			{
				this.AttributeValue = resultObject;
			}
		}
	}
}
