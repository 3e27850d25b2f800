/*
 * Select column context that sets AllowedSmartTag to 1 and turns on column checks.
 */
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.DeclarationRepository;

namespace SelectSmartTags
{
	internal class SelectColumnSmartTagContext : SelectColumnContext
	{
		public SelectColumnSmartTagContext(string name) : base(name)
		{
			SetProperty("AllowedSmartTag", 1);
			SetProperty("AllowCheckColumns", true);
		}
	}
}
