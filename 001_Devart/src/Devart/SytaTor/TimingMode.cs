/*
 * Lists the two timing modes, Execute and Fetch, with values zero and one.
 */
namespace Devart.SytaTor {
	public enum TimingMode {
		Execute,
		Fetch
	}
}
