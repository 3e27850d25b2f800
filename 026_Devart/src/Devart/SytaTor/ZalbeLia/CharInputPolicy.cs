/*
 * Pairs a typed character with one of the four CharBehaviour reactions. The pair is fixed once
 * constructed, while a caret Point and a uint version stay writable, so a caller can stamp where
 * and in which revision the character was applied.
 */
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia
{
    internal enum CharBehaviour
    {
        Ignore,
        ReplaceWord,
        CloseCompletionWindow,
        CommitCompletionWindow
	}

	internal class CharInputPolicy
	{
        private char character;
        private CharBehaviour behaviour;
        private Point position;
        private uint version;

        /// <summary>
        /// Character and Behaviour have private setters, so only this constructor assigns them and
        /// they cannot change later.
        /// </summary>
        public CharInputPolicy(char character, CharBehaviour behaviour)
		{
			this.Character = character;
			this.Behaviour = behaviour;
		}

        public char Character
        {
            get { return this.character; }
            private set { this.character = value; }
        }

        public CharBehaviour Behaviour
        {
            get { return this.behaviour; }
            private set { this.behaviour = value; }
        }

        public Point Position
        {
            get { return this.position; }
            set { this.position = value; }
        }

        public uint Version
        {
            get { return this.version; }
            set { this.version = value; }
        }
    }
}
