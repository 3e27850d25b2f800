/*
 * Turns a Marketo connection string into typed settings. A static table maps each accepted option
 * name to one canonical name, the base ConnectionOptions parses the string against that table, and
 * the constructor then pulls each of the six values out by canonical name. Equals and GetHashCode
 * both add the same six values on top of the base comparison and hash.
 */
using System;
using System.Collections;
using System.Data.Common;
using Devart.Common;

namespace Devart.Data.Marketo
{
	internal sealed class MarketoConnectionOptions : ConnectionOptions
	{
    /// <summary>
    /// The Label constants are canonical names, each with a Key constant as its alias. DomainKey,
    /// LimitWindowKey, LimitCountKey and UseBulkExtractKey are canonical themselves.
    /// </summary>
    internal const string ClientIdLabel = "Client Id";
    internal const string ClientIdKey = "ClientId";
    internal const string ClientSecretLabel = "Client secret";
    internal const string ClientSecretKey = "ClientSecret";
    internal const string DomainKey = "Domain";
    internal const string LimitWindowKey = "LimitWindow";
    internal const string LimitCountKey = "LimitCount";
    internal const string UseBulkExtractKey = "UseBulkExtract";

		/// <summary>
		/// Shared by every instance and filled once in the static constructor. For the entries
		/// added here, keys are accepted names and values are the canonical names they resolve to.
		/// </summary>
		private static readonly Hashtable s_ConnectionOptionsByName;

    private string clientId;
    private string clientSecret;
    private string domain;
    private int limitWindow;
    private int limitCount;
    private bool useBulkExtract;

    [System.Runtime.CompilerServices.SpecialName]
    public string get_ClientId() => clientId;

    [System.Runtime.CompilerServices.SpecialName]
    private void set_ClientId(string value) => clientId = value;

    [System.Runtime.CompilerServices.SpecialName]
    public string get_ClientSecret() => clientSecret;

    [System.Runtime.CompilerServices.SpecialName]
    private void set_ClientSecret(string value) => clientSecret = value;

    [System.Runtime.CompilerServices.SpecialName]
    public string get_Domain() => domain;

    [System.Runtime.CompilerServices.SpecialName]
    private void set_Domain(string value) => domain = value;

    [System.Runtime.CompilerServices.SpecialName]
    public int get_LimitWindow() => limitWindow;

    [System.Runtime.CompilerServices.SpecialName]
    private void set_LimitWindow(int value) => limitWindow = value;

    [System.Runtime.CompilerServices.SpecialName]
    public int get_LimitCount() => limitCount;

    [System.Runtime.CompilerServices.SpecialName]
    private void set_LimitCount(int value) => limitCount = value;

    [System.Runtime.CompilerServices.SpecialName]
    public bool get_UseBulkExtract() => useBulkExtract;

    [System.Runtime.CompilerServices.SpecialName]
    private void set_UseBulkExtract(bool value) => useBulkExtract = value;

    static MarketoConnectionOptions()
		{
			s_ConnectionOptionsByName = ConnectionHelper.a(true);

      // Base keywords go in first. Hashtable.Add throws ArgumentException on a key already
      // present, so none of the names below may repeat one of them.
      ConnectionOptions.RegisterKeywords(s_ConnectionOptionsByName);

      s_ConnectionOptionsByName.Add(ClientIdLabel, ClientIdLabel);
      s_ConnectionOptionsByName.Add(ClientIdKey, ClientIdLabel);
      s_ConnectionOptionsByName.Add(ClientSecretLabel, ClientSecretLabel);
      s_ConnectionOptionsByName.Add(ClientSecretKey, ClientSecretLabel);
      s_ConnectionOptionsByName.Add(DomainKey, DomainKey);
      s_ConnectionOptionsByName.Add(LimitWindowKey, LimitWindowKey);
      s_ConnectionOptionsByName.Add(LimitCountKey, LimitCountKey);
      s_ConnectionOptionsByName.Add(UseBulkExtractKey, UseBulkExtractKey);
      // A second alias with spaces, so both "UseBulkExtract" and "Use Bulk Extract" resolve to
      // UseBulkExtractKey.
      s_ConnectionOptionsByName.Add("Use Bulk Extract", UseBulkExtractKey);
    }

    public MarketoConnectionOptions(string connectionString)
      : base(connectionString, s_ConnectionOptionsByName)
    {
      // Lookups pass the canonical names, never the aliases.
      clientId = eik(ClientIdLabel, string.Empty);
      clientSecret = eik(ClientSecretLabel, string.Empty);
      domain = eik(DomainKey, string.Empty);
      limitWindow = a(LimitWindowKey, 20);
      limitCount = a(LimitCountKey, 100);
      useBulkExtract = a(UseBulkExtractKey, false);
		}

    /// <summary>
    /// Copies every parsed value. Clone and ToSafeString rely on this.
    /// </summary>
    public MarketoConnectionOptions(MarketoConnectionOptions options)
      : base(options)
    {
      clientId = options.get_ClientId();
      clientSecret = options.get_ClientSecret();
      domain = options.get_Domain();
      limitWindow = options.get_LimitWindow();
      limitCount = options.get_LimitCount();
      useBulkExtract = options.get_UseBulkExtract();
		}

		public override object Clone() => new MarketoConnectionOptions(this);

    public override bool Equals(object obj)
		{
      MarketoConnectionOptions opt = obj as MarketoConnectionOptions;
			// obj must be this sealed type and pass base.Equals, and all six values must match;
			// the strings compare by ordinal value.
			return opt != null && 
        base.Equals(obj) &&
				get_ClientId() == opt.get_ClientId() && 
        get_ClientSecret() == opt.get_ClientSecret() && 
        get_Domain() == opt.get_Domain() &&
				get_UseBulkExtract() == opt.get_UseBulkExtract() &&
        get_LimitWindow() == opt.get_LimitWindow() &&
        get_LimitCount() == opt.get_LimitCount();
		}

		public override string ToSafeString(bool hidePassword)
		{
			// With hidePassword set and ao() false, c is called on a copy for "password" and both
			// credential labels, and the last call's result is returned; otherwise base.ToString()
			// is returned.
			if (hidePassword && !ao())
			{
        var opt = new MarketoConnectionOptions(this);
				opt.c("password");
        opt.c(ClientIdLabel);
        return opt.c(ClientSecretLabel);
			}
			else
				return base.ToString();
		}

		public override int GetHashCode()
		{
			// XORs the base hash with the same six values Equals compares, so instances equal
			// there hash alike as long as the base pair agrees. The limits go in as raw ints, e.g.
			// 20 ^ 100 = 112, and swapping the two limit values gives the same hash.
			return base.GetHashCode() ^ 
        get_ClientId().GetHashCode() ^ 
        get_ClientSecret().GetHashCode() ^ 
        get_Domain().GetHashCode() ^
				get_UseBulkExtract().GetHashCode() ^
        get_LimitWindow() ^
        get_LimitCount();
		}
	}
}
