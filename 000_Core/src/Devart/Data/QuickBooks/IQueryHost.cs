using System;

namespace Devart.Data.QuickBooks
{
  /// <summary>
  /// The QuickBooks inner connection as its commands see it (099 QuickBooksConnection implements
  /// it; the select builder and the update command are written on it): the command contract plus
  /// the one-entity call a single-row update makes.
  /// </summary>
  internal interface IQueryHost : IDataCommand, IDisposable
  {
    /// <summary>
    /// Posts one entity's request body to the entity's operation (with the minor version where the
    /// table needs it) and answers the key of the entity the service sends back.
    /// </summary>
    string ib(string operation, string body, bool isMinorVersion);

    /// <summary>
    /// Deletes one entity: a list entity is made inactive by the sparse update its body holds, any
    /// other is posted with the delete operation. Answers the entity's key.
    /// </summary>
    string Delete(string operation, string body, bool isList, bool isMinorVersion);

    /// <summary>Sends the batch body and answers one flag an item (099 QuickBooksConnection).</summary>
    Devart.Data.QuickBooks.NamedFlag[] ExecuteBatch(string operation, string body, bool isVersion2, bool isMinorVersion);
  }
}
