/*
 * Builds a controller for a feature from the host, environment, host manager and layout manager.
 */
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;

namespace Devart.SytaTor.ZalbeLia
{
	public interface IZalbeLiaControllerFactory
	{
		IZalbeLiaController CreateController(ZalbeLiaFeature feature, IZalbeLiaWindowHost host, 
			IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager);
	}
	
}
