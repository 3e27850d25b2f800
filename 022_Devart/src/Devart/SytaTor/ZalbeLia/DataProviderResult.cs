using System.Collections.Generic;
using System.Threading.Tasks;

using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents result of data provider GetList method.
	/// </summary>
	public class DataProviderResult
	{
		/// <summary>
		/// Instantiates a new completion result.
		/// </summary>
		/// <param name="declarations">List of declarations that match filter.</param>
		/// <param name="loadUpTask">Declaration data load task.</param>
		public DataProviderResult(IList<IDeclaration> declarations, Task loadUpTask)
		{
			Declarations = declarations;
			LoadUpTask = loadUpTask;
		}


		/// <summary>
		/// Gets filter result - list of declarations.
		/// </summary>
		public IList<IDeclaration> Declarations { get; private set; }

		/// <summary>
		/// Gets true if result is incomplete.
		/// </summary>
		public bool IsIncomplete
		{
			// A null task means nothing was left to load, so the result counts as complete.
			get { return (LoadUpTask != null) && !LoadUpTask.IsCompleted; }
		}

		/// <summary>
		/// Gets data load task.
		/// </summary>
		public Task LoadUpTask { get; private set; }
	}
}
