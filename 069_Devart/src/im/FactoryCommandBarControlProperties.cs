/*
 * Holds the eight settings of one command bar control in a plain mutable object: its control type,
 * the command group and name it refers to, a parent name, a position, a caption, a width and a
 * begin-group flag. No logic runs on get or set, so every property returns exactly what was last
 * stored.
 */
using Devart.Shell;
namespace im
{
    internal sealed class FactoryCommandBarControlProperties
    {
        private Devart.Shell.CommandBarControlType type;

        private string commandGroup;

        private string commandName;

        private string parentName;

        private int position;

        private string caption;

        private int width;

        private bool beginGroup;

        /// <summary>
        /// Values are stored as given with no checks; null strings and negative numbers pass
        /// through unchanged.
        /// </summary>
        public FactoryCommandBarControlProperties(Devart.Shell.CommandBarControlType type, string commandGroup, string commandName, string parentName, int position, string caption, int width, bool beginGroup)
        {
            Type = type;
            CommandGroup = commandGroup;
            CommandName = commandName;
            ParentName = parentName;
            Position = position;
            Caption = caption;
            Width = width;
            BeginGroup = beginGroup;
        }

        /// <summary>
        /// Each setter is public, so callers may change any value after construction.
        /// </summary>
        public Devart.Shell.CommandBarControlType Type
        {
            get
            {
                return type;
            }

            set
            {
                type = value;
            }
        }

        public string CommandGroup
        {
            get
            {
                return commandGroup;
            }

            set
            {
                commandGroup = value;
            }
        }

        public string CommandName
        {
            get
            {
                return commandName;
            }

            set
            {
                commandName = value;
            }
        }

        public string ParentName
        {
            get
            {
                return parentName;
            }

            set
            {
                parentName = value;
            }
        }

        /// <summary>
        /// Position is a plain settable int here, unlike BarItemWrapperAbstract, where the position
        /// cannot change after construction.
        /// </summary>
        public int Position
        {
            get
            {
                return position;
            }

            set
            {
                position = value;
            }
        }

        public string Caption
        {
            get
            {
                return caption;
            }

            set
            {
                caption = value;
            }
        }

        public int Width
        {
            get
            {
                return width;
            }

            set
            {
                width = value;
            }
        }

        public bool BeginGroup
        {
            get
            {
                return beginGroup;
            }

            set
            {
                beginGroup = value;
            }
        }
    }
}
