using System.Collections;

namespace Devart.SytaTor.UI.Interfaces
{
    /// <summary>
    /// Defines the contract for schema and object presenter for a destination that can have schemas and objects.
    /// </summary>
    public interface IDestinationSchemaObjectPresenter : IDestinationObjectPresenter
    {
        /// <summary>
        /// A view model, so its Value gives the schema as an IDbObject.
        /// </summary>
        ViewModel.IDestinationObjectViewModel CurrentSchema { get; }

        IList SchemaList { get; }
    }
}
