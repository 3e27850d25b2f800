/*
 * Plugs SQL Server into the base completion module, built with the SQL provider id. Through
 * overrides it supplies its own option pages, option group and auto-refresh manager. It also adds
 * an Insert Semicolons command: SetupUI registers the command and Attach registers its handlers,
 * both only when an InsertSemicolon feature is registered in the container. Invoking the command
 * starts a progress operation in the text editor.
 */
using Devart.SytaTor;
using Devart.SytaTor.SqlAuthoring;
using Devart.SytaTor.ZalbeLia.Refactor.SqlServer;
using Devart.SytaTor.SqlServer;
using Devart.Shell;
using System.Runtime.InteropServices;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	[Guid("57D9A6F4-C4A9-4E16-8089-BD53B118026A")]
	internal class SqlServerCompleteModule : ZalbeLiaBaseModule
	{
		public SqlServerCompleteModule()
			: base(Constants.SqlProviderId)
		{
		}

		/// <summary>
		/// Maps General, GeneralPOS and Advanced to SQL Server pages; GeneralPOS differs from
		/// General only by the true flag passed to the same page type, and any other id goes to the
		/// base module.
		/// </summary>
		public override IOptionPage CreateOptionPage(string id)
		{
			switch (id)
			{
				case "General":
					return new SqlServerGeneralOptionPage(OptionGroupId, false);
				case "GeneralPOS":
					return new SqlServerGeneralOptionPage(OptionGroupId, true);
				case "Advanced":
					return new SqlServerAdvancedOptionPage(OptionGroupId);
				default:
					return base.CreateOptionPage(id);
			}
		}

		public override void SetupUI()
		{
			base.SetupUI();

			// This check and the one in Attach test the same feature name, so the command and its
			// handlers appear together as long as the registration does not change between the two
			// calls.
			if (ServiceManager.Container.IsRegistered<IFeature>("InsertSemicolon"))
			{
				// GetType().GUID returns the value from the Guid attribute on this class, so that
				// value keys the command group.
				ServiceManager.Commands.RegisterCommandGroup("ZalbeLiaSqlServer", this.GetType().GUID);
				ServiceManager.Commands.AddCommand("InsertSemicolons", "ZalbeLiaSqlServer", "Edit", ZalbeLiaSR.InsertSemicolonsCmdText,
					ZalbeLiaSR.InsertSemicolonsCmdTooltip, -1, CommandBehaviour.ModifyDocument | CommandBehaviour.SetSupported);
			}
		}

		public override void Attach()
		{
			base.Attach();

			if (ServiceManager.Container.IsRegistered<IFeature>("InsertSemicolon"))
				RegisterCommandHandlers("InsertSemicolons", "ZalbeLiaSqlServer",
					new CommandHandler(InsertSemicolons_Invoke),
					new CommandHandler(RedirectUpdateCommmand));
		}

		/// <summary>
		/// The same text names the command group used in SetupUI and Attach.
		/// </summary>
		protected override string OptionGroupId
		{
			get { return "ZalbeLiaSqlServer"; }
		}

		protected override ZalbeLiaOptionGroup CreateOptionGroup()
		{
			return new SqlServerCompleteOptionGroup();
		}

		protected override AutoRefreshManager CreateRefreshManager()
		{
			return new SqlAutoRefreshManager();
		}

		private void InsertSemicolons_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			// The work is handed to the editor's StartProgressOperation command rather than run
			// here; the operation carries the syntax-error message from the language service
			// resources.
			ServiceManager.Commands.InvokeCommand("StartProgressOperation", "TextEditor", 
				new InsertSemicolonsAsyncOperation {SyntaxErrorMessage = SqlLanguageServiceSR.InsertingSemicolonsSyntaxErrors});
		}
	}
}
