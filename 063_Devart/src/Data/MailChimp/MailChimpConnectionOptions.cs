/*
 * Parses and holds MailChimp connection settings. A static table maps alternate key spellings to
 * one canonical name and goes to the base parser; the constructor then reads the API key, merge
 * fields detection behavior and API version, falling back to an empty key, JoinCommon and v2. The
 * copy constructor serves Clone and the password-hiding string, and Equals and GetHashCode cover
 * all three fields.
 */
using System;
using System.Collections;
using Devart.Common;

namespace Devart.Data.MailChimp
{
  internal sealed class MailChimpConnectionOptions : SqlShimConnectionOptions
	{
    private static readonly Hashtable parseSynonyms;

    static MailChimpConnectionOptions()
		{
      parseSynonyms = Utils.CreateHashtable(true);

      AddCommonSynonyms(parseSynonyms);

      // Each entry maps a spelling to its canonical key, so "APIKey" and "api key" name the same
      // setting.
      parseSynonyms.Add("api key", "api key");
      parseSynonyms.Add("APIKey", "api key");
      parseSynonyms.Add("API Version", "API Version");
      parseSynonyms.Add("APIVersion", "API Version");
      parseSynonyms.Add("MergeFieldsDetectionBehavior", "Merge Fields Detection Behavior");
      parseSynonyms.Add("MergeFields Detection Behavior", "Merge Fields Detection Behavior");
      parseSynonyms.Add("Merge Fields Detection Behavior", "Merge Fields Detection Behavior");
		}

    private string apiKey;
    private MergeFieldsDetectionBehavior mergeFieldsDetectionBehavior;

    public MailChimpConnectionOptions(string connectionString)
      : base(connectionString, parseSynonyms)
    {
      // A connection string without an API key leaves it as an empty string.
      apiKey = ConvertValueToString("api key", "");

      // The default enum value is turned into text and parsed back through the builder, so a
      // missing key and an explicit default go down the same conversion.
      mergeFieldsDetectionBehavior = ConvertToMergeFieldsDetectionBehavior("Merge Fields Detection Behavior", MergeFieldsDetectionBehavior.JoinCommon);

      // With no version in the string, v2 is used, which makes the factory choose the MailChimpV2
      // service.
      apiVersion = ConvertToAPIVersion("API Version", APIVersion.v2);
		}

    public MailChimpConnectionOptions(MailChimpConnectionOptions from)
      : base(from)
    {
      apiKey = from.apiKey;
      mergeFieldsDetectionBehavior = from.mergeFieldsDetectionBehavior;
      apiVersion = from.apiVersion;
		}

    public override object Clone()
    {
      return new MailChimpConnectionOptions(this);
    }

    public string APIKey
    {
      get { return apiKey; }
    }

    public MergeFieldsDetectionBehavior MergeFieldsDetectionBehavior
    {
      get { return mergeFieldsDetectionBehavior; }
    }

    private APIVersion apiVersion;

    public APIVersion APIVersion
    {
      get { return apiVersion; }
    }

    #region Overrides

    public override bool Equals(object obj)
    {
      // Null or any other type compares unequal before any field is read.
      MailChimpConnectionOptions cmp = (obj as MailChimpConnectionOptions);
      if (cmp == null)
        return false;

      return
        base.Equals(obj) &&
        apiKey == cmp.apiKey &&
        mergeFieldsDetectionBehavior == cmp.mergeFieldsDetectionBehavior &&
        apiVersion == cmp.apiVersion;
    }

    public override string UsersConnectionString(bool hidePassword)
    {
      // When hiding and the password may not be kept, the "API Key" entry is removed from a copy,
      // so this instance keeps its key; otherwise the full string from base.ToString is returned.
      if (hidePassword && !HasPersistablePassword)
      {
        MailChimpConnectionOptions copy = new MailChimpConnectionOptions(this);
        return copy.RemoveParameter("API Key");
      }

      return base.ToString();
    }

    public override int GetHashCode()
    {
      // Combines by OR the hashes of everything Equals compares, so equal options always produce
      // equal hashes.
      return
        base.GetHashCode() |
        apiKey.GetHashCode() |
        mergeFieldsDetectionBehavior.GetHashCode() |
        apiVersion.GetHashCode();
    }

    #endregion

    #region Conversion methods

    private MergeFieldsDetectionBehavior ConvertToMergeFieldsDetectionBehavior(string keyName, MergeFieldsDetectionBehavior defaultValue)
    {
      // The key's text, or the default's text when absent, is parsed by the connection string
      // builder into the enum.
      return MailChimpConnectionStringBuilder.ConvertToMergeFieldsDetectionBehavior(ConvertValueToString(keyName, MailChimpConnectionStringBuilder.MergeFieldsDetectionBehaviorToString(defaultValue)));
    }

    private APIVersion ConvertToAPIVersion(string keyName, APIVersion defaultValue)
    {
      return MailChimpConnectionStringBuilder.ConvertToAPIVersion(ConvertValueToString(keyName, MailChimpConnectionStringBuilder.APIVersionToString(defaultValue)));
    }

    #endregion
  }
}
