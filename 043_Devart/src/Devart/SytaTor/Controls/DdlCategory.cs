using System.Diagnostics.CodeAnalysis;
namespace Devart.SytaTor.Controls
{
    /// <summary>
    /// Bitwise combination of flags that defines what DDL categories a DDL generator should include intoi a generated script.
    /// </summary>
    [System.Flags]
    public enum DdlCategory
    {
        General = 1,
        Tables = 1 << 1,
        Partitions = 1 << 2,
        Users = 1 << 3,
        Data = 1 << 4,
        Global = 1 << 5,
        /// <summary>
        /// All is 15 and leaves out Data (16) and Global (32), which must be combined in
        /// explicitly.
        /// </summary>
        All = General | Tables | Partitions | Users
    }
}
