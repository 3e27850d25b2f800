/*
 * Data contracts for DataContractJsonSerializer-style reading of an OAuth token reply:
 * AuthorizationResult for success, AuthorizationError for failure.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography.X509Certificates;

namespace Devart.Data.Salesforce
{
    /// <summary>
    /// Property names are lower case with underscores because DataMember without a Name uses the
    /// property name as the JSON key.
    /// </summary>
    [DataContract]
    internal sealed class AuthorizationResult
    {
        [DataMember]
        public string id { get; set; }

        [DataMember]
        public string issued_at { get; set; }

        [DataMember]
        public string refresh_token { get; set; }

        [DataMember]
        public string instance_url { get; set; }

        [DataMember]
        public string signature { get; set; }

        [DataMember]
        public string access_token { get; set; }
    }

    [DataContract]
    internal sealed class AuthorizationError
    {
        [DataMember]
        public string error_description { get; set; }

        [DataMember]
        public string error { get; set; }
    }
}
