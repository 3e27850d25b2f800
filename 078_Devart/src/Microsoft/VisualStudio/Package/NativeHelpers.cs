/*
 * Wraps an HRESULT code in a COMException so native failure codes surface as managed exceptions,
 * with an empty message unless one is given.
 */
namespace Microsoft.VisualStudio.Package {
	internal class NativeHelpers {

		private NativeHelpers() {
		}

		public static void RaiseComError(int hr) {
			throw new System.Runtime.InteropServices.COMException("", hr);
		}

		public static void RaiseComError(int hr, string message) {
			throw new System.Runtime.InteropServices.COMException(message, hr);
		}

	}
}
