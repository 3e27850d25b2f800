/*
 * Backup wizard built on the shared backup/restore wizard base. The constructor creates and
 * initializes a backup database provider and binds it to the current connection when one exists.
 * The provider's Settings feed the script generator. The selected Database and the provider's
 * backup devices decide whether the general page may be left. Three pages are registered ahead of
 * the base class's pages, and the options page is placed above the generate step.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.DbObjects.SqlServer;
using Devart.SytaTor.Resources;
using Devart.SytaTor.Resources.SqlServer;
using Devart.SytaTor.SqlServer;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.Wizards
{
	internal class SqlBackupWizard : Devart.SytaTor.Wizards.SqlServer.SqlBackupRestoreWizardBase
	{
		#region Fields
		
		/// <summary>
		/// Assigned in Initialize during construction; BackupSettings and CreateScriptGenerator
		/// read through it.
		/// </summary>
		private SqlBackupDatabaseProvider _backupDBDataSource;
		
		private Icon _icon;
		
		private SqlDatabase _database;
		
		#endregion
		
		public SqlBackupWizard(IIocContainer owner)
			: base(owner)
		{
			Initialize();
		}
		
		#region Properties
		
		public SqlBackupDatabaseProvider BackupDataSource
		{
			get { return _backupDBDataSource; }
		}

		public Devart.SytaTor.SqlServer.Backup.SqlBackupSettings BackupSettings
		{
			get { return _backupDBDataSource.Settings; }
		}
		
		public SqlDatabase Database
		{
			get { return _database; }
			set { _database = value; }
		}

		protected override string AbortQuestion
		{
			get
			{
				// Before execution starts, closing asks to confirm closing the wizard; once it is
				// running, it asks about aborting the backup.
				if (!ExecutionStarted)
					return MsSqlSR.CloseBackupWizardConfirmation;
				return MsSqlSR.AbortBackupDatabase;
			}
		}
		
		protected override Icon Icon
		{
			get
			{
				// The icon is fetched from resources on first use and cached afterwards.
				if (_icon == null)
					_icon = Devart.SytaTor.Resources.Resources.BackupDataIcon;
				return _icon;
			}
		}
		
		/// <summary>
		/// The new keyword hides the base Caption so that setting it is limited to internal code.
		/// </summary>
		public new string Caption
		{
			get { return base.Caption; }
			internal set { base.Caption = value; }
		}
		
		#endregion
		
		#region Init

        private void Initialize()
		{
			_backupDBDataSource = new SqlBackupDatabaseProvider();
			_backupDBDataSource.Init();

			IDataConnection connection =
				SytaTorUtils.GetCurrentConnection(false);
			if (connection != null)
				_backupDBDataSource.ConnectionSupport =
					ConnectionSupport = connection.ConnectionSupport;

			Name = "BackupWizard";
            Caption = MsSqlSR.BackupWizard_Caption;
			actionText = MsSqlSR.BackupWizard_BackuptText;

			// For a Russian UI locale the minimum size grows by 225 in width and 20 in height; for
			// any other locale it grows by 25 in width only.
			if (ServiceManager.Shell.LocaleInfo.TwoLetterISOLanguageName.Equals("ru", StringComparison.InvariantCultureIgnoreCase))
				MinimalSizeCorrection = new Point(MinimalSizeCorrection.X + 225, MinimalSizeCorrection.Y + 20);
			else
			    MinimalSizeCorrection = new Point(MinimalSizeCorrection.X + 25, MinimalSizeCorrection.Y);
            HeaderImage = XamlImage.Load(Resources.SqlServer.Resources.BackupData, 48, 48, true);

        }

        protected override void SetupVisualStyle()
        {
            // The header image is set again here, before base.SetupVisualStyle runs.
            HeaderImage = XamlImage.Load(Resources.SqlServer.Resources.BackupData, 48, 48, true);
            base.SetupVisualStyle();
        }

        #region Overrides

        #region Pages

        protected override string ProgressPageCaption
		{
			get { return MsSqlSR.SqlBackupProgressPage_Caption; }
		}

		protected override string ProgressPageDescription
		{
			get { return MsSqlSR.SqlBackupProgressPage_Description; }
		}

        protected override string ProgressPageHelpKeyword
		{
			get { return HelpKeywords.BackupDatabaseProgressPage; }
		}

		protected override string FinishPageCaption
		{
			get { return MsSqlSR.SqlBackupFinishPage_Caption; }
		}

		protected override string FinishPageDescription
		{
			get { return MsSqlSR.SqlBackupFinishPage_Description; }
		}

        protected override string FinishPageHelpKeyword
		{
			get { return HelpKeywords.BackupDatabaseFinishPage; }
		}

		protected override string GetHeaderMessage()
		{
			// Abort is checked before Failure, so a result flagged with both reports the aborted
			// header.
			if (wizardResult.State.HasFlag(WizardResultState.Abort))
				return MsSqlSR.BackupWizardFinishMessageHeaderAborted;
			else if (wizardResult.State.HasFlag(WizardResultState.Failure))
				return MsSqlSR.BackupWizardFinishMessageHeaderFailed;
			else
				return MsSqlSR.BackupWizardFinishMessageHeaderDone;
		}

        #endregion

        protected override IScriptGenerator CreateScriptGenerator()
		{
			return new Devart.SytaTor.SqlServer.BackupScripting.BackupScriptGenerator(_backupDBDataSource.Settings);
		}

		protected override UISequenceSteps GetUISequenceStep(string pageName)
		{
			// These page-name strings must match the names given to RegisterPage.
			if (pageName == "PageBackupOptions")
				return UISequenceSteps.AboveGenerate;
			else
				return base.GetUISequenceStep(pageName);
		}

		protected override bool IsPageValid(string pageName)
		{
			if (pageName == "PageBackupGeneral")
			{
				// Leaving the general page is blocked when no database is chosen or the database
				// is restoring, offline or in standby. It is also blocked when the provider has no
				// backup devices. Each case shows a warning and returns false.
				if (Database == null || Database.IsRestoring || Database.IsOffline || Database.IsInStandby)
				{
					ServiceManager.Messages.ShowWarning(Window, MsSqlSR.BackupWizardDatabaseError);
					return false;
				}
				else if (_backupDBDataSource.GetBackupDevices().Count == 0)
				{
					ServiceManager.Messages.ShowWarning(Window, MsSqlSR.BackupWizardBackupFileError);
					return false;
				}
			}

			return base.IsPageValid(pageName);
		}

        protected override void RegisterPages()
        {
            RegisterPage(typeof(SqlBackupGeneralPage), "PageBackupGeneral", MsSqlSR.SqlBackupGeneralPageCaption,
                        MsSqlSR.SqlBackupGeneralPageDescription, HelpKeywords.BackupDatabaseGeneralPage);
            RegisterPage(typeof(SqlBackupMediaPage), "PageBackupMedia", MsSqlSR.SqlBackupMediaPageCaption,
                        MsSqlSR.SqlBackupMediaPageDescription, HelpKeywords.BackupDatabaseMediaOptionsPage);
            RegisterPage(typeof(SqlBackupOptionsPage), "PageBackupOptions", MsSqlSR.SqlBackupOptionsPageCaption,
                        MsSqlSR.SqlBackupOptionsPageDescription, HelpKeywords.BackupDatabaseBackupOptionsPage);

            // The three backup pages are registered before base.RegisterPages adds its own.
            base.RegisterPages();
        }

        #endregion

        #endregion

        /// <summary>
        /// Example with targetWidth 100 and the default margin 12: the width drops to 76 and x =
        /// (76 − 9) / 2 = 33.5. That gives points (12, 33.5) and (54.5, 33.5), a horizontal segment
        /// whose y equals x.
        /// </summary>
        public static List<PointF> GetLinePoints(float targetWidth, int barMargin = 12)
		{
			const int barWidth = 9;
			targetWidth -= barMargin * 2;
			var x = (targetWidth - barWidth)/2;
			
			var points = new List<PointF>();
			points.AddRange(new[]
			                	{
			                		new PointF(barMargin, x),
			                		new PointF(barMargin + barWidth + x, x),
			                	});

			return points;
		}
	}
}
