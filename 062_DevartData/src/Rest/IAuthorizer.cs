/*
 * Declares one operation that applies authorization to a web request, such as adding a header.
 */
using System.Net;

namespace Devart.Data.Rest
{
	internal interface IAuthorizer
	{
		void Authorize(WebRequest webRequest);
	}
}
