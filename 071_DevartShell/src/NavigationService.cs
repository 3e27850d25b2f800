/*
 * Keeps registered navigables in registration order and answers each path query with a new list of
 * those whose IsPathSupported accepts the path.
 */
using System.Collections.Generic;
using Devart.Shell;

namespace Devart.Shell
{
	public class NavigationService : INavigationService
	{
		private List<INavigable> navigables = new List<INavigable>();

		#region INavigationService Members

		/// <summary>
		/// Duplicates are not filtered, so an object registered twice appears twice in results.
		/// </summary>
		public void RegisterNavigable(INavigable navigable)
		{
			navigables.Add(navigable);
		}

		public IList<INavigable> GetNavigables(NavigationPath path)
		{
			List<INavigable> result = new List<INavigable>();
			foreach (INavigable navigable in navigables)
				if (navigable.IsPathSupported(path))
					result.Add(navigable);
			return result;
		}

		#endregion
	}
}
