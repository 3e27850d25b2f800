using Devart.SytaTor.Controls;

namespace Devart.SytaTor.UI.Interfaces
{
    /// <summary>
    /// Defines the contract for <see cref="DatabaseDestinationPresenter"/>
    /// </summary>
    public interface IDatabaseDestinationPresenter : IConnectionDestinationPresenter
    {
        /// <summary>
        /// Databse visibility: Shown/Hidden
        /// </summary>
        bool DatabaseVisible { get; }

        /// <summary>
        /// Databse enabled: Enabled/Disabled
        /// </summary>
        bool DatabaseEnabled { get; }

        /// <summary>
        /// The only settable member here, so the view can push the chosen database back.
        /// </summary>
        string DatabaseName { get; set; }

        IDatabaseComboBoxPresenter ComboBoxPresenter { get; }

        /// <summary>
        /// Label text comes from the presenter, not the view.
        /// </summary>
        string SchemaLabelText { get; }
    }
}
