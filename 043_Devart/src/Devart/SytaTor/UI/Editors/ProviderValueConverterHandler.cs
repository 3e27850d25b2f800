/*
 * Hooks a repository item's ParseEditValue and replaces each parsed value with the converter's
 * provider value. The constructor requires the converter to also be a RepositoryItem, or the cast
 * throws.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using Devart.Shell;

namespace Devart.SytaTor.UI.Editors
{
    public class ProviderValueConverterHandler
    {
        private readonly IProviderValueConverter sourceProvider;
        public ProviderValueConverterHandler(IProviderValueConverter providerValueConverter)
        {
            sourceProvider = providerValueConverter;
            ((RepositoryItem)providerValueConverter).ParseEditValue += Repo_ParseEditValue;
        }

        /// <summary>
        /// A value that another handler already handled is left untouched.
        /// </summary>
        private void Repo_ParseEditValue(object sender, ConvertEditValueEventArgs e)
        {
            if (e.Handled) return;
            // Converter lookup order: the sender itself, then the sending editor's properties,
            // then the converter given to the constructor. A sender that is neither a converter
            // nor a BaseEdit makes the cast throw.
            var provider = sender as IProviderValueConverter
                           ?? (((BaseEdit)sender).Properties as IProviderValueConverter)
                           ?? sourceProvider;
            e.Value = provider.ConvertToProviderValue(e.Value);
            e.Handled = true;
        }
    }
}
