using System.Collections.Generic;
using Devart.SytaTor.Controls;

namespace Devart.SytaTor.UI.Interfaces
{
    /// <summary>
    /// Defines the contract for object presenter for a destination that can have the objects.
    /// </summary>
    public interface IDestinationObjectPresenter : IDatabaseDestinationPresenter
    {
        /// <summary>
        /// Non-generic list, so items must be cast when read.
        /// </summary>
        System.Collections.IList DataSource { get; }

        string GetNewObjectName(string tableName);

        IDbTable СreateTable(string tableName);

        IDbObject GetDbObject(int index);

        int FindItemIndex(IDbObject dbObject);

        /// <summary>
        /// fullName selects whether name is matched as a qualified or short name.
        /// </summary>
        int FindItemIndex(string name, bool fullName);

        string GetItemName(int index);
    }
}
