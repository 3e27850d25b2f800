using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary> generalized event that can pass multiple ViewModels at once </summary>
	internal sealed class ViewModelUpdatedArgs : ZalbeLiaEventArgs
	{
		private readonly List<object> allViewModels;

		public ViewModelUpdatedArgs(List<object> viewModels)
			: base("ViewModelUpdated")
		{
			allViewModels = viewModels;
		}

		/// <summary>
		/// Returns the first view model of type T, or default(T) when none was passed. Later ones
		/// of the same type are ignored.
		/// </summary>
		public T GetViewModel<T>()
		{
			return allViewModels.OfType<T>().FirstOrDefault();
		}
	}
}
