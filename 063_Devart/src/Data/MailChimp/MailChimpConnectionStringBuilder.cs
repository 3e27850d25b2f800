/*
 * Builds and parses connection strings for the MailChimp provider by extending a shared builder
 * with three settings: API key, merge fields detection behavior and API version. The static
 * constructor adds these settings to the base's keyword tables, giving each one slot index and
 * several accepted spellings. The base class resolves a keyword to its index and calls the GetAt,
 * SetAt and Reset overrides. Those overrides handle indexes 15 to 17 and pass every other index to
 * the base. The static converters turn strings or enum values into the enum types and reject
 * anything they don't recognise.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.ComponentModel;
using System.Collections;
using System.Data.Common;
using Devart.Common;
using MailChimp = Devart.Data.MailChimp;

namespace Devart.Data.MailChimp
{
  /// <summary>
  /// Provides a strongly typed base class for building connection strings. 
  /// </summary>
  [Obfuscation(Exclude = true, ApplyToMembers = true)]
  public class MailChimpConnectionStringBuilder : SqlShimConnectionStringBuilder
  {
    #region Inner types

    private static class Keywords
    {
      /// <summary>
      /// These indexes must match the slots filled in the static constructor. They come after the
      /// entries that AddCommonKeywords fills.
      /// </summary>
      public const int APIKey = 15;
      public const int MergeFieldsDetectionBehavior = 16;
      public const int APIVersion = 17;
    }

    #endregion

    #region Fields

    /// <summary>
    /// Matches the v2 default set in the instance constructor and in Reset.
    /// </summary>
    internal const APIVersion DefauleAPIVersion = MailChimp.APIVersion.v2;

    string apiKey;
    MergeFieldsDetectionBehavior mergeFieldsDetectionBehavior;
    APIVersion apiVersion;

    static readonly string[] validKeywords;
    static readonly Hashtable keywords;

    #endregion

    #region Ctor
    static MailChimpConnectionStringBuilder() {
      // Length 18 makes 17 the highest valid index, so adding another keyword means enlarging this
      // array.
      string[] _validKeywords = new string[18];
      Hashtable _keywords = Utils.CreateHashtable(true);

      AddCommonKeywords(_validKeywords, _keywords);

      // validKeywords holds one display name per slot, while the hashtable maps each accepted
      // alias, such as "APIKey" or "API Key", to that slot.
      _validKeywords[15] = "API Key";
      _keywords.Add("API Key", 15);
      _keywords.Add("APIKey", 15);

      _validKeywords[16] = "Merge Fields Detection Behavior";
      _keywords.Add("MergeFieldsDetectionBehavior", 16);
      _keywords.Add("MergeFields Detection Behavior", 16);
      _keywords.Add("Merge Fields Detection Behavior", 16);

      _validKeywords[17] = "API Version";
      _keywords.Add("API Version", 17);
      _keywords.Add("APIVersion", 17);

      // The static fields are assigned only after both tables are complete.
      keywords = _keywords;
      validKeywords = _validKeywords;
    }

    /// <summary>
    /// Instantiates a new instance of the MailChimpConnectionStringBuilder class using the supplied parameters.
    /// </summary>
    public MailChimpConnectionStringBuilder() : this(null) {
    }

    /// <summary>
    /// Instantiates a new instance of the MailChimpConnectionStringBuilder class using the supplied open parameters.
    /// </summary>
    public MailChimpConnectionStringBuilder(string connectionString) : base(validKeywords, keywords){

      // These defaults match the ones Reset restores and the DefaultValue attributes on the
      // properties.
      apiKey = "";
      mergeFieldsDetectionBehavior = MailChimp.MergeFieldsDetectionBehavior.JoinCommon;
      apiVersion = MailChimp.APIVersion.v2;

      // A null or empty string skips parsing and leaves the defaults above in place.
      if (connectionString != null && connectionString != "")
        ConnectionString = connectionString;

    }


    #endregion

    #region Properties

    [ResDescription("MailChimpConnectionString_APIKey")]
    [DisplayName("API Key")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Login")]
    [PasswordPropertyText(true)]
    public string APIKey {
      get { return apiKey; }
      set {
        // The value is recorded under the canonical keyword name before the field is updated.
        SetValue("API Key", value);
        apiKey = value;
      }
    }

    [ResDescription("MailChimpConnectionString_MergeFieldsDetectionBehavior")]
    [DisplayName("Merge Fields Detection Behavior")]
    [Category("Behavior")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(MailChimp.MergeFieldsDetectionBehavior.JoinCommon)]
    public MergeFieldsDetectionBehavior MergeFieldsDetectionBehavior {
      get { return mergeFieldsDetectionBehavior; }
      set {
        // The enum is passed as an int. ConvertToMergeFieldsDetectionBehavior accepts digit
        // strings as well as names, so either form can be read back.
        SetValue("Merge Fields Detection Behavior", (int)value);
        mergeFieldsDetectionBehavior = value;
      }
    }

    [ResDescription("MailChimpConnectionString_APIVersion")]
    [DisplayName("API Version")]
    [Category("Behavior")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(MailChimp.APIVersion.v2)]
    public APIVersion APIVersion {
      get { return apiVersion; }
      set {
        SetValue("API Version", (int)value);
        apiVersion = value;
      }
    }

    #endregion

    #region Protected methods

    /// <summary>
    /// Gets whether this <see cref="MailChimp.MailChimpConnectionStringBuilder"/> has equivalent contents as a supplied <see cref="Devart.Common.DbConnectionStringBuilder"/> object.
    /// </summary>
    public override bool EquivalentTo(Devart.Common.DbConnectionStringBuilder connectionStringBuilder, bool loginOnly) {
      // A builder of any other type is never equivalent.
      MailChimpConnectionStringBuilder msBuilder = connectionStringBuilder as MailChimpConnectionStringBuilder;
      if (msBuilder == null)
        return false;
      // For a login-only check, only the API keys are compared, using ordinal string equality.
      if (loginOnly)
        return APIKey == msBuilder.APIKey;

      return base.EquivalentTo(connectionStringBuilder);
    }

    /// <summary>
    /// The enum settings are returned as enum values, not strings.
    /// </summary>
    protected override object GetAt(int index) {
      switch (index) {
        case Keywords.APIKey:
          return APIKey;
        case Keywords.MergeFieldsDetectionBehavior:
          return MergeFieldsDetectionBehavior;
        case Keywords.APIVersion:
          return APIVersion;
        default:
          return base.GetAt(index);
      }
    }

    /// <summary>
    /// Values go through the property setters, so SetValue also runs for each assignment.
    /// </summary>
    protected override void SetAt(int index, string keyword, object value) {
      switch (index) {
        case Keywords.APIKey:
          APIKey = ConvertToString(value);
          break;
        case Keywords.MergeFieldsDetectionBehavior:
          MergeFieldsDetectionBehavior = ConvertToMergeFieldsDetectionBehavior(value);
          break;
        case Keywords.APIVersion:
          APIVersion = ConvertToAPIVersion(value);
          break;
        default:
          base.SetAt(index, keyword, value);
          break;
      }
    }

    /// <summary>
    /// Unlike SetAt, this writes the fields directly without calling SetValue.
    /// </summary>
    protected override void Reset(int index) {
      switch (index) {
        case Keywords.APIKey:
          apiKey = "";
          break;
        case Keywords.MergeFieldsDetectionBehavior:
          mergeFieldsDetectionBehavior = (MailChimp.MergeFieldsDetectionBehavior)MergeFieldsDetectionBehavior.JoinCommon;
          break;
        case Keywords.APIVersion:
          apiVersion = MailChimp.APIVersion.v2;
          break;
        default:
          base.Reset(index);
          break;
      }
    } 

    #endregion

    #region Static methods

    /// <summary>
    /// Any enum value other than the three named ones throws.
    /// </summary>
    internal static string MergeFieldsDetectionBehaviorToString(MergeFieldsDetectionBehavior value) {
      switch (value) {
        case MailChimp.MergeFieldsDetectionBehavior.None:
          return "None";
        case MailChimp.MergeFieldsDetectionBehavior.JoinCommon:
          return "JoinCommon";
        case MailChimp.MergeFieldsDetectionBehavior.JoinAll:
          return "JoinAll";
        default:
          throw new ArgumentException("Invalid MergeFieldsDetectionBehavior.");
      }
    }

    /// <summary>
    /// An enum value is returned as it is. Anything else is converted to a string and lowercased,
    /// so "JoinAll" becomes "joinall" and maps to JoinAll. An empty string maps to None, not to the
    /// JoinCommon default.
    /// </summary>
    internal static MergeFieldsDetectionBehavior ConvertToMergeFieldsDetectionBehavior(object value) {
      if (value is MergeFieldsDetectionBehavior)
        return (MergeFieldsDetectionBehavior)value;
      switch (ConvertToString(value).ToLowerInvariant()) {
        case "":
        case "0":
        case "none":
          return MailChimp.MergeFieldsDetectionBehavior.None;
        case "1":
        case "joincommon":
          return MailChimp.MergeFieldsDetectionBehavior.JoinCommon;
        case "2":
        case "joinall":
          return MailChimp.MergeFieldsDetectionBehavior.JoinAll;
        default:
          throw new ArgumentException("Invalid MergeFieldsDetectionBehavior.");
      }
    }

    internal static string APIVersionToString(APIVersion value) {
      switch (value) {
        case MailChimp.APIVersion.v2:
          return "v2";
        case MailChimp.APIVersion.v3:
          return "v3";
        default:
          throw new ArgumentException("Invalid APIVersion.");
      }
    }

    /// <summary>
    /// Matching ignores case, so "V3.0" becomes "v3.0" and maps to v3, while "4" throws.
    /// </summary>
    internal static APIVersion ConvertToAPIVersion(object value) {
      if (value is APIVersion)
        return (APIVersion)value;
      switch (ConvertToString(value).ToLowerInvariant()) {
        case "2":
        case "2.0":
        case "v2":
        case "v2.0":
        case "ver2":
        case "ver2.0":
          return MailChimp.APIVersion.v2;
        case "3":
        case "3.0":
        case "v3":
        case "v3.0":
        case "ver3":
        case "ver3.0":
          return MailChimp.APIVersion.v3;
        default:
          throw new ArgumentException("Invalid APIVersion.");
      }
    }
    #endregion
  }
}
