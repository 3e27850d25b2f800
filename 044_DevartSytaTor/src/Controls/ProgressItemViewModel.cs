using System;
using System.Drawing;
using Devart.Shell.Common;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace Devart.SytaTor.Controls
{
    /// <summary>
    /// A group item for displaying in the Progress Bar grid.
    /// </summary>
    public class ProgressItemViewModel : ViewModelBase
    {
        private string description;
        private Image image;
        /// <summary>
        /// Stays null when the parameterless constructor is used, and Owner then returns null.
        /// </summary>
        TaskViewModel task;
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressItemViewModel"/> class.
        /// </summary>
        public ProgressItemViewModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressItemViewModel"/> class.
        /// </summary>
        public ProgressItemViewModel(TaskViewModel task)
        {
            // TaskViewModel passes itself here for its Progress item.
            this.task = task;
        }


        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the image.
        /// </summary>
        /// <value>The image.</value>
        public Image Image
        {
            get { return this.image; }
            set
            {
                // Images are compared by reference. Assigning the same instance raises nothing,
                // but a different object holding the same picture raises a change.
                if (image == value)
                    return;
                this.image = value;
                OnPropertyChanged(ImageProperty);
            }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get { return this.description; }
            set
            {
                // Strings compare by content, so assigning equal text raises no change.
                if (description == value)
                    return;
                this.description = value;
                OnPropertyChanged(DescriptionProperty);
            }
        }

        public TaskViewModel Owner { get { return task; } }

        #endregion

        #region Static Fields

        /// <summary>
        /// The property name for the <see cref="Image"/> property.
        /// </summary>
        public static readonly string ImageProperty = "Image";

        /// <summary>
        /// The property name for the <see cref="Description"/> property.
        /// </summary>
        public static readonly string DescriptionProperty = "Description";
        #endregion
    }
}
