/*
 * A plain list of IUndoData that also serves as IUndoList, with no members of its own.
 */
using System.Collections.Generic;

namespace VelneNo.Editor.TextSource {
	public class UndoList : List<IUndoData>, IUndoList {

	}
}
