/*
 * Enumerates two view layouts, Normal and Splitted, in that order.
 */
namespace Devart.Shell {
	internal enum ViewLayout { Normal, Splitted }
}
