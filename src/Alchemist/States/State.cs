/*
 * Abstract base for game states: each subclass supplies reset, render, 2D render and update logic,
 * and inherits a game reference and a finished flag.
 */
namespace Alchemy
{
    #region Game States

    public abstract class State
    {
        public Reactor.RGame game;
        public bool IsFinished;
        public abstract void Reset();
        public abstract void Render();
        public abstract void Render2D();
        public abstract void Update();
    }

    #endregion
}
