/*
 * Holds a target's position, point value, colour, sprite and the ring resting on it, which starts
 * as none. It draws the sprite with its point value centred on it, and tests whether a point falls
 * inside a smaller hit area near the top of the sprite.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Ring_Toss
{
    //class to contain data about the various targets to a ring. The properties are self commenting
    public class Target
    {
        public Target(int x, int y, int points, Color c, Texture2D image)
        {
            this.X = x;
            this.Y = y;
            this.Points = points;
            this.Colour = c;
            this.Image = image;
            this.Ring = null;
        }

        public int X
        {
            get;
            set;
        }

        public int Y
        {
            get;
            set;
        }

        public int Points
        {
            get;
            set;
        }

        public Color Colour
        {
            get;
            set;
        }

        public Texture2D Image
        {
            get;
            set;
        }

        public Ring Ring
        {
            get;
            set;
        }

        public void Draw(SpriteBatch sp,SpriteFont font)
        {
            // X and Y mark the sprite's horizontal centre and a point 60 pixels below its top;
            // X=200, Y=300 gives the rectangle (160,240,80,120).
            Rectangle bounds = new Rectangle(this.X-40, this.Y - 60, 80, 120);
            
            sp.Draw(this.Image, bounds, Color.White);
            Vector2 size = (font.MeasureString(this.Points.ToString()));
            // Centres the point label on X, 35 pixels above Y.
            int x = this.X - (int)size.X/2;
            
            sp.DrawString(font, this.Points.ToString(), new Vector2(x, this.Y-35), Color.Black);
        }

        //checks whether a point lies in the target's hit area
        public bool hit(int x, int y)
        {
            // The hit box is 40 by 30 pixels; for X=200, Y=300, Contains accepts x from 180 to 219
            // and y from 260 to 289, since the right and bottom edges are excluded.
            Rectangle check = new Rectangle(this.X-20, this.Y-40, 40, 30);
            return check.Contains(x, y);
        }
    }
}
