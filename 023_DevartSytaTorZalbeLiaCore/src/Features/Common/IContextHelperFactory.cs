/*
 * Creates the context helper for a given feature, shaped by the creation settings a request
 * carries.
 */
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.SytaTor.ZalbeLia.Core.Search;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common
{
	public interface IContextHelperFactory
	{
		IContextHelper CreateHelper(ZalbeLiaFeature feature, ContextHelperCreationSettings settings);
	}
}
