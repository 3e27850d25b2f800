/*
 * Connects the transfer wizard's stored error-handling settings to the shared error options page.
 * Each state load first fetches the wizard's ErrorHandlingInfo. LoadOptions then copies the
 * handling type, log flag and log path onto the page, and SaveOptions writes them back.
 */
using System;
using System.Windows.Forms;
using VcsSafeFiles = System.IO;

using Devart.Shell;
using Devart.SytaTor.UI;
using Devart.SytaTor.Wizards;
using Devart.Shell.Common;

namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
	public class TransferErrorOptionsPage : ErrorOptionsPage
	{
		private ErrorHandlingInfo errorHandlingInfo;
		private TransferWizard transferWizard;
		private void InitializeComponent()
		{
		}

		public TransferErrorOptionsPage(IWizard wizard)
			: base(wizard)
		{
			InitializeComponent();
			this.transferWizard = (TransferWizard)wizard;
		}

		/// <summary>
		/// The getter returns false no matter what value the setter passes to the base page.
		/// </summary>
		protected override bool CanContinue
		{
			get
			{
				return false;
			}
			set
			{
				base.CanContinue = value;
			}
		}

		protected override void LoadStateInternal(bool reload)
		{
			// Set before the base call, because LoadOptions and SaveOptions dereference this
			// field.
			errorHandlingInfo = this.transferWizard.TransferInfo.ErrorHandling;
			base.LoadStateInternal(reload);
		}

		protected override void SaveOptions()
		{
			errorHandlingInfo.HandlingType = base.ErrorHandling;
			errorHandlingInfo.LogFilePath = base.LogFilePath;
			errorHandlingInfo.WriteReportToLogFile = base.IsWriteLogToFile;
		}

		protected override void LoadOptions()
		{
			base.ErrorHandling = errorHandlingInfo.HandlingType;
			base.IsWriteLogToFile = errorHandlingInfo.WriteReportToLogFile;

			string logFile = errorHandlingInfo.LogFilePath ?? string.Empty;
			string directory = string.Empty;
			try
			{
				directory = VcsSafeFiles.Path.GetDirectoryName(logFile);
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
			}
			// A path with no directory, or one that failed to parse, is joined to the wizard's
			// DefaultDirectory. For example, "errors.log" with default "Logs" becomes
			// "Logs\errors.log".
			if (string.IsNullOrEmpty(directory) && ((IPropertyProvider)Wizard).IsPropertySupported("DefaultDirectory"))
			{
				directory = (string)((IPropertyProvider)Wizard).GetProperty("DefaultDirectory");
				try
				{
					logFile = VcsSafeFiles.Path.Combine(directory, logFile);
				}
				catch (Exception ex)
				{
					Tracer.WriteException(ex);
				}
			}
			if (!string.IsNullOrEmpty(logFile))
			{
				base.LogFilePath = logFile;
			}
		}
	}
}
