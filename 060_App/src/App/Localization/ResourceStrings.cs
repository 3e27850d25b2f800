/*
 * Supplies text for an ITextProvider through one shared instance: most properties look strings up
 * in StringTable by id on every read, while the current text is fixed at construction and the
 * custom text is settable state.
 */
using f1MFmaXGkdCqKUlsZ1;
using JrFDpYIm4ELaYmQCdxc;
using rpEhboTzswC2qEbldCt;

namespace App.Localization
{
	internal class ResourceStrings : ITextProvider
	{
		/// <summary>
		/// Built once when the type initializes; the private constructor means no other instance
		/// exists.
		/// </summary>
		static ResourceStrings instance = new ResourceStrings();

		string customText;
		string currentText;

		/// <summary>
		/// Chooses between two table strings by IsExpress only here, so a later change to that flag
		/// leaves CurrentText as it was.
		/// </summary>
		private ResourceStrings()
		{
			if (LinqInsightPackage.Instance.IsExpress)
				currentText = StringTable.GetString(9326);
			else
				currentText = StringTable.GetString(9340);
		}

		public static ResourceStrings Instance
		{
			get
			{
				return instance;
			}
		}

		public string Title
		{
			get
			{
				return StringTable.GetString(3186);
			}
		}

		public string Subtitle
		{
			get
			{
				return StringTable.GetString(9360);
			}
		}

		public string CurrentText
		{
			get
			{
				return currentText;
			}
		}

		public string Footer
		{
			get
			{
				return StringTable.GetString(9402);
			}
		}

		public string CustomText
		{
			get
			{
				return customText;
			}
			set
			{
				customText = value;
			}
		}

		public string DisplayText
		{
			get
			{
				return CurrentText;
			}
		}

		public string HelpText
		{
			get
			{
				return StringTable.GetString(9422);
			}
		}

		public string ErrorText
		{
			get
			{
				return StringTable.GetString(9448);
			}
		}

		public string WarningText
		{
			get
			{
				return StringTable.GetString(9456);
			}
		}

		public string InfoText
		{
			get
			{
				return StringTable.GetString(9512);
			}
		}
	}
}
