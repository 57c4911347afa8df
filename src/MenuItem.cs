/*
 * Holds a screen position and label for one menu entry and draws that label in a fixed texture
 * font, choosing its colour from the game's trial state and its opacity from whether the pointer
 * is over it.
 */
using Reactor;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework;

namespace Alchemy
{
    public class MenuItem
    {
        /// <summary>
        /// Drawing position; Render casts X and Y to int, so any fractional part is dropped before
        /// drawing.
        /// </summary>
        public R2DVECTOR Location;
        /// <summary>
        /// Set by the caller; Render draws at alpha 1 when true and 0.75 when false.
        /// </summary>
        public bool MouseOver {get;set;}
        public int Width {get;set;}
        public int Height {get;set;}

        //Constructor
        public MenuItem(R2DVECTOR Location)
        {
            // Text stays null until it is assigned through the property.
            this.Location = Location;
        }
        public MenuItem(R2DVECTOR Location, string Text)
        {
            this.Location = Location;
            this.Text = Text;
        }

        public string Text
        {
            get;
            set;
        }

        public void Render()
        {
            // In trial mode, the two entries matched below are drawn at half brightness (0.5 per
            // channel) and every other entry is drawn white.
            if (GameState.game.IsTrialMode())
            {
                // Exact, case-sensitive comparison, so a label with different casing or spacing is
                // drawn white.
                if (Text == "High Scores" || Text == "Multiplayer")
                {
                    if (MouseOver)
                    {
                        RScreen2D.Instance.Draw_TextureFont(Fonts.BravavoFont, (int)Location.X, (int)Location.Y,
                            Text, new R4DVECTOR(.5f, .5f, .5f, 1));
                    }
                    else
                    {
                        RScreen2D.Instance.Draw_TextureFont(Fonts.BravavoFont, (int)Location.X, (int)Location.Y,
                            Text, new R4DVECTOR(.5f, .5f, .5f, .75f));
                    }
                }
                else
                {
                    if (MouseOver)
                    {
                        RScreen2D.Instance.Draw_TextureFont(Fonts.BravavoFont, (int)Location.X, (int)Location.Y,
                            Text, new R4DVECTOR(1f, 1f, 1f, 1));
                    }
                    else
                    {
                        RScreen2D.Instance.Draw_TextureFont(Fonts.BravavoFont, (int)Location.X, (int)Location.Y,
                            Text, new R4DVECTOR(1f, 1f, 1f, .75f));
                    }
                }
            }
            else
            {
                // Outside trial mode every entry is white, differing only in hover alpha.
                if (MouseOver)
                {
                    RScreen2D.Instance.Draw_TextureFont(Fonts.BravavoFont, (int)Location.X, (int)Location.Y,
                        Text, new R4DVECTOR(1f, 1f, 1f, 1));
                }
                else
                {
                    RScreen2D.Instance.Draw_TextureFont(Fonts.BravavoFont, (int)Location.X, (int)Location.Y,
                        Text, new R4DVECTOR(1f, 1f, 1f, .75f));
                }
            }
        }

        public void Update()
        {
        }
    }
}
