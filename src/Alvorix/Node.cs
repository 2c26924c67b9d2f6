/*
 * A value type implementing Split that holds a direction flag, two child Split values, and two
 * Room values named Hall and Borders.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Alvorix
{
    public struct Node : Split
    {
        public bool IsHorizontal;
        public Split Room1, Room2;
        public Room Hall, Borders;
    }
}
