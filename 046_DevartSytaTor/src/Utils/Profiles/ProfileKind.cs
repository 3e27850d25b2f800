/*
 * Enumerates two profile kinds, User and BuiltIn, plus aliases sharing their values.
 */
namespace Devart.SytaTor.Utils.Profiles
{
    public enum ProfileKind
    {
        User,
        BuiltIn,
        /// <summary>
        /// Aliases equal User, so switch cases on both fail to compile.
        /// </summary>
        UserDefined = User,
        UserProfile = User,
        Devart = BuiltIn,
        DefaultProfile = BuiltIn,
    }
}
