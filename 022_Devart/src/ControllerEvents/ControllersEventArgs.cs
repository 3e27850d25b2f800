using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor.ZalbeLia;

namespace ControllerEvents
{
    /// <summary>
    /// An event argument class that carries the matched controllers.
    /// </summary>
    internal class ControllersEventArgs : EventArgs
    {
        /// <summary>
        /// Dictionary of matched controllers
        /// </summary>
        public Dictionary<IZalbeLiaController, Point> Controllers;

        /// <summary>
        /// Initializes a new instance of the ControllersEventArgs class.
        /// </summary>
        /// <param name="controllers">Matched controllers.</param>
        public ControllersEventArgs(Dictionary<IZalbeLiaController, Point> controllers)
        {
            // The caller's dictionary is stored without copying, so later changes to it show
            // through these arguments.
            Controllers = controllers;
        }
    }    
}
