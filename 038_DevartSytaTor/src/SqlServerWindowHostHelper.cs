/*
 * Editor host helper for SQL Server that changes how environment descriptors are adapted. A
 * descriptor that implements the extended interface is wrapped in SqlServerEnvironmentDescriptor,
 * which supplies a default schema. Any other descriptor goes to the base class adaptation
 * unchanged.
 */
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.Interfaces;
using Devart.Shell;
using Devart.Shell.Common.OptionGroup;
using Devart.Shell.Driver;
using Devart.Common;
using Devart.Shell.Paths;

namespace Devart.SytaTor {
	class SqlServerWindowHostHelper : ZalbeLiaWindowHostHelper {
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SqlServerWindowHostHelper(IIocContainer container, ICodeEditor editor, IZalbeLiaEnvironmentDescriptor environment, Control nativeEditor)
			: base(container, editor, environment, nativeEditor) { }

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IZalbeLiaEnvironmentDescriptor AdaptEnvironment(IZalbeLiaEnvironmentDescriptor environment) {
			// The "as" cast gives null for descriptors lacking the extended interface, which sends
			// them to the base implementation.
			IZalbeLiaEnvironmentDescriptorEx descriptorEx = environment as IZalbeLiaEnvironmentDescriptorEx;
			if (descriptorEx != null)
				return new SqlServerEnvironmentDescriptor(descriptorEx);
			return base.AdaptEnvironment(environment);
		}


	}
}
