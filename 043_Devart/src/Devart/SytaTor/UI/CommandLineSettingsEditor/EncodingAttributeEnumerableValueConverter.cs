/*
 * Fills a pick list with the system encodings and maps the choice to the Encoding property of
 * parameters that implement ISupportEncoding.
 */
using Devart.SytaTor.UI.CommandLineSettingsEditor.Interfaces;
using Devart.SytaTor.UI.CommandLineSettingsEditor.ViewModels;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using System.Collections.ObjectModel;
using System.Text;

namespace Devart.SytaTor.UI.CommandLineSettingsEditor
{
	public class EncodingAttributeEnumerableValueConverter : IAttributeEnumerableValueConverter
	{
		public ObservableCollection<SourceItem> GetEnumerableSource(CmdEditorBuilderModel model)
		{
			var source = new ObservableCollection<SourceItem>();

			var systemEncodings = FileUtils.GetSystemEncodings(true);

			foreach (var systemEncoding in systemEncodings)
			{
				// Each item keys the Encoding object and shows a label such as "Unicode (UTF-8) -
				// Codepage 65001".
				source.Add(new SourceItem
				{
					Key = systemEncoding.GetEncoding(),
					Value = $"{systemEncoding.DisplayName} - Codepage {systemEncoding.CodePage}"
				});
			}

			return source;
		}

		public object GetValueFromModel(CmdEditorBuilderModel model)
		{
			// The cast throws InvalidCastException if Parameters does not implement
			// ISupportEncoding.
			var encoding = ((ISupportEncoding)model.Parameters).Encoding;

			if (encoding != null)
			{
				// Returns only a display string, built from EncodingName rather than the item's
				// DisplayName; it returns null when no encoding is set.
				return $"{encoding.EncodingName} - Codepage {encoding.CodePage}";
			}

			return null;
		}

		public void SetValueToModel(CmdEditorBuilderModel model, object value)
		{
			((ISupportEncoding)model.Parameters).Encoding = ((SourceItem)value).Key as Encoding;
		}
	}
}
