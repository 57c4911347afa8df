/*
 * Animates one game tile between screen positions and draws it from a sprite sheet. Vector is the
 * target on screen and LastVector is where the tile is drawn. Drop, SetBoardPosition and Kill each
 * set a target, and every Update call eases the drawn position toward it until it snaps into
 * place.
 */
using System;
using Reactor;
namespace Alchemy
{
    public class Tile : IDisposable
    {
        public int Color;
        public int Symbol;
        /// <summary>
        /// LastVector is the drawn position and Vector is the target it moves toward.
        /// </summary>
        private R2DVECTOR LastVector, Vector;
        public R2DVECTOR BoardPosition, LastBoardPosition;
        private R2DVECTOR NextBoardPosition;
        private float speed = 0f, velocity = 0f;
        public bool MouseOver, IsMoving, IsSelected;
        public float spin;

        public void Drop(R2DVECTOR Position)
        {
            speed = 0f;
            // Lower targets get a larger velocity, so they speed up faster; for example Y 320
            // gives 1.6.
            velocity = 0.005f * Position.Y;
            LastVector = Position;
            Vector = Position;
            // The tile starts 64 pixels above the screen, in the target's column.
            LastVector.Y = -64;
            IsMoving = true;
        }

        public void Kill()
        {
            // put off-screen
            Vector.Y = GameState.game.Reactor.GetViewport().Height;
        }

        public void Dispose()
        {
            
        }

        public R2DVECTOR Position()
        {
            return LastVector;
        }

        public void SetBoardPosition(R2DVECTOR Position)
        {
            LastBoardPosition = BoardPosition;
            BoardPosition = Position;
            IsMoving = true;
            IsSelected = false;
            speed = 0f;
            velocity = 1.65f;
            // Board cells are 64 pixels apart from the board's Top corner; for example cell (2,3)
            // maps to Top plus (128,192).
            Vector = new R2DVECTOR(GameBoard.Instance.Top.X + (Position.X * 64), GameBoard.Instance.Top.Y + (Position.Y * 64));
        }

        public void Render(ref bool symbols)
        {
            if (symbols)
            {
                // Color picks the sheet column and Symbol the row, each 64 pixels wide.
                RScreen2D.Instance.Draw_Texture2D(Textures.Symbols, (int)LastVector.X, (int)LastVector.Y, 64, 64, 64 * Color, 64 * Symbol, 64, 64, 1, 1, new R4DVECTOR(1f, 1f, 1f, 1f));
            }
            else
                RScreen2D.Instance.Draw_Texture2D(Textures.Tiles, (int)LastVector.X, (int)LastVector.Y, 64, 64, 64 * Color, 64 * Symbol, 64, 64, 1, 1, new R4DVECTOR(1f, 1f, 1f, 1f)); 
        }

        public void Swap(R2DVECTOR Boardposition)
        {
            SetBoardPosition(Boardposition);
        }

        public void Update()
        {
            // Speed builds up by 0.01*velocity each call, so the lerp step (0.5*speed) grows with
            // each frame of movement. With velocity 1.65 the first step covers about 0.8% of the
            // remaining distance.
            speed += 0.01f * velocity;
            spin += 0.005f;

            if (LastVector.Y == GameState.game.Reactor.GetViewport().Height)
            {
                Dispose();
                return;
            }

            if (LastVector != Vector)
            {
                R2DVECTOR.Lerp(ref LastVector, ref Vector, 0.5f * speed, out LastVector);
                // Within 0.1 pixel of the target on both axes, the tile snaps to it exactly and
                // stops moving, which ends the != test above.
                if (((Vector.Y - 0.1f) < LastVector.Y && (Vector.Y + 0.1f) > LastVector.Y) && ((Vector.X - 0.1f) < LastVector.X && (Vector.X + 0.1f) > LastVector.X))
                {
                    LastVector.Y = Vector.Y;
                    LastVector.X = Vector.X;
                    IsMoving = false;
                }
            }
            else if (IsMoving)
            {
                // Clears the moving flag that a target set when the drawn position already matched
                // it.
                IsMoving = false;
            }
        }

    }
}
