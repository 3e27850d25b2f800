/*
 * Version-control exception that carries only a message, passed unchanged to the base class.
 */
namespace Devart.SytaTor.VersionControl;

using System;


public class ObsoleteRepositoryInfoException : VersionControlException
{
	public ObsoleteRepositoryInfoException(String message) : base(message)
	{
	}
}
