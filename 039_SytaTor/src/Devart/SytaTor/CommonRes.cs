#pragma warning disable 1591

namespace Devart.SytaTor
{
	/// <summary>
	/// Generated strongly typed accessor. Each property looks up its own key in the embedded
	/// resource named "Devart.SytaTor.CommonRes" in this assembly, using the culture held in
	/// Culture.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
	internal class CommonRes {
		/// <summary>
		/// Cached manager, null until the first read of ResourceManager; every string property goes
		/// through that getter, so the first string read creates it.
		/// </summary>
		private static global::System.Resources.ResourceManager resourceMan;
		
		/// <summary>
		/// Culture override shared by all properties; while it is null, GetString falls back to the
		/// current thread's CurrentUICulture.
		/// </summary>
		private static global::System.Globalization.CultureInfo resourceCulture;
		
		/// <summary>
		/// Does nothing; every member is static.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal CommonRes() {
		}
		
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager {
			get {
				// There is no lock, so two threads reading at once can each build a manager. The
				// last assignment wins, and both look up the same resource, so later reads behave
				// the same either way.
				if (object.ReferenceEquals(resourceMan, null)) {
					// The base name must match the embedded resource's manifest name exactly. If
					// it does not, the first GetString call throws
					// MissingManifestResourceException instead of returning text.
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Devart.SytaTor.CommonRes", typeof(CommonRes).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture {
			get {
				return resourceCulture;
			}
			// The field is static, so the value applies to every later lookup in the program, not
			// only the caller's.
			set {
				resourceCulture = value;
			}
		}
		
		/// <summary>
		/// Each key string is the property's own name. GetString returns null when the resource
		/// file has no entry for that key.
		/// </summary>
		internal static string DatabaseDestinationControl_lbSchema_Text {
			get {
				return ResourceManager.GetString("DatabaseDestinationControl_lbSchema_Text", resourceCulture);
			}
		}
		
		internal static string DestinationChooseControl_lbType_Text {
			get {
				return ResourceManager.GetString("DestinationChooseControl_lbType_Text", resourceCulture);
			}
		}
		
		internal static string DestinationControl_btEdit_Text {
			get {
				return ResourceManager.GetString("DestinationControl_btEdit_Text", resourceCulture);
			}
		}
		
		internal static string DestinationControl_btNew_Text {
			get {
				return ResourceManager.GetString("DestinationControl_btNew_Text", resourceCulture);
			}
		}
		
		internal static string DestinationControl_lbConnection_Text {
			get {
				return ResourceManager.GetString("DestinationControl_lbConnection_Text", resourceCulture);
			}
		}
		
		internal static string DestinationControl_lbServerVersion_Text {
			get {
				return ResourceManager.GetString("DestinationControl_lbServerVersion_Text", resourceCulture);
			}
		}
		
		internal static string ProjectDestinationControl_lbInfo_Text {
			get {
				return ResourceManager.GetString("ProjectDestinationControl_lbInfo_Text", resourceCulture);
			}
		}
		
		internal static string ProjectDestinationControl_lbProject_Text {
			get {
				return ResourceManager.GetString("ProjectDestinationControl_lbProject_Text", resourceCulture);
			}
		}
		
		internal static string ScriptDestinationControl_btBrowse_Text {
			get {
				return ResourceManager.GetString("ScriptDestinationControl_btBrowse_Text", resourceCulture);
			}
		}
		
		internal static string ScriptDestinationControl_chkIncludeSubfolders_Text {
			get {
				return ResourceManager.GetString("ScriptDestinationControl_chkIncludeSubfolders_Text", resourceCulture);
			}
		}
		
		internal static string ScriptDestinationControl_gbDefaultSettings_Text {
			get {
				return ResourceManager.GetString("ScriptDestinationControl_gbDefaultSettings_Text", resourceCulture);
			}
		}
		
		internal static string ScriptDestinationControl_lbCollation_Text {
			get {
				return ResourceManager.GetString("ScriptDestinationControl_lbCollation_Text", resourceCulture);
			}
		}
		
		internal static string ScriptDestinationControl_lbFolder_Text {
			get {
				return ResourceManager.GetString("ScriptDestinationControl_lbFolder_Text", resourceCulture);
			}
		}
		
		internal static string ScriptDestinationControl_lbVersion_Text {
			get {
				return ResourceManager.GetString("ScriptDestinationControl_lbVersion_Text", resourceCulture);
			}
		}
		
		internal static string SnapshotDestinationControl_btBrowse_Text {
			get {
				return ResourceManager.GetString("SnapshotDestinationControl_btBrowse_Text", resourceCulture);
			}
		}
		
		internal static string SnapshotDestinationControl_btNew_Text {
			get {
				return ResourceManager.GetString("SnapshotDestinationControl_btNew_Text", resourceCulture);
			}
		}
		
		internal static string SnapshotDestinationControl_lbCreated_Text {
			get {
				return ResourceManager.GetString("SnapshotDestinationControl_lbCreated_Text", resourceCulture);
			}
		}
		
		internal static string SnapshotDestinationControl_lbDatabase_Text {
			get {
				return ResourceManager.GetString("SnapshotDestinationControl_lbDatabase_Text", resourceCulture);
			}
		}
		
		internal static string SnapshotDestinationControl_lbServer_Text {
			get {
				return ResourceManager.GetString("SnapshotDestinationControl_lbServer_Text", resourceCulture);
			}
		}
		
		internal static string SnapshotDestinationControl_lbServerVersion_Text {
			get {
				return ResourceManager.GetString("SnapshotDestinationControl_lbServerVersion_Text", resourceCulture);
			}
		}
		
		internal static string SnapshotDestinationControl_lbSnapshot_Text {
			get {
				return ResourceManager.GetString("SnapshotDestinationControl_lbSnapshot_Text", resourceCulture);
			}
		}
		
		internal static string SourceTargetControl_btCopySourceToTarget_Text {
			get {
				return ResourceManager.GetString("SourceTargetControl_btCopySourceToTarget_Text", resourceCulture);
			}
		}
		
		internal static string SourceTargetControl_btCopyTargetToSource_Text {
			get {
				return ResourceManager.GetString("SourceTargetControl_btCopyTargetToSource_Text", resourceCulture);
			}
		}
		
		internal static string TableDestinationControl_rbNewTable_Text {
			get {
				return ResourceManager.GetString("TableDestinationControl_rbNewTable_Text", resourceCulture);
			}
		}
		
		internal static string TableDestinationControl_rbTable_Text {
			get {
				return ResourceManager.GetString("TableDestinationControl_rbTable_Text", resourceCulture);
			}
		}
		
		/// <summary>
		/// This is the last accessor and follows the same pattern. A new string needs both a
		/// resource entry and a property whose key string matches it exactly.
		/// </summary>
		internal static string TableDestinationControl_waitControl_Text {
			get {
				return ResourceManager.GetString("TableDestinationControl_waitControl_Text", resourceCulture);
			}
		}
	}
}

#pragma warning restore 1591
