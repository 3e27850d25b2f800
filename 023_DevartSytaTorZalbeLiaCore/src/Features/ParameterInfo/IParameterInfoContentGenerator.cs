/*
 * Builds the display strings for parameter info. These are a function's description, a parameter's
 * description taken either by index within a function view model or from its declaration, a
 * parameter's typed text, the declaration text at a parameter index, and a return text.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;

namespace Devart.SytaTor.ZalbeLia.Core.Features.ParameterInfo
{
	public interface IParameterInfoContentGenerator
	{
		string GetFunctionDescription(IDeclaration declaration);

		string GetParameterDescription(FunctionViewModel function, int parameterIndex);

		string GetParameterDescription(IDeclaration parameter);

		string GetParameterString(ITypedDeclaration parameter);

		string GetDeclarationText(FunctionViewModel function, int parameterIndex);

		string GetReturnText(IDeclaration declaration);
	}
}
