/*
 * Maps each ZalbeLiaFeature value to a new controller instance. Most controllers receive the same
 * container, host, environment, host manager and layout manager, while the highlight controller
 * takes only the container, host and host manager. Any value without a case throws
 * ArgumentException. The method is virtual so a subclass can create different controllers or
 * handle more features.
 */
using System;

using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
	public class ZalbeLiaControllersFactory : IZalbeLiaControllerFactory
	{
		/// <summary>
		/// Protected so derived factories can pass the same container to the controllers they
		/// create.
		/// </summary>
		protected readonly IIocContainer container;

		public ZalbeLiaControllersFactory(IIocContainer container)
		{
			this.container = container;
		}

		public virtual IZalbeLiaController CreateController(ZalbeLiaFeature feature, IZalbeLiaWindowHost host, 
			IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager)
		{
			switch (feature)
			{
				case ZalbeLiaFeature.MemberList:
					return new MemberListController(this.container, host, environment, hostManager, layoutManager);

				case ZalbeLiaFeature.SqlFormatter:
					return new AutoFormatController(this.container, host, environment, hostManager, layoutManager);

				case ZalbeLiaFeature.ParameterInfo:
					return new ParameterInfoController(this.container, host, environment, hostManager, layoutManager);

				case ZalbeLiaFeature.QuickInfo:
					return new QuickInfoController(this.container, host, environment, hostManager, layoutManager);

				case ZalbeLiaFeature.Errors:
					// The Errors feature needs a host that also implements IZalbeLiaErrorsHost.
					// Any other host fails with InvalidCastException here.
					return new ErrorsController(this.container, (IZalbeLiaErrorsHost)host, environment, hostManager, layoutManager);

				case ZalbeLiaFeature.Signature:
					return new SignatureController(this.container, host, environment, hostManager, layoutManager);	

				case ZalbeLiaFeature.SyntaxChecker:
					return new SyntaxCheckerController(this.container, host, environment, hostManager, layoutManager);

				case ZalbeLiaFeature.SmartTags:
					return new SmartTagController(this.container, host, environment, hostManager, layoutManager);

				case ZalbeLiaFeature.Navigation:
					return new NavigationController(this.container, host, environment, hostManager, layoutManager);

				case ZalbeLiaFeature.Highlight:
					// Built without the environment or layout manager.
					return new Devart.SytaTor.ZalbeLia.Highlight.HighlightController(this.container, host, hostManager);

				case ZalbeLiaFeature.Snippets:
					return new SnippetController(this.container, host, environment, hostManager, layoutManager);

				// Reached by any feature value not listed above.
				default:
					throw new ArgumentException();
			}
		}
	}
}
