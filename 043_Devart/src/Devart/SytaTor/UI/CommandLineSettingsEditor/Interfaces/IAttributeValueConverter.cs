using Devart.SytaTor.UI.CommandLineSettingsEditor.ViewModels;
using System.Linq;

namespace Devart.SytaTor.UI.CommandLineSettingsEditor.Interfaces
{
    /// <summary>
    /// Interface for attribute value converters.
    /// </summary>
    public interface IAttributeValueConverter
    {
        /// <summary>
        /// Gets value from model.
        /// </summary>
        /// <param name="model">Command line builder model.</param>
        /// <returns>Value.</returns>
        object GetValueFromModel(CmdEditorBuilderModel model);

        /// <summary>
        /// Sets value to model.
        /// </summary>
        /// <param name="model">Command line builder model.</param>
        /// <param name="value">Value.</param>
        void SetValueToModel(CmdEditorBuilderModel model, object value);
    }
}
