/*
 * Lets a command-line settings editor offer a choice of text encoding. It lists the system
 * encodings as key-text pairs, reads the current Encoding from the model's parameters and writes a
 * selection back. Both model accessors need c.Parameters to be an ExecuteCommandLineParameters
 * instance.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using Devart.SytaTor.SchemaExport;
using Devart.SytaTor.UI.CommadLineSettingsEditor;
using Devart.SytaTor.UI.CommadLineSettingsEditor.Interfaces;
using Devart.SytaTor.UI.CommadLineSettingsEditor.ViewModels;
using Devart.Shell.Common.Utils;

namespace CommandLineEncodingConverters
{
    internal class EncodingAttributeConverter : IAttributeEnumerableValueConverter
    {
        public ObservableCollection<SourceItem> GetEnumerableSource(CmdEditorBuilderModel c)
        {
            var result = new ObservableCollection<SourceItem>();
            List<EncodingInfo> encodingInfos =  FileUtils.GetSystemEncodings(true);
            foreach( var ei in encodingInfos)
            {
                // The Key holds the Encoding object itself, so a picked item can be stored as is;
                // for code page 1252 the text ends in "- Codepage 1252".
                result.Add(new SourceItem(){Key = ei.GetEncoding() , Value = string.Format("{0} - Codepage {1}" , ei.DisplayName , ei.CodePage)});
            }
            return result;
        }

        public object GetValueFromModel(CmdEditorBuilderModel c)
        {
            // A direct cast, so any other parameters type throws InvalidCastException.
            var parameters = (ExecuteCommandLineParameters)c.Parameters;
            return parameters.Encoding;
        }

        public void SetValueToModel(CmdEditorBuilderModel c, object value)
        {
            var parameters = (ExecuteCommandLineParameters)c.Parameters;
            // A value that is not an Encoding sets null here instead of throwing.
            parameters.Encoding =  value as Encoding;
        }

    }
}
