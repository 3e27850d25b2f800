/*
 * Operation with an asynchronous calculate step and a synchronous execute step.
 */
using System.Threading.Tasks;

namespace Devart.SytaTor.ZalbeLia.Refactor
{
	public interface IInsertSemicolonsOperation
	{
		Task Calculate();
		void Execute();
	}
}
