// Stand-in for the XNA Framework 4.0 on Windows Phone 7.1: no pixels. A frame is 1/30 s, and the
// screen is the list of sprites and texts that the last frame drew.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    // No pixels, so a colour is never read.
    public struct Color
    {
        public static Color White => new Color();
        public static Color Black => new Color();
        public static Color Green => new Color();
    }

    public struct Rectangle
    {
        public int X, Y, Width, Height;

        public Rectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public bool Contains(int x, int y)
        {
            return X <= x && x < X + Width && Y <= y && y < Y + Height;
        }

        public override string ToString()
        {
            return X + "," + Y + "," + Width + "," + Height;
        }
    }

    public struct Vector2
    {
        public float X, Y;

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }
    }

    public class GameTimer
    {
        private static readonly List<GameTimer> started = new List<GameTimer>();

        // Every started timer runs once a frame; a frame is the 1/30 s that the game asks for.
        public TimeSpan UpdateInterval { get; set; }
        public event EventHandler FrameAction;
        public event EventHandler<GameTimerEventArgs> Update;
        public event EventHandler<GameTimerEventArgs> Draw;

        public void Start()
        {
            if (!started.Contains(this)) started.Add(this);
        }

        public void Stop()
        {
            started.Remove(this);
        }

        internal static void Frame()
        {
            foreach (GameTimer timer in started.ToArray())
            {
                timer.FrameAction?.Invoke(timer, EventArgs.Empty);
                if (started.Contains(timer)) timer.Update?.Invoke(timer, new GameTimerEventArgs());
                if (started.Contains(timer)) timer.Draw?.Invoke(timer, new GameTimerEventArgs());
            }
        }
    }

    public class GameTimerEventArgs : EventArgs
    {
    }

    public class SharedGraphicsDeviceManager : IGraphicsDeviceService
    {
        public static SharedGraphicsDeviceManager Current { get; private set; }

        public SharedGraphicsDeviceManager()
        {
            Current = this;
        }

        public GraphicsDevice GraphicsDevice { get; } = new GraphicsDevice();
    }

    public static class FrameworkDispatcher
    {
        // XNA pumps its sound and media here; the game plays none.
        public static void Update()
        {
        }
    }

    public static class TitleContainer
    {
        // Reads a file packaged beside the app.
        public static Stream OpenStream(string name)
        {
            return File.OpenRead(Path.Combine(AppContext.BaseDirectory, name));
        }
    }
}

namespace Microsoft.Xna.Framework.Graphics
{
    public interface IGraphicsDeviceService
    {
        GraphicsDevice GraphicsDevice { get; }
    }

    public class GraphicsDevice
    {
        // True while an XNA page has the screen.
        internal bool Shared;
        // What the screen shows: what was drawn since it was last cleared.
        internal List<string> Screen = new List<string>();

        public void SetSharingMode(bool enabled)
        {
            Shared = enabled;
        }

        public void Clear(Color color)
        {
            Screen = new List<string>();
        }
    }

    public class SpriteBatch
    {
        private readonly GraphicsDevice device;
        private readonly List<string> batch = new List<string>();

        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
            device = graphicsDevice;
        }

        public void Begin()
        {
            batch.Clear();
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
            batch.Add("sprite " + texture.Name + " " + destinationRectangle);
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            batch.Add(FormattableString.Invariant($"text {position.X},{position.Y} {text}"));
        }

        public void End()
        {
            device.Screen.AddRange(batch);
        }
    }

    public class Texture2D
    {
        internal readonly string Name;

        internal Texture2D(string name)
        {
            Name = name;
        }
    }

    public class SpriteFont
    {
        private readonly int size;

        internal SpriteFont(int size)
        {
            this.size = size;
        }

        // Each character is half the font's size wide, and a line is the size high.
        public Vector2 MeasureString(string text)
        {
            return new Vector2(text.Length * size / 2f, size);
        }
    }
}

namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager
    {
        private readonly string rootDirectory;

        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            this.rootDirectory = rootDirectory;
        }

        // Loads rootDirectory/NAME.* (backslashes taken as separators): a texture from its image,
        // a font from the Size of its .spritefont file.
        public T Load<T>(string assetName)
        {
            string path = Path.Combine(rootDirectory, assetName.Replace('\\', '/'));
            string folder = Path.GetDirectoryName(path);
            string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null) throw new ContentLoadException("Error loading \"" + assetName + "\". File not found.");
            if (typeof(T) == typeof(SpriteFont)) return (T)(object)new SpriteFont((int)XDocument.Load(file).Descendants("Size").First());
            return (T)(object)new Texture2D(Path.GetFileName(path));
        }
    }

    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message) : base(message)
        {
        }
    }
}

namespace Microsoft.Xna.Framework.Input.Touch
{
    public static class TouchPanel
    {
        // The touches that the phone holds this frame.
        internal static TouchCollection Touches = new TouchCollection();

        public static TouchCollection GetState()
        {
            return Touches;
        }
    }

    public class TouchCollection : List<TouchLocation>
    {
    }

    public struct TouchLocation
    {
        internal TouchLocation(int id, Vector2 position)
        {
            Id = id;
            Position = position;
        }

        public int Id { get; }
        public Vector2 Position { get; }
    }
}
