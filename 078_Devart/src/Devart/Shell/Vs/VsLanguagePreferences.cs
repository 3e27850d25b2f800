/*
 * Mirrors the editor's per-language indent and tab settings into the program's own "Text" option
 * group. The copy happens once after base initialization and again whenever a preferences change
 * carries an entry for this language's GUID.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Devart.Shell.Vs
{
	#region VsLanguagePreferences :  LanguagePreferences
	/// <summary>
	/// Implementation of LanguagePreferences Class.
	/// </summary>
	/// <remarks>
	/// This class handles preferences of the coding such as indent size and tabs.
	///</remarks>
	internal class VsLanguagePreferences : LanguagePreferences
	{
		/// <summary>
		/// Kept so that change notifications for other languages can be ignored.
		/// </summary>
		private Guid languageServiceId;

		public VsLanguagePreferences(IServiceProvider serviceProvider, Guid langSvc, string langName)
			: base(serviceProvider, langSvc, langName)
		{
			languageServiceId = langSvc;
		}

		public override void Init()
		{
			// Base initialization runs first so IndentSize, TabSize and InsertTabs hold their
			// loaded values before they are copied.
			base.Init();
			UpdateTextOptions();
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "4", Justification = "Geneared code")]
		public override int OnUserPreferencesChanged2(VIEWPREFERENCES2[] viewPreferences, FRAMEPREFERENCES2[] framePreferences, LANGPREFERENCES2[] languagePreferences, FONTCOLORPREFERENCES2[] fontColorPreferences)
		{
			// Base handling runs before any copy, and its result is returned as is.
			int Result = base.OnUserPreferencesChanged2(viewPreferences, framePreferences, languagePreferences, fontColorPreferences);

			if (languagePreferences != null)
			{
				foreach (LANGPREFERENCES2 lp2 in languagePreferences)
				{
					if (lp2.guidLang == languageServiceId)
					{
						UpdateTextOptions();
						// One copy is enough, so the loop stops at the first matching entry.
						break;
					}
				}
			}

			return Result;
		}

		private void UpdateTextOptions()
		{
			IOptionGroup textGroup = ServiceManager.Options.GetOptionGroup("Text");
			textGroup.SetValue("IndentSize", IndentSize);
			textGroup.SetValue("TabSize", TabSize);
			// InsertTabs is stored under the option name KeepTabs.
			textGroup.SetValue("KeepTabs", InsertTabs);
		}
	}
	#endregion
}
