/*
 * A progress item that adds a status and minimum, maximum and position values. Each raises
 * PropertyChanged with the name held in its static field, and only when the value actually
 * changes. The constructor also creates a child ProgressItemViewModel, Progress, whose Owner is
 * this task. ProgressDescription reads and writes that child's Description, so its change
 * notifications come from the child, not the task.
 */
using Devart.Shell.Common;

namespace Devart.SytaTor.Controls
{
    public class TaskViewModel : ProgressItemViewModel
    {
        #region Fields

        private int position;

        private int max;

        /// <summary>
        /// No relation between Minimum, Maximum and Position is enforced; each setter accepts any
        /// int on its own.
        /// </summary>
        private int min;

        private TaskState status;
        #endregion

        #region Constructors
        public TaskViewModel()
        {
            // Progress is assigned only here, so it is non-null for ProgressDescription.
            this.Progress = new ProgressItemViewModel(this);
            
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Starts at default(TaskState); assigning the current value raises nothing.
        /// </summary>
        public TaskState Status
        {
            get { return this.status; }
            set
            {
                if (this.status == value)
                    return;
                this.status = value;

                OnPropertyChanged(StatusProperty);
            }
        }

        /// <summary>
        /// Gets or sets the maximum.
        /// </summary>
        /// <value>The maximum.</value>
        public int Maximum
        {
            get { return this.max; }
            // Like Status and Position, Maximum and Minimum raise PropertyChanged when set.
            set
            {
                if (this.max == value)
                    return;
                this.max = value;
                OnPropertyChanged(MaxProperty);
            }
        }

        /// <summary>
        /// Gets or sets the minimum.
        /// </summary>
        /// <value>The minimum.</value>
        public int Minimum
        {
            get { return this.min; }
            set
            {
                if (this.min == value)
                    return;
                this.min = value;
                OnPropertyChanged(MinProperty);
            }
        }

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <value>The position.</value>
        public int Position
        {
            get { return this.position; }
            set
            {
                if (this.position == value)
                    return;
                this.position = value;
                OnPropertyChanged(PositionProperty);
            }
        }

        /// <summary>
        /// Forwards to the child model; the task's own Description is a separate value.
        /// </summary>
        public string ProgressDescription
        {
            get { return Progress.Description; }
            set { Progress.Description = value; }
        }

        /// <summary>
        /// Gets the Progress/Description model.
        /// </summary>
        internal ProgressItemViewModel Progress { get; private set; }

        #endregion
        
        /// <summary>
        /// These strings are the property names sent with PropertyChanged, so they must match the
        /// property names, e.g. "Maximum", not the field name max.
        /// </summary>
        public static readonly string StatusProperty = "Status";

        public static readonly string PositionProperty = "Position";

        public static readonly string MaxProperty = "Maximum";

        public static readonly string MinProperty = "Minimum";
    }
}
