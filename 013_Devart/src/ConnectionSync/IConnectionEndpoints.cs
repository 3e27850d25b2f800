/*
 * Declares an internal contract for assigning a source connection with a sequence of names, and a
 * target connection.
 */
using Devart.SytaTor;
using System.Collections.Generic;
namespace ConnectionSync {
	internal interface IConnectionEndpoints {
		void SetSourceConnection(Devart.SytaTor.IDataConnection connection, System.Collections.Generic.IEnumerable<string> names);
		void SetTargetConnection(Devart.SytaTor.IDataConnection connection);
	}
}
