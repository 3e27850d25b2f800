/*
 * Connects the encoding option of a command-line settings editor to the model's parameters. It
 * lists the system encodings as choices, and reads or writes the chosen Encoding on Parameters.
 * The get and set methods cast Parameters to ExecuteCommandLineParameters, so the model must hold
 * that type.
 */
using System.Collections.ObjectModel;
using System.Text;
using Devart.SytaTor.SchemaTools;
using Devart.SytaTor.UI.CommadLineSettingsEditor;
using Devart.SytaTor.UI.CommadLineSettingsEditor.Interfaces;
using Devart.SytaTor.UI.CommadLineSettingsEditor.ViewModels;
using Devart.Shell.Common.Utils;

namespace CommandLineConverters
{
    internal class EncodingAttributeConverter : IAttributeValueConverter, IAttributeEnumerableValueConverter
    {
        public ObservableCollection<SourceItem> GetEnumerableSource(CmdEditorBuilderModel c)
        {
            ObservableCollection<SourceItem> sourceItems = new ObservableCollection<SourceItem>();

            var encodingInfos = FileUtils.GetSystemEncodings(true);

            foreach (var encodingInfo in encodingInfos)
            {
                // Key holds the Encoding object itself, so a selected item's key can go straight
                // to SetValueToModel. Value is the display text: the encoding's name plus its code
                // page number.
                sourceItems.Add(new SourceItem { Key = encodingInfo.GetEncoding(), Value = $"{encodingInfo.DisplayName} - Codepage {encodingInfo.CodePage}" });
            }

            return sourceItems;
        }

        public object GetValueFromModel(CmdEditorBuilderModel c)
        {
            var parameters = (ExecuteCommandLineParameters) c.Parameters;

            return parameters.Encoding;
        }

        public void SetValueToModel(CmdEditorBuilderModel c, object obj)
        {
            var parameters = (ExecuteCommandLineParameters) c.Parameters;

            // Because of `as`, a value that is not an Encoding sets the property to null instead
            // of throwing.
            parameters.Encoding = obj as Encoding;
        }
    }
}
