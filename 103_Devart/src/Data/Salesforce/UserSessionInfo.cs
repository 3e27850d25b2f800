/*
 * Holds facts about a logged-in user and organization behind internal setters, and converts them
 * to and from a flat string dictionary under "user."-prefixed keys. AddToDictionary writes all
 * nineteen values, turning the two flags and the seconds count into text; FromDictionary reads
 * them back and parses that text, so a dictionary filled by the first method rebuilds the same
 * values through the second. Both methods must spell keys identically, including the "ID" endings
 * of ProfileID, RoleID and UserID, which differ from the property names.
 */
using System.Collections.Generic;
namespace Devart.Data.Salesforce
{
  internal sealed class UserSessionInfo
  {
    private bool accessibilityMode;
    private string currencySymbol;
    private string organizationId;
    private bool organizationMultiCurrency;
    private string organizationName;
    private string organizationDefaultCurrencyIsoCode;
    private string profileId;
    private string roleId;
    private int sessionSecondsValid;
    private string userDefaultCurrencyIsoCode;
    private string userEmail;
    private string userFullName;
    private string userId;
    private string userLanguage;
    private string userLocale;
    private string userName;
    private string userTimeZone;
    private string userType;
    private string userUiSkin;
    /// <summary>
    /// The constructor is internal; within this file instances come only from FromDictionary, and
    /// every field stays null, false or zero until set.
    /// </summary>
    internal UserSessionInfo()
    {
    }
    public bool AccessibilityMode
    {
      get => this.accessibilityMode;
      internal set => this.accessibilityMode = value;
    }
    public string CurrencySymbol
    {
      get => this.currencySymbol;
      internal set => this.currencySymbol = value;
    }
    public string OrganizationId
    {
      get => this.organizationId;
      internal set => this.organizationId = value;
    }
    public bool OrganizationMultiCurrency
    {
      get => this.organizationMultiCurrency;
      internal set => this.organizationMultiCurrency = value;
    }
    public string OrganizationName
    {
      get => this.organizationName;
      internal set => this.organizationName = value;
    }
    public string OrganizationDefaultCurrencyIsoCode
    {
      get => this.organizationDefaultCurrencyIsoCode;
      internal set => this.organizationDefaultCurrencyIsoCode = value;
    }
    public string ProfileId
    {
      get => this.profileId;
      internal set => this.profileId = value;
    }
    public string RoleId
    {
      get => this.roleId;
      internal set => this.roleId = value;
    }
    /// <summary>
    /// Whole seconds as an int; it travels through the dictionary as decimal text, e.g. 7200
    /// becomes "7200" and int.Parse turns it back into 7200.
    /// </summary>
    public int SessionSecondsValid
    {
      get => this.sessionSecondsValid;
      internal set => this.sessionSecondsValid = value;
    }
    public string UserDefaultCurrencyIsoCode
    {
      get => this.userDefaultCurrencyIsoCode;
      internal set => this.userDefaultCurrencyIsoCode = value;
    }
    public string UserEmail
    {
      get => this.userEmail;
      internal set => this.userEmail = value;
    }
    public string UserFullName
    {
      get => this.userFullName;
      internal set => this.userFullName = value;
    }
    public string UserId
    {
      get => this.userId;
      internal set => this.userId = value;
    }
    public string UserLanguage
    {
      get => this.userLanguage;
      internal set => this.userLanguage = value;
    }
    public string UserLocale
    {
      get => this.userLocale;
      internal set => this.userLocale = value;
    }
    public string UserName
    {
      get => this.userName;
      internal set => this.userName = value;
    }
    public string UserTimeZone
    {
      get => this.userTimeZone;
      internal set => this.userTimeZone = value;
    }
    public string UserType
    {
      get => this.userType;
      internal set => this.userType = value;
    }
    public string UserUiSkin
    {
      get => this.userUiSkin;
      internal set => this.userUiSkin = value;
    }
    /// <summary>
    /// Uses the indexer, so entries already under these keys are overwritten rather than raising
    /// duplicate-key errors, and other keys in the dictionary are left alone. Null string
    /// properties are stored as null values. A null info throws on the first property read.
    /// </summary>
    internal static void AddToDictionary(
      UserSessionInfo info,
      Dictionary<string, string> values)
    {
      // bool.ToString yields "True" or "False", which bool.Parse in FromDictionary accepts.
      values["user.AccessibilityMode"] = info.AccessibilityMode.ToString();
      values["user.CurrencySymbol"] = info.CurrencySymbol;
      values["user.OrganizationDefaultCurrencyIsoCode"] = info.OrganizationDefaultCurrencyIsoCode;
      values["user.OrganizationId"] = info.OrganizationId;
      values["user.OrganizationMultiCurrency"] = info.OrganizationMultiCurrency.ToString();
      values["user.OrganizationName"] = info.OrganizationName;
      values["user.ProfileID"] = info.ProfileId;
      values["user.RoleID"] = info.RoleId;
      values["user.SessionSecondsValid"] = info.SessionSecondsValid.ToString();
      values["user.UserDefaultCurrencyIsoCode"] = info.UserDefaultCurrencyIsoCode;
      values["user.UserEmail"] = info.UserEmail;
      values["user.UserFullName"] = info.UserFullName;
      values["user.UserID"] = info.UserId;
      values["user.UserLanguage"] = info.UserLanguage;
      values["user.UserLocale"] = info.UserLocale;
      values["user.UserName"] = info.UserName;
      values["user.UserTimeZone"] = info.UserTimeZone;
      values["user.UserType"] = info.UserType;
      values["user.UserUiSkin"] = info.UserUiSkin;
    }
    /// <summary>
    /// Only the absence of user.UserID yields null; once that key exists the rest are assumed
    /// present, and any missing one throws KeyNotFoundException. A null or non-boolean
    /// AccessibilityMode or OrganizationMultiCurrency entry, or a null or non-numeric
    /// SessionSecondsValid entry, makes Parse throw, so a partly filled dictionary never returns a
    /// half-built object.
    /// </summary>
    internal static UserSessionInfo FromDictionary(
      Dictionary<string, string> values)
    {
      if (!values.ContainsKey("user.UserID"))
        return null;
      // Values are assigned through the internal setters; the three parsed entries are the only
      // ones whose text is checked.
      return new UserSessionInfo()
      {
        AccessibilityMode = bool.Parse(values["user.AccessibilityMode"]),
        CurrencySymbol = values["user.CurrencySymbol"],
        OrganizationDefaultCurrencyIsoCode = values["user.OrganizationDefaultCurrencyIsoCode"],
        OrganizationId = values["user.OrganizationId"],
        OrganizationMultiCurrency = bool.Parse(values["user.OrganizationMultiCurrency"]),
        OrganizationName = values["user.OrganizationName"],
        ProfileId = values["user.ProfileID"],
        RoleId = values["user.RoleID"],
        SessionSecondsValid = int.Parse(values["user.SessionSecondsValid"]),
        UserDefaultCurrencyIsoCode = values["user.UserDefaultCurrencyIsoCode"],
        UserEmail = values["user.UserEmail"],
        UserFullName = values["user.UserFullName"],
        UserId = values["user.UserID"],
        UserLanguage = values["user.UserLanguage"],
        UserLocale = values["user.UserLocale"],
        UserName = values["user.UserName"],
        UserTimeZone = values["user.UserTimeZone"],
        UserType = values["user.UserType"],
        UserUiSkin = values["user.UserUiSkin"]
      };
    }
  }
}
