using System;
using System.Collections.Generic;

using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents arguments for IDataProvider.Changed event.
	/// </summary>
	public class ProviderChangedEventArgs : EventArgs
	{
		// Public

		/// <summary>
		/// Instantiates a new <see cref="ProviderChangedEventArgs"/> instance.
		/// </summary>
		/// <param name="scope"><see cref="IScope"/> instance.</param>
		/// <param name="declarations"><see cref="IList{DeclarationUpdateInfo}"/> instance.</param>
		public ProviderChangedEventArgs(IScope scope, IList<DeclarationUpdateInfo> declarations)
		{
			// Either argument may be null: scope events carry no declarations, and
			// declaration-update events carry no scope.
			AddedScope = scope;
			UpdatedDeclarations = declarations;
		}


		// Properties
		#region Added scope

		/// <summary>
		/// Gets added scope info.
		/// </summary>
		public IScope AddedScope { get; private set; }
		
		#endregion

		#region Updated declarations

		/// <summary>
		/// Gets updated declarations.
		/// </summary>
		public IList<DeclarationUpdateInfo> UpdatedDeclarations { get; private set; }

		#endregion
	}
}
