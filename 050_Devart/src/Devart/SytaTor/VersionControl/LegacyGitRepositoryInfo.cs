using System;
using System.Globalization;

namespace Devart.SytaTor.VersionControl
{
    /// <summary>
    /// Represents a special object that collects information needed to work with GIT version control.
    /// </summary>
    public class LegacyGitRepositoryInfo : RepositoryInfoBase
    {
        private string serverUri;
        private SshInfo sshInfo;
        private HttpAuthenticationInfo httpInfo;
        /// <summary>
        /// Unlike SSH and HTTP details, the proxy settings can be replaced from outside, so the
        /// proxy may be null after construction.
        /// </summary>
        private ProxyInfo proxyInfo;

        private string userName;
        private string mail;

        private string branch;

        /// <summary>
        /// Creates a special object that collects information needed to connect to the GIT Version Control.
        /// </summary>
        public LegacyGitRepositoryInfo() {
            // SSH, HTTP and proxy settings start as non-null objects; SshInfo and HttpInfo have
            // private setters, so callers fill them in place rather than replace them.
            SshInfo = new SshInfo();
            HttpInfo = new HttpAuthenticationInfo();
            ProxyInfo = new ProxyInfo();
        }

        /// <summary>
        /// Gets the value indicating the type of version control.
        /// </summary>
        /// <value>Current type of version control.</value>
        public override VersionControlType VersionControl { get { return VersionControlType.Git; } }

        /// <summary>
        /// Gets or sets the URI of the GIT server.
        /// </summary>
        /// <value>URI of the GIT server.</value>
        public string ServerUri { get { return serverUri; } set { serverUri = value; } }
        /// <summary>
        /// Gets information about SSH authentication.
        /// </summary>
        public SshInfo SshInfo { get { return sshInfo; } private set { sshInfo = value; } }
        /// <summary>
        /// Gets information about HTTP authentication.
        /// </summary>
        public HttpAuthenticationInfo HttpInfo { get { return httpInfo; } private set { httpInfo = value; } }
        /// <summary>Gets or sets information about proxy.</summary>
        public ProxyInfo ProxyInfo { get { return proxyInfo; } set { proxyInfo = value; } }

        /// <summary>
        /// Gets or sets the UserName of the git commiter.
        /// </summary>
        public string UserName { get { return userName; } set { userName = value; } }
        /// <summary>
        /// Gets or sets the Mail of the git commiter.
        /// </summary>
        public string Mail { get { return mail; } set { mail = value; } }

        /// <summary>
        /// Gets or sets the git branch.
        /// </summary>
        public string Branch { get { return branch; } set { branch = value; } }

        /// <summary>
        /// Returns a String containing all the information received from the version control.
        /// </summary>
        /// <returns></returns>
        public override string ToString() {
            // Invariant culture keeps the text the same across locales. Each nested settings
            // object is written with its own ToString output, between the server address and the
            // user name.
            return base.ToString() + String.Format(CultureInfo.InvariantCulture,
              " Server URI={0}; {1} {2} {3} User name={4}; Mail={5}; Branch={6};",
              ServerUri, SshInfo, HttpInfo, ProxyInfo, UserName, Mail, Branch);
        }
    }
}
