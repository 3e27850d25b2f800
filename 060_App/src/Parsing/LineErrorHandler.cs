/*
 * Declares a callback type receiving a line's text and a column.
 */
namespace Parsing {
	internal delegate void LineErrorHandler(string line, int col);
}
