/*
 * Reuses the inherited lookup to refresh a declaration after parsing, queueing member loads as
 * full AfterParsing updates over the members' LoadUpMask.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.ZalbeLia
{
	public class UpdateDeclarationSearchStrategy : OriginalDeclarationSearchStrategy
	{
		public UpdateDeclarationSearchStrategy( IDeclaration declaration, IDefaultNameMap defaultOwners )
			: base( declaration, defaultOwners )
		{
		}

		/// <summary>
		/// False skips the SourceText checks in Search, so only member and RowCount loads can make
		/// it return null.
		/// </summary>
		protected override bool LoadSourceText
		{
			get
			{
				return false;
			}
		}

		protected override void LoadMembers( IIncompletesStorage loader, ICompositeDeclaration composite )
		{
			DeclarationUpdateInfo updateInfo = new DeclarationUpdateInfo(
				composite,
				DeclarationUpdateReason.AfterParsing,
				DeclarationUpdateType.FullUpdate,
				DeclarationContentType.Undefined,
				composite.Members.LoadUpMask );
			loader.AddUpdateInfo( updateInfo );
		}
	}
}
