/*
 * Exposes localized error and warning message strings, each read by name from the embedded
 * resource set "Devart.Shell.ErrorsRes" in the same assembly. Every string property goes through
 * the shared ResourceManager, which is created on first use, and passes the shared Culture value.
 * Setting Culture once therefore changes the language of all later lookups from any caller. No
 * call order is required: a lookup made before Culture is set uses the ResourceManager's default
 * culture handling. Message text is not stored in fields of this class but requested from the
 * manager on each read.
 */
namespace Devart.Shell { using System;

	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0"), global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	public partial class ErrorsRes {
		
		/// <summary>
		/// Stays null until the ResourceManager getter first runs, and is then reused for every
		/// lookup.
		/// </summary>
		private static global::System.Resources.ResourceManager resourceMan;
		/// <summary>
		/// Passed as the culture argument to each GetString call. While it is null, ResourceManager
		/// uses the current thread's UI culture.
		/// </summary>
		private static global::System.Globalization.CultureInfo resourceCulture;
		
		/// <summary>
		/// The internal constructor keeps code outside the assembly from creating instances. All
		/// members are static, so an instance would hold no state anyway.
		/// </summary>
		internal ErrorsRes() { }
		
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Resources.ResourceManager ResourceManager {
			get {
				// The manager is built only on first access. The base name must match the
				// namespace-qualified name of the resources embedded in this assembly, or later
				// GetString calls cannot find the resource set.
				if (object.ReferenceEquals(resourceMan, null)) {
					// Passing this class's assembly makes lookups, including satellite assemblies
					// for other cultures, resolve relative to the assembly that contains
					// ErrorsRes.
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Devart.Shell.ErrorsRes", typeof(ErrorsRes).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Globalization.CultureInfo Culture {
			get {
				return resourceCulture;
			}
			// The field is static, so an assignment here affects every later lookup made by any
			// caller. The value is stored as given, and null restores the thread UI culture
			// behaviour.
			set {
				resourceCulture = value;
			}
		}

		/// <summary>
		/// Each message property passes its own name as the resource key, so the key in the
		/// resource file must keep the same spelling. For example, AccessDenied asks for
		/// "AccessDenied" under resourceCulture. If that culture has no entry, ResourceManager
		/// falls back through parent cultures to the neutral resources, and it returns null when
		/// the key is absent everywhere.
		/// </summary>
		public static string AccessDenied {
			get {
				return ResourceManager.GetString("AccessDenied", resourceCulture);
			}
		}

		public static string AppStartupFailed {
			get {
				return ResourceManager.GetString("AppStartupFailed", resourceCulture);
			}
		}

		public static string CannotOpenEditor {
			get {
				return ResourceManager.GetString("CannotOpenEditor", resourceCulture);
			}
		}

		/// <summary>
		/// Both command-line messages are separate keys, so each one needs its own entry in every
		/// localized resource file.
		/// </summary>
		public static string CmdLineInvalidSwitch {
			get {
				return ResourceManager.GetString("CmdLineInvalidSwitch", resourceCulture);
			}
		}

		public static string CmdLineUnknownSwitch {
			get {
				return ResourceManager.GetString("CmdLineUnknownSwitch", resourceCulture);
			}
		}

		public static string ConflictingFileModifications {
			get {
				return ResourceManager.GetString("ConflictingFileModifications", resourceCulture);
			}
		}

		public static string DebugSessionExists {
			get {
				return ResourceManager.GetString("DebugSessionExists", resourceCulture);
			}
		}

		public static string DocumentationNotAvailable {
			get {
				return ResourceManager.GetString("DocumentationNotAvailable", resourceCulture);
			}
		}

		public static string DocumentLoadNotSupported {
			get {
				return ResourceManager.GetString("DocumentLoadNotSupported", resourceCulture);
			}
		}

		public static string EditorInvalidValue {
			get {
				return ResourceManager.GetString("EditorInvalidValue", resourceCulture);
			}
		}

		public static string EditorIsReadOnly {
			get {
				return ResourceManager.GetString("EditorIsReadOnly", resourceCulture);
			}
		}

		public static string EmptyConnectionString {
			get {
				return ResourceManager.GetString("EmptyConnectionString", resourceCulture);
			}
		}

		public static string EmptyDirectory {
			get {
				return ResourceManager.GetString("EmptyDirectory", resourceCulture);
			}
		}

		public static string EmptyFileName {
			get {
				return ResourceManager.GetString("EmptyFileName", resourceCulture);
			}
		}

		public static string EntryMissing {
			get {
				return ResourceManager.GetString("EntryMissing", resourceCulture);
			}
		}

		public static string ErrorGeneral {
			get {
				return ResourceManager.GetString("ErrorGeneral", resourceCulture);
			}
		}

		public static string ErrorWhileWorkingWithFile {
			get {
				return ResourceManager.GetString("ErrorWhileWorkingWithFile", resourceCulture);
			}
		}

		public static string ExecutableNotFound {
			get {
				return ResourceManager.GetString("ExecutableNotFound", resourceCulture);
			}
		}

		public static string FileAlreadyExists {
			get {
				return ResourceManager.GetString("FileAlreadyExists", resourceCulture);
			}
		}

		public static string FileNameHasInvalidCharacters {
			get {
				return ResourceManager.GetString("FileNameHasInvalidCharacters", resourceCulture);
			}
		}

		public static string FileNotExists {
			get {
				return ResourceManager.GetString("FileNotExists", resourceCulture);
			}
		}

		public static string FileSizeTooLarge {
			get {
				return ResourceManager.GetString("FileSizeTooLarge", resourceCulture);
			}
		}

		public static string FolderNotExists {
			get {
				return ResourceManager.GetString("FolderNotExists", resourceCulture);
			}
		}

		public static string GridSymbolsNotSpecified {
			get {
				return ResourceManager.GetString("GridSymbolsNotSpecified", resourceCulture);
			}
		}

		public static string HelpTopicNotFound {
			get {
				return ResourceManager.GetString("HelpTopicNotFound", resourceCulture);
			}
		}

		public static string HierarchyIncorrectUsage {
			get {
				return ResourceManager.GetString("HierarchyIncorrectUsage", resourceCulture);
			}
		}

		public static string IncorrectBooleanFormat {
			get {
				return ResourceManager.GetString("IncorrectBooleanFormat", resourceCulture);
			}
		}

		public static string InvalidFileName {
			get {
				return ResourceManager.GetString("InvalidFileName", resourceCulture);
			}
		}

		public static string InvalidFolderName {
			get {
				return ResourceManager.GetString("InvalidFolderName", resourceCulture);
			}
		}

		public static string InvalidOutputPath {
			get {
				return ResourceManager.GetString("InvalidOutputPath", resourceCulture);
			}
		}

		public static string InvalidRegex {
			get {
				return ResourceManager.GetString("InvalidRegex", resourceCulture);
			}
		}

		public static string InvalidTemplate {
			get {
				return ResourceManager.GetString("InvalidTemplate", resourceCulture);
			}
		}

		public static string InvalidValue {
			get {
				return ResourceManager.GetString("InvalidValue", resourceCulture);
			}
		}

		public static string NoProgramAssociated {
			get {
				return ResourceManager.GetString("NoProgramAssociated", resourceCulture);
			}
		}

		public static string OutOfMemoryMessage {
			get {
				return ResourceManager.GetString("OutOfMemoryMessage", resourceCulture);
			}
		}

		public static string SmtpOptionsNotSet {
			get {
				return ResourceManager.GetString("SmtpOptionsNotSet", resourceCulture);
			}
		}

		/// <summary>
		/// The key includes the underscore exactly as written, because ResourceManager matches
		/// names case-sensitively by default.
		/// </summary>
		public static string Startup_UnknownError {
			get {
				return ResourceManager.GetString("Startup_UnknownError", resourceCulture);
			}
		}

		public static string TemplateNotExists {
			get {
				return ResourceManager.GetString("TemplateNotExists", resourceCulture);
			}
		}

		public static string TemplateNotLoaded {
			get {
				return ResourceManager.GetString("TemplateNotLoaded", resourceCulture);
			}
		}

		/// <summary>
		/// Returns the raw stored text, and no formatting or substitution is applied here.
		/// </summary>
		public static string WarningText {
			get {
				return ResourceManager.GetString("WarningText", resourceCulture);
			}
		}
	}
}
