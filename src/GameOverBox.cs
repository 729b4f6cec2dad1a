/*
 * Draws the game-over note sprite in the lower-left of the screen, with the player's score and the
 * high score written on it. The texture and font are loaded once in the constructor, and draw
 * issues SpriteBatch calls, so it must run between the batch's Begin and End.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Ring_Toss
{
    //class controlling the GameOver box
    public class GameOverBox
    {
        Texture2D note;
        Rectangle noteRect;
        SpriteFont font;

        public GameOverBox(ContentManager content)
        {
            this.note = content.Load<Texture2D>(@".\Sprites\Note");
            // The note covers x 0 to 221 and y 376 to 697, which contains every text position used
            // in draw.
            this.noteRect = new Rectangle(0,376,222,322);
            this.font = content.Load<SpriteFont>(@".\Sprites\GameOverFont");
        }

        public void draw(SpriteBatch sb, int Score, int HighScore)
        {
            sb.Draw(this.note, noteRect, Color.White);
            Vector2 size = font.MeasureString(Score.ToString());
            // Centres the score number on x=100; for example, a text width of 30 gives x=85.
            int x = 100 - (int)size.X /2;
            sb.DrawString(font, "Your Score:", new Vector2(40, 520), Color.Black);
            
            sb.DrawString(font, Score.ToString(), new Vector2(x,540), Color.Black);

            size = font.MeasureString(HighScore.ToString());
            // The high score number is centred on x=140 instead, under its own label.
            x = 140 - (int)size.X / 2;
            sb.DrawString(font, "High Score:", new Vector2(60, 600), Color.Black);
            
            sb.DrawString(font, HighScore.ToString(), new Vector2(x, 620), Color.Black);
        }
    }
}
