/*
 * Identifies a setting by category, displayed type and optional extra type names. Equality and
 * hashing look only at Category. Empty is the default value, with every field null.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace RP
{
    [DebuggerDisplay("{Category} [{Type}]")]
    struct SettingType
    {
        public string Type;
        public string Category;
        public string[] AdditionalTypes;
        public static readonly SettingType Empty;
public SettingType(string category, string displayedType)
{
Type = displayedType;
Category = category;
AdditionalTypes = null;
}
public SettingType(string category, string displayedType, string[] additionalTypes) : this(category, displayedType)
{
AdditionalTypes = additionalTypes;
}
/// <summary>
/// Type and AdditionalTypes are ignored, so two values with the same category but different types
/// compare equal.
/// </summary>
public override bool Equals(object obj)
{
bool result = false;
if (obj != null)
{
SettingType settingType = (SettingType)obj;
result = (Category == settingType.Category);
}
return result;
}
public override int GetHashCode()
{
return Category == null ? 0 : Category.GetHashCode();
}
/// <summary>
/// Searches only AdditionalTypes, not Type, using an invariant-culture comparison. It returns false
/// when the array is null.
/// </summary>
public bool ContainsType(string type)
{
if (AdditionalTypes != null)
{
string[] array = AdditionalTypes;
foreach (string value in array)
{
if (string.Equals(type, value, StringComparison.InvariantCulture))
{
return true;
}
}
}
return false;
}
/// <summary>
/// True for a null or empty category, which includes Empty.
/// </summary>
public static bool IsEmpty(SettingType settingType)
{
return string.IsNullOrEmpty(settingType.Category);
}
    }
}
