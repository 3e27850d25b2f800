
/*
 * Defines six authentication modes with explicit values 0 to 5, plus three aliases reusing those
 * values.
 */
namespace Devart.SytaTor.VersionControl
{
    public enum TfsAuthenticationType
    {
        TfsBase = 0,
        TfsToken = 1,
        TfsWindows = 2,
        VsOnlineBase = 3,
        VsOnlineToken = 4,
        VsOnlineWeb = 5,
        /// <summary>
        /// The aliases share numbers with earlier members, so converting 2 to text may give either
        /// TfsWindows or CurrentWindowsUser.
        /// </summary>
        Basic = TfsBase,
        CurrentWindowsUser = TfsWindows,
        Vsts = VsOnlineWeb
    }
}
