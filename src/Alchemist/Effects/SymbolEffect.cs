/*
 * Draws one 64-pixel cell of a symbol sprite sheet that grows and fades a little on each Update
 * call; the three-argument Init sets the position and cell.
 */
using Microsoft.Xna.Framework;
using Reactor;

namespace Alchemy.Effects
{
    public class SymbolEffect : TimedEffect
    {
        bool FadeIn, Stop;
        float scale;
        R2DVECTOR Position;
        int symbol, color;
        public float alpha = 0.95f;

        public SymbolEffect()
        {
        }

        public override void Init()
        {
            base.Init();
        }

        public void Init(R2DVECTOR Position, int Symbol, int Color)
        {
            this.Position = Position;
            this.symbol = Symbol;
            this.color = Color;
            base.Init();
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public override void Update()
        {
            // Starting at 0.95, alpha reaches 0.85 after ten updates, while scale rises 0.1 per
            // update from zero.
            alpha -= 0.01f;
            scale += 0.1f;
        }

        public override void Render2D()
        {
            // Color picks the sheet column and symbol the row; the quad grows by 32*scale on every
            // side of its unscaled square, so at scale 1 it spans X-32 to X+96.
            RScreen2D.Instance.Draw_Texture2D(Textures.Symbols, (int)Position.X - (int)(32.0f * scale), (int)Position.Y-(int)(32.0f*scale), (int)(64.0f*(1.0f+scale)), (int)(64.0f * (1.0f + scale)), 64 * color, 64 * symbol, 64, 64, 1, 1, new R4DVECTOR(1, 1, 1, alpha));
        }

        public override void Render()
        {
            
        }
    }
}
