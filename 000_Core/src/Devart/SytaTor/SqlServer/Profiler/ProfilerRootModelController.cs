using Devart.Diagram;

namespace Devart.SytaTor.SqlServer.Profiler
{
    /// <summary>The plan diagram's root controller: it places the rows comments of all links once the plan is laid out.</summary>
    internal class ProfilerRootModelController : RootController
    {
        public ProfilerRootModelController(ControllerService controllerService, IModel model)
            : base(controllerService, model)
        {
        }

        public void LayoutLinkComments()
        {
            foreach (var controller in ControllerService.Controllers)
                (controller as OperationLinkController)?.LayoutLinkComment();
            ControllerService.ViewService.DrawService.Update();
        }
    }
}
