using Devart.Diagram;

namespace QueryBuilderSupport
{
    internal class BodyScrollContainerController : ScrollContainerController
    {
        public BodyScrollContainerController(ControllerService controllerService)
          : base(controllerService)
        {
        }

        public BodyScrollContainerController(ControllerService controllerService, IModel model)
          : base(controllerService, model)
        {
        }

        /// <summary>
        /// Supplies the S44 shape as the view for this scroll container.
        /// </summary>
        protected override IShape CreateShape()
        {
            return (IShape)new S44(((UIController)this).ControllerService.ViewService, (ScrollContainerController)this);
        }
    }
}
