/*
 * Serves localized strings for the add-in's command labels, tooltips, menu names and settings
 * captions through static read-only properties. Each property passes a fixed key to one shared
 * ResourceManager, which is created on first use and bound to the resource set named after this
 * class's full name in this class's assembly. Lookups use the culture stored through Culture.
 * While that stays null, ResourceManager.GetString uses the calling thread's CurrentUICulture, so
 * setting Culture changes every later lookup at once.
 */
using System.Text;
using System.Resources;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

using Devart.Shell.Resources;

namespace Devart.SytaTor.SqlServer {
	/// <summary>
	/// A strongly-typed resource class, for looking up localized strings, etc.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCode()]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
	public class ZalbeLiaAddinSR {

		/// <summary>
		/// Stays null until the first read of ResourceManager and is reused by every lookup after
		/// that.
		/// </summary>
		private static global::System.Resources.ResourceManager resourceMan;

		/// <summary>
		/// Null by default, so each GetString call resolves against the calling thread's
		/// CurrentUICulture.
		/// </summary>
		private static global::System.Globalization.CultureInfo resourceCulture;

		/// <summary>
		/// Only code in this assembly can construct the class, and no member needs an instance
		/// because all of them are static.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal ZalbeLiaAddinSR() {
		}
		
		/// <summary>
		/// Returns the cached ResourceManager instance used by this class.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Resources.ResourceManager ResourceManager {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {
				// Concurrent first calls may each build a manager. Whichever one is stored last
				// serves later lookups, and both read the same resource set.
				if (object.ReferenceEquals(resourceMan, null)) {
					// The base name must match the qualified name of the embedded resources. If no
					// matching set and no neutral fallback exist, the first GetString call throws
					// MissingManifestResourceException.
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Devart.SytaTor.SqlServer.ZalbeLiaAddinSR", typeof(ZalbeLiaAddinSR).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}
		
		/// <summary>
		/// Overrides the current thread's CurrentUICulture property for all
		/// resource lookups using this strongly typed resource class.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Globalization.CultureInfo Culture {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {
				return resourceCulture;
			}
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set {
				// Because the field is static, a non-null value applies to lookups from every
				// thread. Setting null returns to per-thread CurrentUICulture.
				resourceCulture = value;
			}
		}

		/// <summary>
		/// A key that is absent from the chosen culture and all its fallbacks yields null rather
		/// than an exception, so callers may receive null from any of these properties.
		/// </summary>
		public static string ExecuteCurrentStatementCmdText {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {
				return ResourceManager.GetString("ExecuteCurrentStatementCmdText", resourceCulture);
			}
		}

		public static string ExecuteCurrentStatementTooltip {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {
				return ResourceManager.GetString("ExecuteCurrentStatementTooltip", resourceCulture);
			}
		}

		/// <summary>
		/// The label and the tooltip come from separate keys, so a translation can supply one and
		/// let the other fall back to the neutral culture.
		/// </summary>
		public static string GetMoreToolsCmdText {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {
				return ResourceManager.GetString("GetMoreToolsCmdText", resourceCulture);
			}
		}

		public static string GetMoreToolsTooltip {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {
				return ResourceManager.GetString("GetMoreToolsTooltip", resourceCulture);
			}
		}

		public static string HelpCmdText {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {
				return ResourceManager.GetString("HelpCmdText", resourceCulture);
			}
		}

		/// <summary>
		/// This key is spelled ToolTip with a capital T, unlike the Tooltip keys nearby. Keys are
		/// matched case-sensitively unless ResourceManager.IgnoreCase is set.
		/// </summary>
		public static string HelpCmdToolTip {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {
				return ResourceManager.GetString("HelpCmdToolTip", resourceCulture);
			}
		}

		/// <summary>
		/// This key is separate from HelpCmdText, so the menu entry and the command can carry
		/// different texts.
		/// </summary>
		public static string HelpMenuCmdText {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {
				return ResourceManager.GetString("HelpMenuCmdText", resourceCulture);
			}
		}

		public static string LeaveFeedbackCmdText {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {
				return ResourceManager.GetString("LeaveFeedbackCmdText", resourceCulture);
			}
		}

		public static string LeaveFeedbackTooltip {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {
				return ResourceManager.GetString("LeaveFeedbackTooltip", resourceCulture);
			}
		}

		/// <summary>
		/// Every property performs a fresh lookup on each read and keeps no copy of the string, so
		/// a Culture change takes effect on the next access.
		/// </summary>
		public static string MainZalbeLiaMenu_DisplayName {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {
				return ResourceManager.GetString("MainZalbeLiaMenu_DisplayName", resourceCulture);
			}
		}

		public static string OutlineWindow {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {
				return ResourceManager.GetString("OutlineWindow", resourceCulture);
			}
		}

		/// <summary>
		/// This key has no CmdText or Tooltip suffix, and no tooltip counterpart exists for it in
		/// this class.
		/// </summary>
		public static string SendToDevartButton {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {
				return ResourceManager.GetString("SendToDevartButton", resourceCulture);
			}
		}

		public static string ShowSuggestionsCmdText {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {
				return ResourceManager.GetString("ShowSuggestionsCmdText", resourceCulture);
			}
		}

		/// <summary>
		/// CmdTooltip is a third suffix spelling, next to Tooltip and ToolTip. A key must be
		/// spelled exactly as in the resource set.
		/// </summary>
		public static string ShowSuggestionsCmdTooltip {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {
				return ResourceManager.GetString("ShowSuggestionsCmdTooltip", resourceCulture);
			}
		}

		public static string SuggestFeatureCmdText {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {
				return ResourceManager.GetString("SuggestFeatureCmdText", resourceCulture);
			}
		}

		public static string SuggestFeatureTooltip {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {
				return ResourceManager.GetString("SuggestFeatureTooltip", resourceCulture);
			}
		}

		/// <summary>
		/// This entry is read on each access under the same culture rule as the others.
		/// </summary>
		public static string TraceBar_DisplayName {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {
				return ResourceManager.GetString("TraceBar_DisplayName", resourceCulture);
			}
		}

		/// <summary>
		/// The Common and General settings pages each have a caption key and a description key,
		/// giving four separate lookups in all.
		/// </summary>
		public static string UserSettings_CommonCaption {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {
				return ResourceManager.GetString("UserSettings_CommonCaption", resourceCulture);
			}
		}

		public static string UserSettings_CommonDescription {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {
				return ResourceManager.GetString("UserSettings_CommonDescription", resourceCulture);
			}
		}

		public static string UserSettings_GeneralCaption {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {
				return ResourceManager.GetString("UserSettings_GeneralCaption", resourceCulture);
			}
		}

		public static string UserSettings_GeneralDescription {
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {
				return ResourceManager.GetString("UserSettings_GeneralDescription", resourceCulture);
			}
		}
	}
}
