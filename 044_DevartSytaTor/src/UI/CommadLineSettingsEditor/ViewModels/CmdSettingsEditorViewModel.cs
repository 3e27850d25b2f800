/*
 * Backs the editor window: it keeps the command-line preview text in step with the model, counts
 * attribute rows, saves the text or the parameters through a save-file dialog, and validates the
 * preview. Validation finds each line that contains the default launcher, cuts out its switches
 * and passes them to the matching command-line provider. A thrown exception becomes the returned
 * message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Windows;
using Devart.SytaTor.UI.CommadLineSettingsEditor.ViewModels;
using Devart.SytaTor.UI;
using Devart.Shell;

namespace Devart.SytaTor.UI.CommadLineSettingsEditor.ViewModels
{
	public class CmdSettingsEditorViewModel : BaseViewModel
	{
		private CmdEditorBuilderModel model;
		private IList<CmdAttributeViewModel> attributesViewModel;
		private IList<CmdAttributeViewModel> generalAttributeViewModel;
		private string commandLineSettingsText;

		/// <summary>
		/// The preview text is taken from the model at construction and again after every model
		/// data change.
		/// </summary>
		public CmdSettingsEditorViewModel(CmdEditorBuilderModel model, IList<CmdAttributeViewModel> attributeViewModel, IList<CmdAttributeViewModel> generalAttributesViewModel)
		{
			this.model = model;
			this.model.ModelDataChanged += new EventHandler(model_ModelDataChanged);
			this.attributesViewModel = attributeViewModel;
			this.generalAttributeViewModel = generalAttributesViewModel;
			this.CommandLineSettingsText = model.GetCmdText();
		}
		public CmdEditorBuilderModel Model { get { return model; } }

		void model_ModelDataChanged(object sender, EventArgs e)
		{
			this.CommandLineSettingsText = this.model.GetCmdText();
		}
		/// <summary>
		/// Gets the count of all attributes in the AttributesViewMode
		/// </summary>
		public int AttributesCount
		{
			get
			{
				// Counts the top-level rows plus all their descendants; general attributes are not
				// included.
				if (AttributesViewModel != null)
				{  
					var count = AttributesViewModel.Count;
					foreach (var item in AttributesViewModel)
					{ count += item.ChildrenCount; }
					return count;
				}
				return 0;
			}
		}
		public string CommandLinePreviewTextBlockName		{
			get { return UISR.CmdEditorBuilder_PreviewTextBlockName; }
		}
		public string CommandLineSettingsText
		{
			get { return commandLineSettingsText; }
			set
			{
				this.commandLineSettingsText = value;
				OnPropertyChanged("CommandLineSettingsText");
			}
		}
		public IList<CmdAttributeViewModel> AttributesViewModel
		{
			get { return attributesViewModel; }
			set
			{
				attributesViewModel = value;
				OnPropertyChanged("AttributesViewModel");
			}
		}
		public IList<CmdAttributeViewModel> GeneralAttributesViewModel
		{
			get { return generalAttributeViewModel; }
			set
			{
				generalAttributeViewModel = value;
				OnPropertyChanged("GeneralAttributesViewModel");
			}
		}

		/// <summary>
		/// Return Value
		/// True - value in result is correct
		/// False - user cancel dialog
		/// </summary>
		public bool Save()
		{
			var result = true;
			object resultObject = null;
			// The chosen path comes back through resultObject and is used only when the dialog
			// returns true; the current preview text is written as it is.
			result = CmdSettingsEditorUtils.GetSaveFileDialogValue(out resultObject, null, new object[] { DbStringsRes.BatchFileFilter });
			if (result == true)
			{ model.SaveCommandLineToFile((string)resultObject, this.CommandLineSettingsText); }
			return result;
		}
		public bool SaveParameters()
		{
			var result = true;
			object resultObject = null;
			// Same flow with the XML filter, but here the model writes its parameters itself
			// rather than the preview text.
			result = CmdSettingsEditorUtils.GetSaveFileDialogValue(out resultObject, null, new object[] { DbStringsRes.XmlFileFilter });
			if (result == true)
			{ model.SaveCommandLineParametersToTextFile((string)resultObject); }
			return result;
		}

		/// <summary>
		/// Returns false with a message on the first exception, or when no line contains the
		/// launcher; otherwise it returns true with an empty message.
		/// </summary>
		public bool Validate(out string message)
		{
			int commandLineFoundCount = 0;
			try
			{
				var formatLauncer = BaseCommandLineGenerator.DefaultCommandLineLauncher.ToLower();

				// Both sides are lowercased, so the matching, the /quiet removal and the /argfile
				// check below all ignore case.
				var str = this.CommandLineSettingsText.ToLower();
				var arrayStr = str.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);


				for (int i = 0; i < arrayStr.Length; i++)
				{
					if (arrayStr[i].Contains(formatLauncer))
					{
						// With launcher x.com and the line x.com /export /quiet, index starts at
						// 5, moves past the space to the slash at 6, and Substring(5) minus /quiet
						// leaves " /export ". If no slash follows, only the last character is
						// taken.
						var index = arrayStr[i].IndexOf(formatLauncer) + formatLauncer.Length;
						while (index < arrayStr[i].Length && arrayStr[i][index] != '/') { index++; }

						var substr = arrayStr[i].Substring(index - 1).Replace("/quiet", "");

						ValidateEditorCommandLine(substr);


						commandLineFoundCount++;
					}
				}
			}
			catch (Exception e)
			{
				message = e.Message;
				return false;
			}
			if (commandLineFoundCount == 0)
			{
				message = UISR.CmdSettingsEditorForm_CommandLineNotFound;
				return false;
			}
			message = "";
			return true;
		}



		/// <summary>
		/// Parses with '/' for switches and ':' for values, passing the three listed names to the
		/// parser, and validates against the provider for the parsed argument. If no provider is
		/// found, the line passes unvalidated only when it starts with /argfile and contains a
		/// colon. Otherwise a CommandLineUsageException reports an unknown or invalid switch.
		/// </summary>
		void ValidateEditorCommandLine(string commandLine)
		{
			ICommandLineProvider provider = null;
			ICommandLineService cmdLineService = ServiceManager.GetService<ICommandLineService>();
			var cmdLine = new CommandLine('/', ':',new[] { "nosplash", "splash", "time" });

			cmdLine.Parse(commandLine);
			try { provider = cmdLineService.GetCommandLineProvider(cmdLine.Argument); }
			catch
			{
				if (!commandLine.TrimStart().StartsWith("/argfile", StringComparison.Ordinal))
				{ throw new CommandLineUsageException(String.Format(ErrorsRes.CmdLineUnknownSwitch, cmdLine.Argument)); }
				else if (commandLine.Split(':').Length < 2) { throw new CommandLineUsageException(String.Format(ErrorsRes.CmdLineInvalidSwitch, cmdLine.Argument)); }
			}

			if (provider != null) { provider.ValidateCommamdLine(cmdLine); }
		}

		/// <summary>
		/// Returns only the executable path that the parser finds in command.
		/// </summary>
		string TrimCLine(string command)
		{
			CommandLine comLine = new CommandLine('/', ':');
			comLine.Parse(command);
			return comLine.ExecutablePath;
		}
	}
}
