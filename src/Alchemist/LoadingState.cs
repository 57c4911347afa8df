/*
 * Plays a timed intro sequence and then reports that it has finished. Each Update call advances
 * one stage: the Reactor image fades out over 400 updates, the Sydafen image fades in through
 * sydafens, then fades out through sydafens2. After that comes a four-second text fade-in and then
 * a fade-out. Render2D reads the same counters to choose what to draw and at what alpha, so Update
 * must run for anything to change on screen.
 */
using System;
using Microsoft.Xna.Framework;

using Reactor;
using Microsoft.Xna.Framework.Graphics;

namespace Alchemy
{
    public class LoadingState : State
    {
        /// <summary>
        /// Set once sydafens2 reaches zero, and never cleared. It tells Render2D to switch to the
        /// paper background and the text.
        /// </summary>
        private bool sydafensover = false;

        public LoadingState()
        {

        }


        /// <summary>
        /// Drawn alpha is reactor / 400, so this fades the first image from 1 to 0.
        /// </summary>
        float reactor = 400f;
        /// <summary>
        /// Rises by 0.01 per update, so it passes 1 after about 100 updates and is then pinned at
        /// exactly 1f.
        /// </summary>
        float sydafens = 0.001f;
        float sydafens2 = 400f;

        float alpha = 0f;
        float offset = 0f;
        R2DVECTOR Position = R2DVECTOR.Zero;

        DateTime initialTime = DateTime.MinValue;
        public override void Render()
        {

        }
        /// <summary>
        /// Only clears IsFinished; the counters and initialTime keep their values.
        /// </summary>
        public override void Reset()
        {
            IsFinished = false;
        }
        public override void Update()
        {
            reactor -= 1f;
            if (reactor < 0)
            {
                sydafens += 0.01f;
                if (sydafens > 1f)
                {
                    sydafens = 1f;
                    sydafens2 -= 1f;
                    if (sydafens2 <= 0)
                    {
                        sydafensover = true;
                        
                        // Records the moment the text stage starts, on its first update only.
                        if (initialTime == DateTime.MinValue)
                        {
                            initialTime = DateTime.Now;
                        }

                        // For four seconds after initialTime, alpha and offset climb. After that,
                        // alpha falls by 0.005 per update until it goes below zero.
                        if (initialTime + new TimeSpan(0, 0, 4) < DateTime.Now)
                        {
                            alpha -= 0.005f;
                            if (alpha < 0f)
                            {
                                IsFinished = true;
                                return;
                            }
                        }
                        else
                        {
                            alpha += 0.005f;
                            offset += 0.005f;
                            if (alpha > 1)
                            {
                                alpha = 1f;
                            }
                            if (offset > 1)
                            {
                                offset = 1f;
                            }

                            // Centres the text block. For example, with a 1280-wide viewport and
                            // 400-wide text, X = 640 - 200 = 440.
                            R2DVECTOR dim = Fonts.BravavoFont.Measure("Bravavo Games\r\n   Presents");

                            try
                            {
                                Position.X = (GameState.game.Reactor.GetViewport().Width/2) - (int)(dim.X * 0.5f);
                                Position.Y = (GameState.game.Reactor.GetViewport().Height/2) - (int)(dim.Y * 0.5f);
                            }
                            catch { }
                        }
                    }
                }
            }
        }
        public override void Render2D()
        {
            try
            {
                if (reactor < 0f)
                {
                    if (sydafensover == true)
                    {
                        // The background is drawn 0.1 more opaque than the text.
                        RScreen2D.Instance.Draw_Texture2D(Textures.PaperBackground, 0, 0, GameState.game.Reactor.GetViewport().Width, GameState.game.Reactor.GetViewport().Height, 1, 1, new R4DVECTOR(1f, 1f, 1f, alpha + 0.1f));
                        // offset lifts the text by up to 60 pixels as it fades in.
                        RScreen2D.Instance.Draw_TextureFont(Fonts.BravavoFont, (int)Position.X, (int)Position.Y - (int)(offset * 60f),"Bravavo Games\r\n   Presents", new R4DVECTOR(0f, 0f, 0f, alpha), 0, R2DVECTOR.Zero, new R2DVECTOR(1f, 1f));
                    }
                    else if (sydafens != 1f)
                    {
                        RScreen2D.Instance.Draw_Texture2D(Textures.Sydafen, REngine.Instance.GetViewport().Width / 2 - 640, REngine.Instance.GetViewport().Height / 2 - 360, 1280, 720, 1, 1, new R4DVECTOR(1f, 1f, 1f, sydafens));
                    }
                    else
                    {
                        // Alpha equals sydafens2 / 400, falling from 1 to 0.
                        RScreen2D.Instance.Draw_Texture2D(Textures.Sydafen, REngine.Instance.GetViewport().Width / 2 - 640, REngine.Instance.GetViewport().Height / 2 - 360, 1280, 720, 1, 1, new R4DVECTOR(1f, 1f, 1f, 1f - ((400f - sydafens2) / 400f)));                    
                    }
                }
                else
                    RScreen2D.Instance.Draw_Texture2D(Textures.Reactor, REngine.Instance.GetViewport().Width / 2 - 640, REngine.Instance.GetViewport().Height / 2 - 360, 1280, 720, 1, 1, new R4DVECTOR(1f, 1f, 1f, 1f - ((400f - reactor) / 400f)));
            }
            catch { }
        }
    }
}
