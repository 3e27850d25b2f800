using Devart.Diagram;

namespace QueryBuilderSupport
{
    internal class SmallCollapseButtonController : CollapseButtonController
    {
        public SmallCollapseButtonController(ControllerService controllerService, Controller owner)
          : base(controllerService, owner)
        {
        }

        /// <summary>
        /// Builds a 16 by 16 pixel collapse button that starts expanded.
        /// </summary>
        protected override IShape CreateShape()
        {
            return (IShape)new IEJ(((UIController)this).ControllerService.ViewService, (CollapseButtonController)this)
            {
                IsCollapsed = false,
                Size = new SizeD(16.0, 16.0, (MeasurementUnit)MeasurementUnits.PixelUnit)
            };
        }
    }
}
