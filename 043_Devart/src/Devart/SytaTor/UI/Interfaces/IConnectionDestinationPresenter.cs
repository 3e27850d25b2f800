using System.ComponentModel;
using Devart.SytaTor.Controls;

namespace Devart.SytaTor.UI.Interfaces
{
    /// <summary>
    /// Defines the contract for presenters that handle Connection Destinations with connection settings UI support
    /// </summary>
    public interface IConnectionDestinationPresenter : IDestination, INotifyPropertyChanged, IBindablePropertyProvider<DestinationProperty>
    {
        /// <summary>
        /// The unique identifier of the data provider (ADO.NET) supplied by a specific connection.
        /// </summary>
        System.Guid ProviderId { get; }

        /// <summary>
        /// The object that encapsulates the connection UI support.
        /// </summary>
        IDataConnectionSupport ConnectionSupport { get; set; }

        /// <summary>
        /// The display value in the ServerVersion box.
        /// </summary>
        string ServerVersionText { get; }

        /// <summary>
        /// Defined whether the ServerVersion box is available.
        /// </summary>
        bool ServerVersionEnabled { get; }

        /// <summary>
        /// Defined whether the command to edit connection is available.
        /// </summary>
        bool EditConnectionEnabled { get; }

        /// <summary>
        /// Takes any IDestination, so it can compare against a destination that is not a presenter.
        /// </summary>
        bool ContentEquals(IDestination target);

        /// <summary>
        /// Both parameters are IDestination, so swapping target and source still compiles without
        /// warning.
        /// </summary>
        void SetupContent(IDestination target, IDestination source);
    }
}
