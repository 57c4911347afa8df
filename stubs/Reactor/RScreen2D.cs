// Stand-in for the Reactor engine's 2D renderer (RScreen2D) and its fonts (RFONT).
// It draws nothing: it notes what each frame drew, in order, and prints the list when it changes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Reactor
{
    public class RFONT
    {
        private const int CharacterWidth = 16;
        private const int LineHeight = 24;

        /// <summary>
        /// The same plain measure for every font: a fixed width for each character of the longest line,
        /// a fixed height for each line.
        /// </summary>
        public R2DVECTOR Measure(string Text)
        {
            string[] lines = Text.Split('\n');
            int longest = lines.Max(line => line.TrimEnd('\r').Length);
            return new R2DVECTOR(longest * CharacterWidth, lines.Length * LineHeight);
        }
    }

    public class RScreen2D
    {
        public static RScreen2D Instance { get; private set; }

        private List<string> drawing = new List<string>();

        /// <summary>
        /// What the last whole frame drew: texture names, "texts" and rect.
        /// </summary>
        public List<string> Drawn { get; private set; }

        public RScreen2D()
        {
            Instance = this;
            Drawn = new List<string>();
        }

        public RFONT Create_TextureFont(string Name, string Path)
        {
            return new RFONT();
        }

        public void Draw_Texture2D(int TextureID, int X, int Y, int Width, int Height, int ScaleX, int ScaleY, R4DVECTOR Color = default(R4DVECTOR))
        {
            Note(RTextureFactory.Instance.GetName(TextureID));
        }

        public void Draw_Texture2D(int TextureID, int X, int Y, int Width, int Height, int SourceX, int SourceY, int SourceWidth, int SourceHeight,
            int ScaleX, int ScaleY, R4DVECTOR Color, float Rotation = 0f, bool Mirror = false)
        {
            Note(RTextureFactory.Instance.GetName(TextureID));
        }

        public void Draw_TextureFont(RFONT Font, int X, int Y, string Text, R4DVECTOR Color = default(R4DVECTOR))
        {
            if (!string.IsNullOrEmpty(Text))
            {
                Note("\"" + Text.Replace("\r\n", " ").Replace('\n', ' ') + "\"");
            }
        }

        public void Draw_TextureFont(RFONT Font, int X, int Y, string Text, R4DVECTOR Color, float Rotation, R2DVECTOR Center, R2DVECTOR Scale)
        {
            Draw_TextureFont(Font, X, Y, Text, Color);
        }

        public void Draw_Rect2D(int X, int Y, int Width, int Height, R4DVECTOR Color)
        {
            Note("rect");
        }

        private void Note(string Item)
        {
            if (drawing.Count == 0 || drawing[drawing.Count - 1] != Item)
            {
                drawing.Add(Item);
            }
        }

        internal void EndFrame(int Frame)
        {
            if (!drawing.SequenceEqual(Drawn))
            {
                Console.WriteLine("frame " + Frame + ": " + string.Join(" | ", drawing));
            }
            Drawn = drawing;
            drawing = new List<string>();
        }
    }
}
