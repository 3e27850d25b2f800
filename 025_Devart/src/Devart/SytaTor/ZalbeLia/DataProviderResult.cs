/*
 * Carries a list of declarations together with a flag saying whether that list is incomplete; both
 * are set once in the constructor.
 */
using System.Collections.Generic;

namespace Devart.SytaTor.ZalbeLia {
	using Devart.SytaTor.DeclarationRepository;

	public class DataProviderResult {
		public DataProviderResult(IList<IDeclaration> declarations, bool isIncomplete) {
			Declarations = declarations;
			IsIncomplete = isIncomplete;
		}

		public IList<IDeclaration> Declarations { get; private set; }

		public bool IsIncomplete { get; private set; }
	}
}
