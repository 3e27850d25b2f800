/*
 * Four signature list types that differ only in the formatter they create. The method factories
 * create MethodSignatureFormatter and the parameter factories create ParameterFormatter, each
 * built over the list itself as its provider, for text-based and plain lists alike.
 */
using VelneNo.Syntax;

namespace VelneNo.Syntax.Parsers
{
	internal class TextMethodFactory: TextSignatureList
	{
		public TextMethodFactory()
		{
		}

		public override ISignatureFormatter CreateFormatter()
		{
			return new MethodSignatureFormatter(this);
		}
	}

	internal class TextParameterFactory: TextSignatureList
	{
		public TextParameterFactory()
		{
		}

		public override ISignatureFormatter CreateFormatter()
		{
			return new ParameterFormatter(this);
		}
	}

	internal class MethodFactory: SignatureList
	{
		public MethodFactory()
		{
		}

		public override ISignatureFormatter CreateFormatter()
		{
			return new MethodSignatureFormatter(this);
		}
	}

	internal class ParameterFactory: SignatureList
	{
		public ParameterFactory()
		{
		}

		public override ISignatureFormatter CreateFormatter()
		{
			return new ParameterFormatter(this);
		}
	}
}
