/*
 * Scrolls the 720x1280 credits image up from the viewport's bottom edge, centered horizontally. It
 * exits the game once the image has scrolled past the top, or on an A press after the image has
 * risen a short way.
 */
using Reactor;
using Alchemy;
using Microsoft.Xna.Framework.Input;

namespace Alchemy
{
    public class CreditsState : State
    {
        private bool started = false;
        private float y = REngine.Instance.GetViewport().Height;

        public override void Render()
        {
        }

        public override void Reset()
        {
        }

        public override void Render2D()
        {
            float x = REngine.Instance.GetViewport().Width / 2.0f;
            x = x - (720 / 2);
            RScreen2D.Instance.Draw_Texture2D(Textures.Credits, (int)x, (int)y, 720, 1280, 1, 1);
        }

        public override void Update()
        {
            bool clickDown = RInput.Instance.GetControllerState(GameState.game.PlayerIndex).IsButtonDown(Buttons.A);
            
            if (!started)
            {
                y = REngine.Instance.GetViewport().Height;
                started = true;
            }
            else
            {
                // At 0.8 pixels per update, a 720-high viewport allows skipping once y drops below
                // 600, which is 150 updates after starting.
                y -= 0.8f;
                if (y < -1 * (1280) || (clickDown && y < REngine.Instance.GetViewport().Height / 1.2))
                {
                    GameState.game.Exit();
                }
            }
        }
    }
}
