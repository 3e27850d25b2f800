using System;
using System.Security;

using Devart.Shell.Common.Utils;
using Microsoft.Win32;

namespace C8g0 {
	/// <summary>
	/// Represents a <b>base</b> implementation of the <c>OptionsService</c> for the Visual Studio Shell.
	/// </summary>
	internal partial class M8XL : f8dr, Devart.Shell.ICacheable, Devart.Shell.IUserSettings {
		#region ICacheable Members

		/// <summary>
		/// <para>Initializes an <c>OptionsService</c> object with data from a stream.</para>
		/// </summary>
		/// <param name="stream">Source stream.</param>
		public void LoadFromCache(System.IO.Stream stream) {
			// The cached tree replaces whatever root category is held, so pages built earlier by
			// PreparePages are not merged with it.
			this.SetRootCategory(d8XV.s8Xi(stream));
		}

		/// <summary>
		/// <para>Saves <c>OptionsService</c> settings to a stream.</para>
		/// </summary>
		/// <param name="stream">Destination stream.</param>
		public void SaveToCache(System.IO.Stream stream) {
			// Building pages first guarantees a root category exists, so the save below never runs
			// on a null root.
			PreparePages();
			// Pruning before writing keeps categories with no pages out of the cache.
			RemoveEmptyCategories(this.M8X5());
			this.M8X5().Save(stream);
		}

		/// <summary>
		/// <para>Discards loaded data in the cache.</para>
		/// </summary>
		public void DiscardLoadedData() {
			if (this.M8X5() != null) {
				// Only the children are cleared; the root object stays, and pagesPrepared stays
				// true, so PreparePages will not rebuild them.
				this.M8X5().L8XT().Clear();
			}
		}

		#endregion

		#region IUserSettings Members

		/// <summary>
		/// <para>Exports user settings.</para>
		/// </summary>
		/// <param name="category">Category name.</param>
		/// <param name="writer">Xml writer.</param>
		public void ExportSettings(string category, System.Xml.XmlTextWriter writer) {
			// An unknown category name is reported as an argument error rather than exporting
			// nothing.
			Devart.Shell.IOptionGroup group = this.GetOptionGroup(category) ?? throw new System.ArgumentException(string.Format("Invalid argument \"{0}\" in method \"{1}\".", (object)category, (object)"ExportSettings"), nameof(category));
			group.Save(writer);
		}

		/// <summary>
		/// <para>Imports user settings.</para>
		/// </summary>
		/// <param name="category">Category name.</param>
		/// <param name="reader">Xml reader.</param>
		public void ImportSettings(string category, System.Xml.XmlTextReader reader) {
			Devart.Shell.IOptionGroup group = this.GetOptionGroup(category) ?? throw new System.ArgumentException(string.Format("Invalid argument \"{0}\" in method \"{1}\".", (object)category, (object)"ImportSettings"), nameof(category));
			bool processed = false;
			// A "General" element wraps the group data; an empty one is skipped and the reader is
			// then handed to the group as it stands.
			if (reader.Name == "General") {
				if (!reader.IsEmptyElement) {
					reader.ReadStartElement();
					group.Load(reader);
					processed = true;
					reader.ReadEndElement();
				} else {
					reader.Skip();
				}
			}
			// A "Specific" section is always skipped and never loaded.
			if (reader.Name == "Specific") {
				reader.Skip();
			}
			// Input without a non-empty "General" wrapper is passed to the group directly from the
			// current reader position.
			if (!processed) {
				group.Load(reader);
			}

			// Writing to the registry right after the load keeps the stored copy in step with the
			// imported values.
			this.ResaveGroup(category);
		}

		/// <summary>
		/// <para>Resets all settings to their default value.</para>
		/// </summary>
		/// <param name="category">Category name.</param>
		public void ResetSettings(string category) {
			Devart.Shell.IOptionGroup group = this.GetOptionGroup(category) ?? throw new System.ArgumentException(string.Format("Invalid argument \"{0}\" in method \"{1}\".", (object)category, (object)"ResetSettings"), nameof(category));
			group.SetDefaults();
			this.ResaveGroup(category);
		}

		#endregion
	}
}
