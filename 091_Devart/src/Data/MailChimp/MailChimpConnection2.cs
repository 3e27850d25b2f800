/*
 * Extends the shared connection options with MailChimp-specific settings: an API key, a
 * merge-field detection behavior, an API version and a flag for using merge tags as field names. A
 * static key table maps the accepted spellings of these settings to canonical names, and every
 * instance parses against that table. The parsing constructor lets the base class parse and check
 * the common options first and then reads the MailChimp ones. Clone, Equals and GetHashCode
 * include the extra fields.
 */
using System;
using System.Collections;
using Devart.Data.Rest;
using Devart.Common;

namespace Devart.Data.MailChimp
{
  internal sealed class MailChimpConnection2 : ConnectionOptions
  {
    /// <summary>
    /// Built once in the static constructor and shared by all instances; each alias maps to the
    /// canonical name the constructor reads.
    /// </summary>
    static private readonly Hashtable keys;
    private string apiKey;
    private MergeFieldsDetectionBehavior mergeFieldsDetectionBehavior;
    private APIVersion apiVersion;
    private bool useMergeTagAsFieldName;

    /// <summary>
    /// Hashtable.Add throws on a duplicate alias, and an exception here makes the type unusable for
    /// the rest of the process.
    /// </summary>
    static MailChimpConnection2()
    {
      keys = ConnectionHelper.a(true);
      ConnectionOptions.RegisterKeywords(keys);

      keys.Add("api key", "api key");
      keys.Add("APIKey", "api key");
      keys.Add("API Version", "API Version");
      keys.Add("APIVersion", "API Version");
      keys.Add("MergeFieldsDetectionBehavior", "Merge Fields Detection Behavior");
      keys.Add("MergeFields Detection Behavior", "Merge Fields Detection Behavior");
      keys.Add("Merge Fields Detection Behavior", "Merge Fields Detection Behavior");
      keys.Add("Use Merge Tag As Field Name", "Use Merge Tag As Field Name");
      keys.Add("UseMergeTagAsFieldName", "Use Merge Tag As Field Name");
    }

    /// <summary>
    /// Constructs a new instance of the MailChimpConnection2 class.
    /// </summary>
    /// <param name="connectionstring">Connection string to parse</param>
    public MailChimpConnection2(string connectionstring) : base(connectionstring, keys)
    {
      // The base constructor has already parsed and checked the common options by the time these
      // lines run. The defaults here are an empty key, JoinCommon, v2 and false.
      apiKey = eik("api key", String.Empty);

      mergeFieldsDetectionBehavior = GetMergeFieldsDetectionBehavior("Merge Fields Detection Behavior", MergeFieldsDetectionBehavior.JoinCommon);
      apiVersion = GetAPIVersion("API Version", APIVersion.v2);
      useMergeTagAsFieldName = this.a("Use Merge Tag As Field Name", false);
    }

    /// <summary>
    /// Copies the MailChimp fields directly after the base copy, without parsing again.
    /// </summary>
    public MailChimpConnection2(MailChimpConnection2 source) : base(source)
    {
      apiKey = source.apiKey;
      mergeFieldsDetectionBehavior = source.mergeFieldsDetectionBehavior;
      apiVersion = source.apiVersion;
      useMergeTagAsFieldName = source.useMergeTagAsFieldName;
    }

    /// <summary>
    /// Copy constructor for ConnectionStringBuilder object cloning.
    /// </summary>
    /// <returns></returns>
    public override object Clone()
    {
      return new MailChimpConnection2(this);
    }

    #region Properties

    public string GetApiKey() { return apiKey; }

    public MergeFieldsDetectionBehavior GetMergeFieldsBehavior() { return mergeFieldsDetectionBehavior; }

    public APIVersion GetApiVersion() { return apiVersion; }

    public bool GetUseMergeTagAsFieldName() { return useMergeTagAsFieldName; }

    #endregion

    /// <summary>
    /// The API key is compared case-sensitively, unlike the case-insensitive proxy credentials in
    /// the base comparison.
    /// </summary>
    public override bool Equals(object obj)
    {
      MailChimpConnection2 connectionString = (obj as MailChimpConnection2);
      if (connectionString == null)
        return false;

      if (!base.Equals(obj) ||
        apiKey != connectionString.apiKey ||
        mergeFieldsDetectionBehavior != connectionString.mergeFieldsDetectionBehavior ||
        apiVersion != connectionString.apiVersion ||
        useMergeTagAsFieldName != connectionString.useMergeTagAsFieldName)
        return false;

      return true;
    }

    /// <summary>
    /// The calls are made on a copy, so whatever they change does not touch this instance. The
    /// result of the first call is discarded, and the return value of the second is returned. In
    /// every other case the base ToString result is returned.
    /// </summary>
    public override string ToSafeString(bool dbExpertMode)
    {
      if (dbExpertMode && !this.ao())
      {
        var connectionStringCopy = new MailChimpConnection2(this);
        connectionStringCopy.c(ProxyOptions.j);
        return connectionStringCopy.c("api key");
      }
      else
        return base.ToString();
    }

    /// <summary>
    /// The base hash and the four MailChimp field hashes are combined with OR.
    /// </summary>
    public override int GetHashCode()
    {
      return base.GetHashCode() |
      apiKey.GetHashCode() |
      mergeFieldsDetectionBehavior.GetHashCode() |
      apiVersion.GetHashCode() |
      useMergeTagAsFieldName.GetHashCode();
    }

    /// <summary>
    /// The default enum value is turned into its string form so it can act as the lookup default,
    /// and the string found is then converted back, so a missing key yields the default.
    /// </summary>
    private MergeFieldsDetectionBehavior GetMergeFieldsDetectionBehavior(string value, MergeFieldsDetectionBehavior defaultValue)
    {
      return MailChimpConnectionStringBuilder.ConvertToMergeFieldsDetectionBehavior(eik(value, MailChimpConnectionStringBuilder.MergeFieldsDetectionBehaviorToString(defaultValue)));
    }
    private APIVersion GetAPIVersion(string value, APIVersion defaultValue)
    {
      return MailChimpConnectionStringBuilder.ConvertToAPIVersion(eik(value, MailChimpConnectionStringBuilder.APIVersionToString(defaultValue)));
    }
  }
}
