/*
 * A WPF Image that reports whether its tooltip is showing through a bindable dependency property,
 * which starts as false. Handlers attached in the constructor set it to true when the tooltip
 * opens and back to false when it closes.
 */
using System.Windows;
using System.Windows.Controls;

namespace Devart.SytaTor.UI
{
    internal class MouseToolTipImage : Image
    {
        /// <summary>
        /// Registered so that bindings and triggers can follow the tooltip state.
        /// </summary>
        public static readonly DependencyProperty IsMouseToolTipOpenedProperty =
            DependencyProperty.Register("IsMouseToolTipOpened", typeof(bool), typeof(MouseToolTipImage), new PropertyMetadata(false));

        public MouseToolTipImage()
        {
            ToolTipService.AddToolTipOpeningHandler(this, OnToolTipOpening);
            ToolTipService.AddToolTipClosingHandler(this, OnToolTipClosing);
        }

        public bool IsMouseToolTipOpened
        {
            get => (bool)GetValue(IsMouseToolTipOpenedProperty);
            set => SetValue(IsMouseToolTipOpenedProperty, value);
        }

        private void OnToolTipOpening(object sender, ToolTipEventArgs e)
        {
            IsMouseToolTipOpened = true;
        }
        private void OnToolTipClosing(object sender, ToolTipEventArgs e)
        {
            IsMouseToolTipOpened = false;
        }
    }

}
