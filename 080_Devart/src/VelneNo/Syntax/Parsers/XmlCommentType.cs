/*
 * Names the sixteen standard C# XML documentation tags, numbered from C (0) to Returns (15).
 */
using VelneNo.Common;
using VelneNo.Syntax;
using VelneNo.Syntax.Parsers;
using System;

namespace VelneNo.Syntax.Parsers
{
	internal enum XmlCommentType
	{
		C,
		Para,
		See,
		Code,
		Param,
		Seealso,
		Example,
		Paramref,
		Summary,
		Exception,
		Permission,
		Value,
		Include,
		Remarks,
		List,
		Returns
	}
}
