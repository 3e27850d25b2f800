using System.Collections.Generic;

namespace Devart.Shell
{
	public interface IServiceContainer
	{
		// Properties
		IEnumerable<IServiceHolder> Services
		{
			get;
		}

		// Methods
		IEnumerable<IServiceHolder> GetBootSequenceOfServices();
	}
}
