/*
 * Routes questions and notices to an optional IUserInteractionHandler taken from the service
 * container, and remembers the answers the user asks it to keep. Remembered answers are strings in
 * an in-memory dictionary. The static constructor fills that dictionary from a per-user registry
 * key, and SaveResponse writes each changed answer back to that key. GetValueOrAskUser checks the
 * store before asking, TellUser keys its remembered flag by the message's hash code, and AskUser
 * asks whenever a handler exists. The nested CertificateAcceptHandler replaces the process-wide
 * certificate validation callback for its lifetime and sends server certificates that fail
 * validation through GetValueOrAskUser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Devart.Shell;
using Microsoft.Win32;
using Devart.Shell.Common;

namespace Devart.SytaTor.VersionControl
{
    public static class UserInteractionHelper
    {
        /// <summary>
        /// Stays null when no handler is registered, and callers then fall back to their default
        /// values.
        /// </summary>
        private static IUserInteractionHandler handler;
        /// <summary>
        /// Set after the first lookup whether or not a handler was found, so the container is
        /// queried at most once.
        /// </summary>
        private static bool triedToResolve;
        /// <summary>
        /// Keys are question ids and values are Convert.ToString output; ReadResponsesFromRegistry
        /// replaces the whole dictionary.
        /// </summary>
        private static Dictionary<string, string> savedResponses = new Dictionary<string, string>();

        static UserInteractionHelper()
        {
            ReadResponsesFromRegistry();
        }

        private static IUserInteractionHandler Handler
        {
            get
            {
                if (!triedToResolve)
                {
                    if (ServiceManager.Container.IsRegistered<IUserInteractionHandler>())
                        handler = ServiceManager.Container.Resolve<IUserInteractionHandler>();
                    triedToResolve = true;
                }

                return handler;
            }
        }

        /// <summary>
        /// Built on every access from the shell's current-user registry root.
        /// </summary>
        private static string ResponsesRegistryRoot { get { return ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + @"VersionControl\Responses"; } }

        public static void SaveResponse(string questionId, object value)
        {
            // Answers are compared as text, so saving true twice writes to the registry only once.
            var valueStr = Convert.ToString(value);

            string oldValue;
            if (savedResponses.TryGetValue(questionId, out oldValue))
            {
                if (valueStr == oldValue)
                    return;
            }

            savedResponses[questionId] = valueStr;

            SaveResponseToRegistry(questionId, valueStr);
        }

        public static bool TryGetSavedResponse<T>(string questionId, out T response)
        {
            string value;
            var found = savedResponses.TryGetValue(questionId, out value);
            // The stored text is parsed back with Convert.ChangeType, so T must be able to read it
            // (for example bool from "True"); text that cannot be converted makes this throw
            // rather than return false.
            response = found ? (T)Convert.ChangeType(value, typeof(T)) : default(T);
            return found;
        }

        public static T GetValueOrAskUser<T>(string questionId, string question, T defaultValue)
        {
            var result = defaultValue;

            if (!TryGetSavedResponse(questionId, out result))
            {
                // Reset because TryGetSavedResponse sets the out value to default(T) on a miss,
                // which would otherwise replace the caller's default.
                result = defaultValue;
                if (Handler != null)
                {
                    var arg = new InteractionHandlerArgs<T>(question);
                    Handler.Ask(arg);
                    result = arg.Response;
                    
                    if (arg.Remember)
                    {
                        SaveResponse(questionId, result);
                    }
                }
            }

            return result;
        }

        public static void TellUser(string question, bool allowRemember)
        {
            bool remember;
            // Without allowRemember the message is always shown. With it, a remembered entry under
            // the message's hash code suppresses the message, and the stored value itself is never
            // inspected.
            if (!allowRemember || !TryGetSavedResponse<bool>(question.GetHashCode().ToString(), out remember))
            {
                if (Handler != null)
                {
                    var arg = new InteractionHandlerArgs<object>(question, GlossaryRes.OkButton, null, allowRemember, false);
                    Handler.Ask(arg);

                    if (allowRemember && arg.Remember)
                    {
                        SaveResponse(question.GetHashCode().ToString(), true);
                    }
                }
            }
        }

        public static T AskUser<T>(string question, string acceptText, string denyText, bool allowRemember, T defaultValue)
        {
            var result = defaultValue;
            if (Handler != null)
            {
                // This path never reads or writes saved responses, so the user's Remember choice
                // is not persisted here; with no handler, defaultValue is returned.
                var arg = new InteractionHandlerArgs<T>(question, acceptText, denyText, allowRemember, true);
                Handler.Ask(arg);
                
                result = arg.Response;
            }

            return result;
        }

        private static void SaveResponseToRegistry(string questionId, string value)
        {
            // CreateSubKey opens the key or creates it, so the first save also creates the key.
            using (var storage = Registry.CurrentUser.CreateSubKey(ResponsesRegistryRoot))
            {
                storage.SetValue(questionId, value, RegistryValueKind.String);
            }
        }

        private static void ReadResponsesFromRegistry()
        {
            try
            {
                using (var storage = Registry.CurrentUser.CreateSubKey(ResponsesRegistryRoot))
                {
                    // Loads every value under the key and casts each one to string, which matches
                    // the string values that SaveResponseToRegistry writes.
                    savedResponses = storage.GetValueNames().ToDictionary(key => key, key => (string)storage.GetValue(key));
                }
            }
            catch (KeyNotFoundException) { }
        }

        /// <summary>
        /// Meant for a using block: construction installs CheckCertificate as the global callback,
        /// and Dispose (or the finalizer, if Dispose is skipped) restores the callback captured at
        /// construction.
        /// </summary>
        public class CertificateAcceptHandler : IDisposable
        {
            private RemoteCertificateValidationCallback prevCallback;
            private bool? accepted;
            private X509Certificate decidedCertificate;

            public CertificateAcceptHandler()
            {
                // Nested instances restore the original callback correctly only when they are
                // disposed in the reverse order of their creation.
                this.prevCallback = ServicePointManager.ServerCertificateValidationCallback;
                ServicePointManager.ServerCertificateValidationCallback = CheckCertificate;
            }

            ~CertificateAcceptHandler()
            {
                Dispose();
            }

            public void Dispose()
            {
                ServicePointManager.ServerCertificateValidationCallback = this.prevCallback;
                GC.SuppressFinalize(this);
            }

            private bool CheckCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
            {
                // A decision is reused for the same certificate during this handler's
                // lifetime, so the user is asked at most once per certificate.
                if (accepted.HasValue && certificate != null && certificate.Equals(decidedCertificate))
                {
                    return accepted.Value;
                }

                // Certificates that pass normal validation are accepted without asking the user.
                if (sslPolicyErrors == SslPolicyErrors.None)
                    return true;

                // A missing certificate is rejected, because there is nothing to show or remember.
                if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNotAvailable) == SslPolicyErrors.RemoteCertificateNotAvailable)
                    return false;

                // The serial number keys the remembered answer, so a stored acceptance carries
                // over between sessions to any certificate with that serial. The default answer is
                // to reject.
                var questionId = "Accept:" + certificate.GetSerialNumberString();
                var message = string.Format(VersionControlSR.CertificateProblem, VersionControlUtils.GetCertificateString((X509Certificate2)certificate));
                accepted = UserInteractionHelper.GetValueOrAskUser(questionId, message, false);
                decidedCertificate = certificate;

                return accepted.Value;
            }
        }
    }
}
