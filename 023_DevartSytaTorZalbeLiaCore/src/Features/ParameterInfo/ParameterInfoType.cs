/*
 * Kinds of parameter info shown: routine parameters or insert values.
 */
namespace Devart.SytaTor.ZalbeLia.Core.Features.ParameterInfo
{
	public enum ParameterInfoType
	{ 
		RoutineParameters,
		InsertValues,
	}
}
