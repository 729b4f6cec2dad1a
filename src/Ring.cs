/*
 * Holds a ring's position, size, colour and sprite, along with the target it landed on, and gives
 * the single rectangle used both to draw it and to test touches on it.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Ring_Toss
{
    public class Ring
    {
        public Ring(int x, int y, int z, int radius, Color c, Texture2D image)
        {
            X = x;
            Y = y;
            Z = z;
            Radius = radius;
            Colour = c;
            Image = image;
            Centered = false;
        }

        public int X { get; set; }
        public int Y { get; set; }
        public int Z { get; set; }
        public int Radius { get; set; }
        public Color Colour { get; set; }
        public Texture2D Image { get; set; }
        /// <summary>
        /// The target the ring landed on, set by GamePage on a hit; it is null until then.
        /// </summary>
        public Target On { get; set; }
        /// <summary>
        /// Set once a landed ring has reached its target's centre line.
        /// </summary>
        public bool Centered { get; set; }

        /// <summary>
        /// The rectangle is twice the radius wide but only one radius high, spanning X - Radius to
        /// X + Radius and Y - Radius to Y. The sprite is therefore squashed to half height with its
        /// bottom edge at Y; radius 50 at (90, 645) gives (40, 595, 100, 50).
        /// </summary>
        public Rectangle Rect()
        {
            return new Rectangle(X - Radius, Y - Radius, Radius * 2, Radius);
        }

        public void Draw(SpriteBatch sb)
        {
            sb.Draw(Image, Rect(), Colour);
        }

        /// <summary>
        /// Uses the drawn rectangle, so only a touch on the visible sprite grabs the ring.
        /// </summary>
        public bool touchOn(int x, int y)
        {
            return Rect().Contains(x, y);
        }
    }
}
