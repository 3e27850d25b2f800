/*
 * Public enum of relationship update modes valued 0 to 2. CachedId is marked obsolete, so each use
 * of it raises a warning.
 */
namespace Devart.SSIS.Salesforce
{
	public enum RelationshipUpdateType
	{
		None,
		ExternalId,
		[System.Obsolete]
		CachedId
	}
}
