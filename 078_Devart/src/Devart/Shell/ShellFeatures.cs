/*
 * Holds the switches that turn shell features on or off, plus two optional host callbacks and a
 * default editor font size. Each one is a plain read/write property over its own backing field.
 * The constructor sets every default, and nothing here checks a value or reacts when one changes.
 * The class implements IShellFeatures, so other code can read these settings through that
 * interface.
 */
using System;

namespace Devart.Shell
{
	public class ShellFeatures: IShellFeatures
	{
		/// <summary>
		/// The constructor assigns through the properties rather than the fields. A new instance
		/// therefore starts with the nine main features enabled and then takes the inner defaults
		/// set below.
		/// </summary>
		public ShellFeatures()
		{
			SettingsManagment = true;
			DocumentOutline = true;
			ErrorList = true;
			OutputWindow = true;
			ProjectSupport = true;
			FindReplace = true;
			PropertyBrowser = true;
			Shortcuts = true;
			OptionsWindow = true;
			#region Inner ShellFeatures initialization
			// Among the inner defaults, duplicate monikers, the save-dialog filter behaviour,
			// forced taskbar display, hidden-text search, block indent, SMTP options and document
			// categories start off. Font and colour lists, text editor options, the indent size
			// option and the trial check start on.
			EnableDuplicateMonikers = false;
			AdvancedFontsColorsList = true;
			AdvancedTextEditorOptions = true;
			IndentSizeOption = true;
			EnableSaveDialogFilterVSBehaviour = false;
			CheckTrialOnFirstDocumentActivation = true;
			ForceShowAtTaskBar = false;
			// Both handlers start null and stay null unless the host assigns a delegate. One
			// handler receives an array of file paths and the other receives an IProductInfo.
			AppDropFilesHandler = null;
			AppAboutFormHandler = null;
			SearchHiddenTextByDefault = false;
			// The default is 10 points. The setter stores any float as given, so zero or negative
			// sizes are not rejected here.
			DefaultFontSize = 10;
			BlockIndentStyleAsDefault = false;
			SmtpOptions = false;
			DocumentCategories = false;
			#endregion
		}

		private bool _settingsManagment;
		public bool SettingsManagment
		{
			get { return _settingsManagment; }
			set { _settingsManagment = value; }
		}

		private bool _documentOutline;
		public bool DocumentOutline
		{
			get { return _documentOutline; }
			set { _documentOutline = value; }
		}

		private bool _errorList;
		public bool ErrorList
		{
			get { return _errorList; }
			set { _errorList = value; }
		}

		private bool _outputWindow;
		public bool OutputWindow
		{
			get { return _outputWindow; }
			set { _outputWindow = value; }
		}

		/// <summary>
		/// This property is declared among the main switches, but it is defaulted in the inner
		/// region to false, unlike its neighbours.
		/// </summary>
		private bool _documentCategories;
		public bool DocumentCategories
		{
			get { return _documentCategories; }
			set { _documentCategories = value; }
		}

		private bool _projectSupport;
		public bool ProjectSupport
		{
			get { return _projectSupport; }
			set { _projectSupport = value; }
		}

		private bool _findReplace;
		public bool FindReplace
		{
			get { return _findReplace; }
			set { _findReplace = value; }
		}

		private bool _propertyBrowser;
		public bool PropertyBrowser
		{
			get { return _propertyBrowser; }
			set { _propertyBrowser = value; }
		}

		private bool _shortcuts;
		public bool Shortcuts
		{
			get { return _shortcuts; }
			set { _shortcuts = value; }
		}

		private bool _optionsWindow;
		public bool OptionsWindow
		{
			get { return _optionsWindow; }
			set { _optionsWindow = value; }
		}

		private bool _enableDuplicateMonikers;
		public bool EnableDuplicateMonikers
		{
			get { return _enableDuplicateMonikers; }
			set { _enableDuplicateMonikers = value; }
		}

		private bool _advancedFontsColorsList;
		public bool AdvancedFontsColorsList
		{
			get { return _advancedFontsColorsList; }
			set { _advancedFontsColorsList = value; }
		}

		private bool _advancedTextEditorOptions;
		public bool AdvancedTextEditorOptions
		{
			get { return _advancedTextEditorOptions; }
			set { _advancedTextEditorOptions = value; }
		}

		private bool _indentSizeOption;
		public bool IndentSizeOption
		{
			get { return _indentSizeOption; }
			set { _indentSizeOption = value; }
		}

		private bool _enableSaveDialogFilterVSBehaviour;
		public bool EnableSaveDialogFilterVSBehaviour
		{
			get { return _enableSaveDialogFilterVSBehaviour; }
			set { _enableSaveDialogFilterVSBehaviour = value; }
		}

		private bool _checkTrialOnFirstDocumentActivation;
		public bool CheckTrialOnFirstDocumentActivation
		{
			get { return _checkTrialOnFirstDocumentActivation; }
			set { _checkTrialOnFirstDocumentActivation = value; }
		}

		private bool _forceShowAtTaskBar;
		public bool ForceShowAtTaskBar
		{
			get { return _forceShowAtTaskBar; }
			set { _forceShowAtTaskBar = value; }
		}

		/// <summary>
		/// The setter accepts any delegate, including null, which clears a previously assigned
		/// handler.
		/// </summary>
		private Action<string[]> _appDropFilesHandler;
		public Action<string[]> AppDropFilesHandler
		{
			get { return _appDropFilesHandler; }
			set { _appDropFilesHandler = value; }
		}

		private Action<IProductInfo> _appAboutFormHandler;
		public Action<IProductInfo> AppAboutFormHandler
		{
			get { return _appAboutFormHandler; }
			set { _appAboutFormHandler = value; }
		}

		private bool _searchHiddenTextByDefault;
		public bool SearchHiddenTextByDefault
		{
			get { return _searchHiddenTextByDefault; }
			set { _searchHiddenTextByDefault = value; }
		}

		private float _defaultFontSize;
		public float DefaultFontSize
		{
			get { return _defaultFontSize; }
			set { _defaultFontSize = value; }
		}

		private bool _blockIndentStyleAsDefault;
		public bool BlockIndentStyleAsDefault
		{
			get { return _blockIndentStyleAsDefault; }
			set { _blockIndentStyleAsDefault = value; }
		}

		/// <summary>
		/// The backing field is named _showSmtpOptions, while the public property is SmtpOptions.
		/// </summary>
		private bool _showSmtpOptions;
		public bool SmtpOptions
		{
			get { return _showSmtpOptions; }
			set { _showSmtpOptions = value; }
		}
	}
}
