/*
 * Asks the user questions through an IUserInteractionHandler, if one is registered, and remembers
 * chosen answers per question id, both in memory and under the current user's registry. The static
 * constructor loads all stored answers once, and SaveResponse writes only when a value changes.
 * With no handler registered nothing is shown, and callers get their default value. The nested
 * CertificateAcceptHandler installs its own server certificate check for as long as it lives and
 * sends certificate problems through the same saved-answer path.
 */
using Devart.Shell;
using Devart.Shell.Integration;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Devart.SytaTor.VersionControl {
	public static class UserInteractionHelper {

		static UserInteractionHelper() {
			LoadSavedResponses();
		}

		/// <summary>
		/// Resolution is tried only once. If nothing is registered at that moment, null is kept,
		/// and a later registration is not picked up.
		/// </summary>
		static IUserInteractionHandler UserInteractionHandler {
			get {
				if (!resolved) {
					if (ServiceManager.Container.IsRegistered<IUserInteractionHandler>())
						handler = ServiceManager.Container.Resolve<IUserInteractionHandler>();
					resolved = true;
				}
				return handler;
			}
		}

		static bool resolved;
		static IUserInteractionHandler handler;
		/// <summary>
		/// Maps question ids to the text form of each answer. LoadSavedResponses replaces the whole
		/// dictionary.
		/// </summary>
		static Dictionary<string, string> responses = new Dictionary<string, string>();

		static string RegistryKeyName => ServiceManager.Shell.GetRegistryRoot() + @"VersionControl\Responses";

		/// <summary>
		/// Example: saving true for an id already holding "True" does nothing, while saving false
		/// updates both the dictionary and the registry value.
		/// </summary>
		public static void SaveResponse(string questionId, object value) {
			string newValue = Convert.ToString(value);
			if (responses.TryGetValue(questionId, out var oldValue) && newValue == oldValue)
				return;
			responses[questionId] = newValue;
			WriteSavedResponse(questionId, newValue);
		}

		/// <summary>
		/// Stored text goes through Convert.ChangeType, so T must be convertible from a string;
		/// "True" yields true for bool. A missing id returns false with default(T).
		/// </summary>
		public static bool TryGetSavedResponse<T>(string questionId, out T response) {
			bool b = responses.TryGetValue(questionId, out string rawResponse);
			response = b ? (T)Convert.ChangeType(rawResponse, typeof(T)) : default(T);
			return b;
		}

		/// <summary>
		/// Uses the saved answer first. Otherwise, when a handler exists, the Response cast to T
		/// replaces defaultValue, and it is stored only if the user chose to remember it.
		/// </summary>
		public static T GetValueOrAskUser<T>(string questionId, string question, T defaultValue) {
			T value;
			if (!TryGetSavedResponse(questionId, out value)) {
				value = defaultValue;
				if (UserInteractionHandler != null) {
					var args = new InteractionHandlerArgs<T>(question);
					UserInteractionHandler.Ask(args);
					value = (T)args.Response;
					if (args.Remember)
						SaveResponse(questionId, value);
				}
			}
			return value;
		}

		/// <summary>
		/// Shows a message with only an OK button. When remembering is allowed, the question text's
		/// hash code serves as the id, and only the presence of a saved value matters, not the
		/// value itself.
		/// </summary>
		public static void TellUser(string question, bool allowRemember) {
			bool ignore;
			if (!allowRemember || !TryGetSavedResponse(question.GetHashCode().ToString(), out ignore)) {
				if (UserInteractionHandler != null) {
					var args = new InteractionHandlerArgs<object>(question, GlossaryRes.OkButton, null, allowRemember, false);
					UserInteractionHandler.Ask(args);
					if (allowRemember && args.Remember)
						SaveResponse(question.GetHashCode().ToString(), true);
				}
			}
		}

		/// <summary>
		/// Always asks when a handler exists. This method neither reads nor writes saved responses,
		/// even when allowRemember is set.
		/// </summary>
		public static T AskUser<T>(string question, string acceptText, string denyText, bool allowRemember, T defaultValue) {
			var value = defaultValue;
			if (UserInteractionHandler != null) {
				var args = new InteractionHandlerArgs<T>(question, acceptText, denyText, allowRemember, true);
				UserInteractionHandler.Ask(args);
				value = (T)args.Response;
			}
			return value;
		}

		static void WriteSavedResponse(string key, string value) {
			using (var registryKey = Registry.CurrentUser.CreateSubKey(RegistryKeyName)) {
				registryKey.SetValue(key, value, RegistryValueKind.String);
			}
		}

		/// <summary>
		/// Static field initializers run before this, so on KeyNotFoundException the empty
		/// dictionary stays in place.
		/// </summary>
		static void LoadSavedResponses() {
			try {
				using (var registryKey = Registry.CurrentUser.CreateSubKey(RegistryKeyName)) {
					responses = registryKey.GetValueNames().ToDictionary(key => key, key => (string)registryKey.GetValue(key));
				}
			}
			catch (System.Collections.Generic.KeyNotFoundException) {
			}
		}
	
		/// <summary>
		/// Use this in a using block. Construction stores the process-wide ServicePointManager
		/// callback, and Dispose puts it back, so overlapping handlers must be disposed in reverse
		/// order of creation. Once an answer is cached, every later validation during this
		/// handler's lifetime returns it, even for certificates with no errors.
		/// </summary>
		public class CertificateAcceptHandler : IDisposable {
			private RemoteCertificateValidationCallback callback;
			private bool? SavedResponse = null;

			public CertificateAcceptHandler() {
				callback = ServicePointManager.ServerCertificateValidationCallback;
				ServicePointManager.ServerCertificateValidationCallback = ValidateServerCertificate;
			}

			~CertificateAcceptHandler() {
				this.Dispose();
			}

			public void Dispose() {
				ServicePointManager.ServerCertificateValidationCallback = callback;
				GC.SuppressFinalize(this);
			}

			/// <summary>
			/// Checks run in this order: a cached answer wins, a certificate without errors is
			/// accepted, a missing certificate is refused, and only then is the user asked. The id
			/// "Accept:" plus the serial number lets a remembered answer apply to the same
			/// certificate on later runs.
			/// </summary>
			bool ValidateServerCertificate(object sender, X509Certificate requestCertificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) {
				if (SavedResponse != null)
					return SavedResponse.Value;
				if (sslPolicyErrors == SslPolicyErrors.None)
					return true;
				if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNotAvailable) == SslPolicyErrors.RemoteCertificateNotAvailable)
					return false;
				string key = "Accept:" + requestCertificate.GetSerialNumberString();
				string question = String.Format(VersionControlSR.CertificateProblem, 
					VersionControlUtils.GetCertificateString((X509Certificate2)requestCertificate));
				return (bool)(SavedResponse = UserInteractionHelper.GetValueOrAskUser(key, question, false));
			}
		}
	}

}
