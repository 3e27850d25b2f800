/*
 * Pairs one character with a behaviour. Both are fixed once the object is built, while the
 * position and version can be changed later by whoever holds the instance.
 */
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common.Generators
{
    public class CharInputPolicy
    {
        private char character;
        private CharBehaviour behaviour;
        private Point position;
        private uint version;

        /// <summary>
        /// Position and Version keep their defaults, the origin point and zero, until a caller sets
        /// them.
        /// </summary>
        public CharInputPolicy(char character, CharBehaviour behaviour)
        {
            Character = character;
            Behaviour = behaviour;
        }

        public char Character
        {
            get => character;
            private set => character = value;
        }

        public CharBehaviour Behaviour
        {
            get => behaviour;
            private set => behaviour = value;
        }

        public Point Position
        {
            get => position;
            set => position = value;
        }

        public uint Version
        {
            get => version;
            set => version = value;
        }
    }
}
