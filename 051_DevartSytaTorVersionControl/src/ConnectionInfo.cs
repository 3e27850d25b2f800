/*
 * Holds credential and connection settings for repositories and renders each as
 * semicolon-separated Key=Value; text through ToString, with derived types appending their own
 * pairs to the base text. The save flags for password and passphrase always read as true.
 */
namespace Devart.SytaTor.VersionControl
{
    using System.Globalization;

    public class AuthenticationInfo
    {
        public string User { get; set; }

        public string Password { get; set; }

        public bool SavePassword
        {
            get
            {
                return true;
            }

            set
            {
            }
        }

        /// <summary>
        /// Formatted with the invariant culture, so the boolean prints as True; a null User prints
        /// as an empty value.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                CultureInfo.InvariantCulture,
                "Auth User={0}; Auth Save Password={1};",
                User,
                this.SavePassword);
        }
    }

    public class HttpAuthenticationInfo : AuthenticationInfo
    {
        public string ClientCertificate { get; set; }

        public override string ToString()
        {
            // Appends to the base text, so the result starts with the user and save-password
            // pairs; a null certificate is written as an empty value.
            return base.ToString() + string.Format(" Auth ClientCertificate={0};", ClientCertificate ?? "");
        }
    }

    public class MercurialRepositoryInfo : RepositoryInfoBase
    {
        public override VersionControlType VersionControl => VersionControlType.Mercurial;

        public string ServerUri { get; set; }

        public override string ToString()
        {
            // Adds the server URI after whatever text the base type produces.
            return base.ToString() + string.Format(CultureInfo.InvariantCulture, " Server URI={0};", ServerUri);
        }
    }

    public class SshInfo
    {
        public string KeyFile { get; set; }

        public string Passphrase { get; set; }

        public bool SavePassphrase
        {
            get
            {
                return true;
            }

            set
            {
            }
        }

        public string Login { get; set; }

        public string Password { get; set; }

        public bool SavePassword
        {
            get
            {
                return true;
            }

            set
            {
            }
        }

        /// <summary>
        /// Both save flags are fixed at true by their getters, so they always appear as True here.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                CultureInfo.InvariantCulture,
                "SSH Key file={0}; SSH Save passphrase={1}; SSH Login={2}; SSH Save password={3};",
                KeyFile,
                SavePassphrase,
                Login,
                SavePassword);
        }
    }
}
