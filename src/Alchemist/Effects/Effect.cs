/*
 * Provides a base effect whose virtual Init, Update, Render, Render2D and Dispose hooks have empty
 * bodies, a timed subclass that keeps them empty, and a spell effect that does the drawing. A
 * caller gives a SpellEffect its position, color and effect index through Init. It then calls
 * Update each step to fade, grow and turn the sprite, and Render2D to draw it.
 */
using System;
using Reactor;

namespace Alchemy.Effects
{
    public class SpellType
    {
    }

    public class Effect : IDisposable
    {
        #region Base

        public Effect()
        {
        }

        public virtual void Init()
        {
        }

        public virtual void Render()
        {
        }

        public virtual void Dispose()
        {
        }

        public virtual void Render2D()
        {
        }

        public virtual void Update()
        {
        }

        #endregion
    }

    public class TimedEffect : Effect
    {
        #region Base

        public TimedEffect()
        {
        }

        public override void Init()
        {
        }

        public void SetTimerInterval(double interval)
        {
        }

        public void StartTimer()
        {
        }

        public void StopTimer()
        {
        }

        public override void Render()
        {
        }

        public override void Render2D()
        {
        }

        public override void Update()
        {
        }

        public override void Dispose()
        {
        }

        #endregion
    }

    public class SpellEffect : TimedEffect
    {
        #region Base

        private bool FadeIn;
        private bool Stop;
        /// <summary>
        /// Opacity, passed as the tint's fourth component. Update lowers it by 0.002 per call, so
        /// from 1 it reaches 0 after 500 calls; nothing clamps it.
        /// </summary>
        public float alpha = 1.0f;
        /// <summary>
        /// Starts at the field default of 0, so the sprite starts with no size and grows only
        /// through Update.
        /// </summary>
        private float scale;
        private float scalefactor;
        private float spin;
        private R2DVECTOR Position;
        private int symbol;
        private int color;
        private int effect;

        public SpellEffect() : base()
        { }

        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// Takes random values from the shared GameBoard source. scalefactor lands in (0.5, 1.0]: a
        /// NextDouble of 0.4 gives 1 - 0.2 = 0.8. spin starts in [-0.5, 0.5), so each sprite gets
        /// its own growth rate and turning direction.
        /// </summary>
        public void Init(R2DVECTOR Position, int Symbol, int Color, int Effect)
        {
            this.Position = Position;
            this.symbol = Symbol;
            this.color = Color;
            this.effect = Effect;
            this.scalefactor = 1.0f - ((float)GameBoard.Instance.Random.NextDouble()) * 0.5f;
            this.spin = ((float)GameBoard.Instance.Random.NextDouble()) - 0.5f;
            base.Init();
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// With scalefactor 0.8, scale gains 0.008 per call and reaches full size after 125 calls.
        /// spin moves 0.01 further from zero on its starting side; a start of exactly 0 counts as
        /// positive.
        /// </summary>
        public override void Update()
        {
            alpha -= 0.002f;
            scale += 0.01f * scalefactor;
            if (spin >= 0.0f)
            {
                spin += 0.01f;
            }
            else
            {
                spin -= 0.01f;
            }
        }

        /// <summary>
        /// Draws the whole 512x512 texture picked by effect, scaled and centered on Position. For
        /// example, scale 0.5 at (400, 300) draws 256x256 starting at (272, 172).
        /// </summary>
        public override void Render2D()
        {
            // The color index changes only the RGB tint. Values 0 to 4 each have their own tint,
            // and any other value takes the last branch.
            if (color == 0)
            {
                //red
                RScreen2D.Instance.Draw_Texture2D(Textures.SpellEffects[effect],
                    (int)Position.X - (int)(256 * scale),
                    (int)Position.Y - (int)(256 * scale),
                    (int)(512 * scale), (int)(512 * scale),
                    0, 0, 512, 512, 1, 1, new R4DVECTOR(0.5f, 0.0f, 0.0f, alpha), spin);
            }
            else if (color == 1)
            {
                //yellow
				RScreen2D.Instance.Draw_Texture2D(Textures.SpellEffects[effect],
					(int)Position.X - (int)(256 * scale),
					(int)Position.Y - (int)(256 * scale),
					(int)(512 * scale), (int)(512 * scale),
					0, 0, 512, 512, 1, 1,
					new R4DVECTOR(0.62f, 0.44f, 0.0f, alpha),
					spin);
            }
            else if (color == 2)
            {
                //green
				RScreen2D.Instance.Draw_Texture2D(Textures.SpellEffects[effect],
					(int)Position.X - (int)(256 * scale),
					(int)Position.Y - (int)(256 * scale),
					(int)(512 * scale), (int)(512 * scale),
					0, 0, 512, 512, 1, 1,
					new R4DVECTOR(0.3f, 0.38f, 0.0f, alpha),
					spin);
            }
            else if (color == 3)
            {
                //blue
				RScreen2D.Instance.Draw_Texture2D(Textures.SpellEffects[effect],
					(int)Position.X - (int)(256 * scale),
					(int)Position.Y - (int)(256 * scale),
					(int)(512 * scale), (int)(512 * scale),
					0, 0, 512, 512, 1, 1,
					new R4DVECTOR(0.0f, 0.34f, 0.43f, alpha),
					spin);
            }
            else if (color == 4)
            {
                //black
				RScreen2D.Instance.Draw_Texture2D(Textures.SpellEffects[effect],
					(int)Position.X - (int)(256 * scale),
					(int)Position.Y - (int)(256 * scale),
					(int)(512 * scale), (int)(512 * scale),
					0, 0, 512, 512, 1, 1,
					new R4DVECTOR(0.1f, 0.12f, 0.15f, alpha),
					spin);
            }
            else
            {
                //white
				RScreen2D.Instance.Draw_Texture2D(Textures.SpellEffects[effect],
					(int)Position.X - (int)(256 * scale),
					(int)Position.Y - (int)(256 * scale),
					(int)(512 * scale), (int)(512 * scale),
					0, 0, 512, 512, 1, 1,
					new R4DVECTOR(0.8f, 0.8f, 0.8f, alpha),
					spin);
            }
        }

        public override void Render()
        {
        }

        #endregion
    }
}
