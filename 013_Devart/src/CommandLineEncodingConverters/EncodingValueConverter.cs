/*
 * Connects an editor attribute to the Encoding stored on ExecuteCommandLineParameters.
 * GetEnumerableSource builds the pick list of system encodings, GetValueFromModel reads the
 * current Encoding from the model, and SetValueToModel writes the chosen item's key back to it.
 */
using System.Text;
using System.Windows.Forms;
using Devart.SytaTor.SchemaTools;
using Devart.SytaTor.UI.CommadLineSettingsEditor;
using Devart.SytaTor.UI.CommadLineSettingsEditor.Interfaces;
using Devart.SytaTor.UI.CommadLineSettingsEditor.ViewModels;
using Devart.Shell.Common.Utils;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace CommandLineEncodingConverters
{
	internal class EncodingValueConverter : IAttributeEnumerableValueConverter, IAttributeValueConverter
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ObservableCollection<SourceItem> GetEnumerableSource(CmdEditorBuilderModel c)
		{
			ObservableCollection<SourceItem> observableCollection = new ObservableCollection<SourceItem>();
			// Each entry keys on the Encoding object itself and shows a label made of the display
			// name and the code page number, so the value the editor hands back is an Encoding.
			foreach (System.Text.EncodingInfo head in FileUtils.GetSystemEncodings(true))
			{
				observableCollection.Add(new SourceItem()
				{
					Key = head.GetEncoding(),
					Value = string.Format("{0} - Codepage {1}", head.DisplayName, head.CodePage)
				});
			}
			return observableCollection;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public object GetValueFromModel(CmdEditorBuilderModel model)
		{
			// The cast throws InvalidCastException if the model holds any other parameter type.
			ExecuteCommandLineParameters parameters = (ExecuteCommandLineParameters)model.Parameters;
			return parameters.Encoding;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetValueToModel(CmdEditorBuilderModel cmd, object value)
		{
			ExecuteCommandLineParameters parameters = (ExecuteCommandLineParameters)cmd.Parameters;
			// A value that is not an Encoding, including null, is stored as null rather than
			// throwing.
			parameters.Encoding = value as Encoding;
		}
	}
}
