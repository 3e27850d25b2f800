/*
 * Reads conversation records through the base result set, but turns an "Invalid Campaign ID:"
 * error from the service into an empty, finished result instead of an exception.
 */
using System;
using System.Data.Common;
using Devart.Common;
using Newtonsoft.Json.Linq;
using Devart.Data.MailChimp;

namespace Devart.Data.MailChimpV2
{
  internal class ConversationsResultSet : MailChimpResultSet
  {

    internal ConversationsResultSet(IMailChimpService nativeService, IMetadataObject mdObject, FieldInfoCollection fields, MailChimpQuery query, IParameters parameters)
      :base(nativeService, mdObject, fields, query, parameters)
    {
      
    }

    protected override bool Retrieve()
    {
      try
      {
        return base.Retrieve();
      }
      catch (MailChimpException ex)
      {
        if (ex.Message.StartsWith("Invalid Campaign ID:"))
        {
          // Clearing the flag stops further paging; any other service error is rethrown unchanged.
          hasMoreRecords = false;
          return false;
        }
        throw;
      }
    }
  }
}
