/*
 * Lets the command-line settings editor offer system encodings as choices and read or write the
 * chosen Encoding on the model's parameters.
 */
namespace EncodingSettingsEditor {
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Text;
    using Devart.SytaTor.SchemaTools;
    using Devart.SytaTor.UI.CommadLineSettingsEditor;
    using Devart.SytaTor.UI.CommadLineSettingsEditor.Interfaces;
    using Devart.SytaTor.UI.CommadLineSettingsEditor.ViewModels;
    using Devart.Shell.Common.Utils;

    internal class EncodingValueConverter : IAttributeEnumerableValueConverter, IAttributeValueConverter {
        public ObservableCollection<SourceItem> GetEnumerableSource(CmdEditorBuilderModel model) {
            var usResult = new ObservableCollection<SourceItem>();
            // Each SourceItem keeps the Encoding object as Key and a label such as "Unicode -
            // Codepage 1200" as Value.
            List<EncodingInfo> systemEncodings = FileUtils.GetSystemEncodings(true);
            foreach (EncodingInfo encodingInfo in systemEncodings) {
                usResult.Add(new SourceItem {
                    Key = encodingInfo.GetEncoding(),
                    Value = $"{encodingInfo.DisplayName} - Codepage {encodingInfo.CodePage}"
                });
            }
            return usResult;
        }

        public object GetValueFromModel(CmdEditorBuilderModel c) {
            // The cast throws InvalidCastException unless Parameters is an
            // ExecuteCommandLineParameters.
            var usParam = (ExecuteCommandLineParameters)c.Parameters;
            return usParam.Encoding;
        }

        public void SetValueToModel(CmdEditorBuilderModel c, object d) {
            var usParam = (ExecuteCommandLineParameters)c.Parameters;
            // Because of the as cast, a value that is not an Encoding stores null rather than
            // throwing.
            usParam.Encoding = d as Encoding;
        }
    }
}
