/*
 * An abstract wizard built on ExecuteScriptWizard that supplies schema-import captions, result
 * texts, icon and output messages, partly reusing restore strings. IsWizardValid adds a connection
 * check after base validation. InitProgressMessage builds the header, database and progress
 * strings. OutputMessage then prints the database line at start, so it relies on
 * InitProgressMessage having run first.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Resources;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Wizard;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.Wizards
{
	public abstract class SchemaImportWizard : ExecuteScriptWizard
	{
		/// <summary>
		/// Set only in InitProgressMessage and written to output when execution starts.
		/// </summary>
		protected string restoreBeginDatabase;

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected SchemaImportWizard()
		{
			base.HeaderImage = (Image)Properties.Resources.SchemaImport;
			base.Name = "SchemaImportWizard";
			base.Caption = SR.SchemaImportWizardCaption;
			this.actionText = SR.RestoreWizard_StartText;
			this.allowRetry = false;
			// For a Russian UI locale the minimal size grows by 100 pixels in width; other locales
			// keep the base size.
			if (string.Compare(ServiceManager.Shell.LocaleInfo.TwoLetterISOLanguageName, "ru", StringComparison.InvariantCultureIgnoreCase) == 0)
			{
				base.MinimalSizeCorrection = new Point(100, 0);
			}
		}

		protected override string ExecutionSucceededText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return SR.RestoreFinishPage_RestoreSuccessMsg;
			}
		}

		protected override string ExecutionFailedText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return SR.RestoreFinishPage_RestoreFailMsg;
			}
		}

		protected override string ExecutionAbortPartText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ProviderSR.SchemaImportAbortPart;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override UISequenceSteps GetUISequenceStep(string pageId)
		{
			// The connection page is reported as the backup step of the UI sequence; every other
			// page uses the base mapping.
			if (pageId == "PageSchemaConnection")
			{
				return UISequenceSteps.BackupPage;
			}
			return base.GetUISequenceStep(pageId);
		}

		protected override Icon Icon
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Loaded on first access and cached in the field, so later calls return the same
				// instance.
				if (this.icon == null)
				{
					this.icon = Properties.Resources.RestoreDataIcon;
				}
				return this.icon;
			}
		}

		protected override bool InitDatabase
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool IsWizardValid()
		{
			if (!base.IsWizardValid())
			{
				return false;
			}
			// An already open connection is pinged and a closed one is opened, so a usable
			// connection is in place before execution.
			if (this.ConnectionSupport.IsOpen)
			{
				this.ConnectionSupport.Ping();
			}
			else
			{
				this.ConnectionSupport.Open();
			}
			return true;
		}

		protected override string OutputDoneMessage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ProviderSR.ExecutionFinished;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void InitProgressMessage()
		{
			base.InitProgressMessage();
			base.restoreBeginHeader = string.Format(SR.SchemaImportOutput, this.ConnectionSupport.DataConnection.Name);
			this.restoreBeginDatabase = string.Format(SR.SchemaImportBegin, base.DatabaseName);
			// Passing "{0}" as the second argument leaves a fresh {0} placeholder in the result. A
			// later Format call can fill it with the current progress item.
			base.progressMessage = string.Format(SR.SchemaImportProgressMessage, base.DatabaseName, "{0}");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OutputMessage(bool start)
		{
			base.OutputMessage(start);
			if (start)
			{
				// Written to the "General" output after the base start output, and only when
				// starting.
				ServiceManager.Output.OutputString("General", this.restoreBeginDatabase, false);
			}
		}

		private Icon icon;
	}
}
