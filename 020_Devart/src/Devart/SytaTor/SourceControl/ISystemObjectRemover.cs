using System;
using Devart.SytaTor;

namespace Devart.SytaTor.SourceControl
{
	/// <summary>
	/// Provide methods allowing to create the <see cref="Predicate{T}"/> instance to remove system objects from 
	/// display and from updating list.
	/// </summary>
	public interface ISystemObjectRemover
	{
		/// <summary>
		/// Creates <see cref="Predicate{T}"/> instance that provide method to remove system objects.
		/// </summary>
		/// <returns>The <see cref="Predicate{T}"/> instance to remove system objects.</returns>
		Predicate<IDbObject> CreateSystemObjectRemover();
    }
}
