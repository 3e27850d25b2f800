/*
 * Adds an Authenticate extension that fills an NGit transport command with credentials and
 * transport settings from a GitRepositoryInfo. It first works out the remote URL, then classifies
 * its protocol through GitClient.ExtractSecurityProtocol, and then picks the SSH or HTTP login and
 * password. A nested credentials provider answers username and password items itself, and it
 * passes yes/no and informational prompts to UserInteractionHelper. For SSH or HTTP remotes, a
 * callback adjusts each transport the command configures: a set SSH key file installs a JSch
 * session factory, and HTTP gets a client certificate and a timeout.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using NGit;
using NGit.Api;
using NGit.Errors;
using NGit.Transport;
using NGit.Util;
using NSch;
using Sharpen;
using CredentialItem = NGit.Transport.CredentialItem;
using Tracer = Devart.Shell.Common.Tracer;


namespace Devart.SytaTor.VersionControl.Internals
{
    using Repository = NGit.Repository;
    internal static class TransportCommandExtensions
    {
        /// <summary>
        /// Returns the same command cast to T, so the call can be chained on the concrete command
        /// type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static T Authenticate<T, R>(this TransportCommand<T, R> instance, GitRepositoryInfo gitInfo) where T : TransportCommand<T, R>
        {
            // These empty defaults remain for None, Invalid or any other type, so a provider is
            // still installed, with empty credentials.
            string login = "";
            string password = "";
            string remoteUrl = gitInfo.ServerUri;
            // Without ServerUri, the URL is read from repository config: branch.<current>.remote
            // names the remote, and remote.<name>.url gives its URL. The variable branchName holds
            // that remote name. If either key is unset, remoteUrl stays null.
            if (remoteUrl == null)
            {
                Repository repository = instance.GetRepository();
                string branchName = repository.GetConfig().GetString(ConfigConstants.CONFIG_BRANCH_SECTION, repository.GetBranch(), ConfigConstants.CONFIG_KEY_REMOTE);
                if (!string.IsNullOrEmpty(branchName))
                    remoteUrl = repository.GetConfig().GetString(ConfigConstants.CONFIG_REMOTE_SECTION, branchName, ConfigConstants.CONFIG_KEY_URL);
            }
            GitSecurityType type = GitClient.ExtractSecurityProtocol(remoteUrl);
            switch (type)
            {
                case GitSecurityType.Ssh:
                    // A null login or password is replaced by an empty string.
                    login = gitInfo.SshInfo.Login ?? "";
                    password = gitInfo.SshInfo.Password ?? "";
                    break;
                case GitSecurityType.Http:
                    login = gitInfo.HttpInfo.User ?? "";
                    password = gitInfo.HttpInfo.Password ?? "";
                    break;
            }
            instance.SetCredentialsProvider(new SytaTorCredentialsProvider(login, password));
            if (type == GitSecurityType.Ssh || type == GitSecurityType.Http)
                instance.SetTransportConfigCallback(new GitTransportConfigCallback(t =>
                {
                    // An SSH transport without a KeyFile falls through to the HTTP check, fails
                    // it, and keeps its default session factory.
                    if (t is SshTransport sshTransport && !string.IsNullOrEmpty(gitInfo.SshInfo.KeyFile))
                    {
                        // The factory keeps gitInfo and reads KeyFile and Passphrase only when
                        // JSch is created.
                        sshTransport.SetSshSessionFactory(new GitSshSessionFactory(gitInfo));
                    }
                    else if (t is TransportHttp httpTransport)
                    {
                        if (!string.IsNullOrEmpty(gitInfo.HttpInfo.ClientCertificate))
                            httpTransport.ClientCertificate = (X509Certificate)VersionControlUtils.RetrieveCertificate(gitInfo.HttpInfo.ClientCertificate, null);
                        // The timeout is set on every HTTP transport, whether or not a certificate
                        // was loaded.
                        httpTransport.SetTimeout(100);
                    }
                }));
            return (T)(object)instance;
        }


        private class SytaTorCredentialsProvider : UsernamePasswordCredentialsProvider
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public SytaTorCredentialsProvider(string username, string password) : base(username, password)
            {
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override bool IsInteractive()
            {
                return true;
            }

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override bool Supports(params CredentialItem[] items)
            {
                // YesNoType items are removed before asking the base class, because Get answers
                // them itself; left in, they could make the whole request unsupported.
                var supportedItems = new List<CredentialItem>();
                foreach (var item in items)
                {
                    if (!(item is CredentialItem.YesNoType))
                        supportedItems.Add(item);
                }
                return base.Supports(supportedItems.ToArray());
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override bool Get(URIish uri, params CredentialItem[] items)
            {
                var updatedItems = new List<CredentialItem>();
                foreach (var item in items)
                {
                    if (item is CredentialItem.YesNoType yesNoType)
                    {
                        // Each yes/no prompt is answered through UserInteractionHelper and is not
                        // passed to the base provider.
                        yesNoType.SetValue(UserInteractionHelper.GetValueOrAskUser(yesNoType.GetPromptText(),
                            yesNoType.GetPromptText(), true));
                    }
                    else if (item is CredentialItem.InformationalMessage message)
                    {
                        UserInteractionHelper.TellUser(message.GetPromptText(), false);
                    }
                    else
                    {
                        updatedItems.Add(item);
                    }
                }
                try
                {
                    // Only the remaining items, such as username and password, reach the base
                    // provider.
                    return base.Get(uri, updatedItems.ToArray());
                }
                catch (UnsupportedCredentialItem e)
                {
                    Tracer.WriteException(e);
                    // The original exception is traced but not attached, so callers see only this
                    // fixed message.
                    throw new RuntimeException("Unsupported credential item");
                }
            }
        }

        /// <summary>
        /// Adapts a delegate to NGit's TransportConfigCallback so that Authenticate can pass a
        /// lambda.
        /// </summary>
        private class GitTransportConfigCallback : TransportConfigCallback
        {
            private readonly Action<Transport> _callback;
            [MethodImpl(MethodImplOptions.NoInlining)]
            public GitTransportConfigCallback(Action<Transport> callback)
            {
                _callback = callback;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Configure(Transport transport)
            {
                _callback(transport);
            }
        }

        private class GitSshSessionFactory : JschConfigSessionFactory
        {
            private readonly GitRepositoryInfo _gitRepositoryInfo;
            [MethodImpl(MethodImplOptions.NoInlining)]
            public GitSshSessionFactory(GitRepositoryInfo gitInfo)
            {
                _gitRepositoryInfo = gitInfo;
            }

            /// <summary>
            /// Left empty, so no per-host session settings are changed.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            protected override void Configure(OpenSshConfig.Host hc, Session session)
            {
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            protected override JSch CreateDefaultJSch(FS fs)
            {
                JSch jSch = base.CreateDefaultJSch(fs);
                // Adds the configured key file and its passphrase as an identity on the JSch
                // instance built by the base class.
                jSch.AddIdentity(_gitRepositoryInfo.SshInfo.KeyFile, _gitRepositoryInfo.SshInfo.Passphrase);
                return jSch;
            }
        }
    }
}
