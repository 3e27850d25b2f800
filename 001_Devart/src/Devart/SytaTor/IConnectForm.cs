using Devart.Common;

namespace Devart.SytaTor
{
	/// <exclude />
	public interface IConnectForm : IForm, System.IDisposable
	{
		/// <exclude />
		void Initialize(IDataConnectionSupport connectionSupport);
	}
}
