/*
 * Supplies fixed display captions and a plugin identifier. Each string property returns a literal,
 * and PluginID returns a Guid that is parsed once into a static readonly field.
 */
using System;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor {
	internal static class Resources {
		public static string PluginCaption {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {
				return "PivotGrid";
			}
		}
		public static string FilterNodeDisplayText {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {
				return "PivotGrid";
			}
		}
		public static string ToolbarCaption {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {
				return "PivotGrid Toolbar";
			}
		}
		public static string ToolbarName {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {
				return "PivotGrid";
			}
		}
		public static Guid PluginID {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {
				return pluginID;
			}
		}
		/// <summary>
		/// Parsed once when the type is initialised and then shared by every PluginID read.
		/// </summary>
		private static readonly Guid pluginID = new Guid("{F17CDC7E-7393-4e84-ACF8-E36FE4DD43E7}");
	}
}
