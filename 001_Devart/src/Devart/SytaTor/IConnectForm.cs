using Devart.Common;
using Microsoft.VisualStudio.Data;

namespace Devart.SytaTor
{
	/// <exclude />
	public interface IConnectForm : IForm, System.IDisposable
	{
		/// <exclude />
		void Initialize(IDataConnectionSupport connectionSupport);
	}
}
