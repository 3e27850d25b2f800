using System;

namespace Devart.Data.FreshBooks
{
  /// <summary>
  /// The FreshBooks inner connection as its commands see it (the counterpart of the Bigcommerce
  /// provider's IBigcommerceConnection): the account and token of the signed-in user, and the ids
  /// of records deleted in a time span, and the writes of RestCommandFactory's requests. FreshBooksConnection implements it.
  /// </summary>
  internal interface RequestContext : IDataCommand, IDisposable
  {
    string GetAccountId();

    string GetAccessToken();

    bool HasSettings();

    int[] GetUpdatedIds(string tableName, DateTime dateFrom, DateTime dateTo, bool includeFrom, bool includeTo);

    T ExecuteAndGetId<T>(RequestResult request, IParameterCollection command);

    int ExecuteInsert(RequestResult request, IParameterCollection command);

    int ExecuteDelete(RequestResult request, IParameterCollection command);
  }
}
