/// <summary>
/// Declares a four-member enum with explicit values 0 to 3 and a class of string flag names whose
/// values equal their field names. default(ValueKind) is 0, which is Zero. A cast from an int
/// outside 0 to 3 succeeds and yields an unnamed value, so Enum.IsDefined is needed to reject it.
/// </summary>
internal enum ValueKind
{
    Zero = 0,

    One = 1,

    Two = 2,

    Three = 3,
}

/// <summary>
/// StartsWith("IsColumn") returns four values: IsColumnAllowed, IsColumnList, IsColumnTarget and
/// IsColumnsOwner.
/// </summary>
internal static class SqlCompletionFlags
{
    public const string ValidateTableVariable = "ValidateTableVariable";
    public const string IsColumnAllowed = "IsColumnAllowed";
    public const string IsColumnList = "IsColumnList";
    public const string IsColumnTarget = "IsColumnTarget";
    public const string IsInsertStatement = "IsInsertStatement";
    public const string IsColumnsOwner = "IsColumnsOwner";
    public const string AutoParenthesesSuppressed = "AutoParenthesesSuppressed";
    public const string AnalyzeReference = "AnalyzeReference";
    public const string CorrelatedLocalOwners = "CorrelatedLocalOwners";
    public const string ParameterInfoAllowed = "ParameterInfoAllowed";
    public const string DeclarationExpected = "DeclarationExpected";
    public const string AllowedSmartTag = "AllowedSmartTag";
    public const string NeedSortItems = "NeedSortItems";
    public const string MultiPartIdentifierProhibited = "MultiPartIdentifierProhibited";
    public const string Supported = "Supported";
    public const string SupportsParametersAsMembers = "SupportsParametersAsMembers";
    public const string SupportsClauseComplete = "SupportsClauseComplete";
}
