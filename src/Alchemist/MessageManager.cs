/*
 * Declares two plain data structs: Score holds a numeric value with a screen location, delta, time
 * and color, and Message holds text with its font, position, delta and time.
 */
using Reactor;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Alchemy
{
    public struct Score
    {
        public int Value;
        public R2DVECTOR Location;
        public R2DVECTOR Delta;
        public int Time;
        public int Color;
    }

    public struct Message
    {
        public string message;
        public RFONT Font;
        public R2DVECTOR Position;
        public R2DVECTOR Delta;
        public int Time;
    }
}
