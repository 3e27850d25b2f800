/*
 * Names eleven user folders; without explicit values they take 0 to 10 in order.
 */
namespace Devart.Shell.Common.Utils
{
	
	public enum KnownFolder
	{
		Contacts, 
		Desktop, 
		Documents, 
		Downloads, 
		Favorites, 
		Links, 
		Music, 
		Pictures, 
		SavedGames, 
		SavedSearches, 
		Videos
	}
}
