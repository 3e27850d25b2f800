/*
 * Holds a user-identity JSON response read through data-contract serialization. Each public
 * property is bound as a DataMember under its own lower-case name. The nested Urls type carries
 * only the partner endpoint string.
 */
namespace Devart.Data.Salesforce
{
  using System.Data.Common;
  using System.Runtime.Serialization.Json;
  using System.Runtime.Serialization;

  [DataContract]
  internal sealed class IdResult
  {
    [DataMember]
    public string id { get; set; }

    [DataMember]
    public bool asserted_user { get; set; }

    [DataMember]
    public string user_id { get; set; }

    [DataMember]
    public string organization_id { get; set; }

    [DataMember]
    public string username { get; set; }

    [DataMember]
    public string nick_name { get; set; }

    [DataMember]
    public string display_name { get; set; }

    [DataMember]
    public string email { get; set; }

    [DataMember]
    public bool active { get; set; }

    [DataMember]
    public string user_type { get; set; }

    [DataMember]
    public string language { get; set; }

    [DataMember]
    public string locale { get; set; }

    [DataMember]
    public long utcOffset { get; set; }

    /// <summary>
    /// This is a nested object. It stays null when the JSON has no urls member, so check it for
    /// null before reading partner.
    /// </summary>
    [DataMember]
    public Urls urls { get; set; }

    [DataContract]
    public sealed class Urls
    {
      [DataMember]
      public string partner { get; set; }
    }
  }
}
