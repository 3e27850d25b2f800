/*
 * Extends the DevExpress alert info with the settings that AlertControl reads when it creates a
 * popup: the auto-close delay, an image id used when no image is given, the layout control that
 * shows the content, and the actions called when an item is clicked or the alert closes.
 */
using DevExpress.XtraBars.Alerter;
using System;
using System.Drawing;

namespace Devart.Shell
{
    internal class AlertInfo : global::DevExpress.XtraBars.Alerter.AlertInfo
    {
        public AlertInfo(string caption, string text)
            : base(caption, text)
        {
        }
        public AlertInfo(string caption, string text, string hyperlinkText)
            : base(caption, text, hyperlinkText)
        {
        }
        public AlertInfo(string caption, string text, Image image)
            : base(caption, text, image)
        {
        }
        public AlertInfo(string caption, string text, string hyperlinkText, Image image) :
            base(caption, text, hyperlinkText, image)
        {
        }
        public AlertInfo(string caption, string text, string hyperlinkText, Image image, object tag) :
            base(caption, text, hyperlinkText, image, tag)
        {
        }

        /// <summary>
        /// Copied into the form's AutoFormDelay when the popup is created.
        /// </summary>
        public int Delay { get; set; }
        public int ImageId { get; set; }

        /// <summary>
        /// Must also be a Control, since the form adds it as its content panel.
        /// </summary>
        public IAlertLayout Layout { get; set; }

        /// <summary>
        /// Receives the clicked link, or an empty string for a click outside a hyperlink.
        /// </summary>
        public Action<string> ItemClickAction { get; set; }
        public Action AlertClosedAction { get; set; }

        public Action AlertClosingAction { get; set; }
    }

}
