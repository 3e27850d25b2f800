/*
 * Carries an in-select flag that is fixed in the constructor: the select action builds it with
 * true and the unselect action with false. IsToggleKey classifies a key command's key code as a
 * toggle key or not.
 */
using Devart.Diagram;
using System.Windows.Forms;

namespace Ghlo
{
    internal class InSelectCommand : Command
    {
        private bool inSelect;

        public InSelectCommand(bool inSelect)
        {
            InSelect = inSelect;
        }

        public bool InSelect
        {
            get
            {
                return inSelect;
            }
            private set
            {
                inSelect = value;
            }
        }

        public static bool IsToggleKey(KeyInteractionCommand command)
        {
            // Only KeyCode is tested, so modifiers are ignored: Return, Space and Insert count
            // with or without Shift, Ctrl or Alt, and every other key gives false.
            Keys keyCode = command.EventArgs.KeyCode;
            bool result;
            switch (keyCode)
            {
                case System.Windows.Forms.Keys.Return:
                case System.Windows.Forms.Keys.Space:
                case System.Windows.Forms.Keys.Insert:
                    {
                        result = true;
                        break;
                    }
                default:
                    {
                        result = false;
                        break;
                    }
            }
            return result;
        }
    }
}
