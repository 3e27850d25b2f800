/*
 * Lets a ':' or '@' character pass the member list's start-character check, in addition to every
 * character the base check already accepts; nothing else in the base controller changes.
 */
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;

namespace MemberListControllers
{
	internal sealed class ColonAtMemberListController : MemberListController
	{
		public ColonAtMemberListController(IIocContainer iocContainer, IZalbeLiaWindowHost zalbeLiaWindowHost,
			IZalbeLiaEnvironmentDescriptor zalbeLiaEnvironmentDescriptor, 
			IHostManager platform, LayoutManager layoutManager)
			: base(iocContainer, zalbeLiaWindowHost, zalbeLiaEnvironmentDescriptor, platform, layoutManager)
		{
		}

		protected override bool StartCharCheck(char chr)
		{
			return base.StartCharCheck(chr) || chr == ':' || chr == '@';
		}
		
	}
}
