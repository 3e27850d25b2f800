/*
 * Pairs five module identifier strings with Guid values parsed from them, so callers can use
 * either the text or the Guid form of the same module.
 */
using System;

namespace Devart.SytaTor
{
	public class CommonModules
	{
		/// <summary>
		/// Reading constants declared further down is fine because consts are compile-time values,
		/// but a malformed string would make new Guid throw during type initialization.
		/// </summary>
		public static readonly Guid CommonServicesGuid = new Guid(CommonServices);
		public static readonly Guid MasterDetailsGuid = new Guid(MasterDetails);
		public static readonly Guid QueryBuilderGuid = new Guid(QueryBuilder);
		public static readonly Guid ObjectExplorerGuid = new Guid(ObjectExplorer);
		public static readonly Guid ProjectsGuid = new Guid(Projects);

		//Module Descriptions
		public const string CommonServices = "C45F8674-34DE-456F-AF53-790ACC602C68";
		public const string MasterDetails = "A4C7F6F7-085A-4f15-89BD-64F5D9BD10FD";
		public const string QueryBuilder = "9D2B46C0-E5A9-4551-8319-30A76CBBA8E9";
		public const string ObjectExplorer = "7033E00C-8B11-4A4D-AA7D-236B3DD9505D";
		public const string Projects = "3A8B0E94-DF3A-4b19-9ED6-4C543155EFDB";
	}
}
