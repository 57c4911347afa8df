/*
 * Holds the running game's active screen state and forwards each frame's Render, Render2D and
 * Update calls to it. The constructor stores the game, registers itself as the static Instance and
 * starts in a LoadingState. A successor is queued with QueueState and swapped in by Update once
 * the current state reports IsFinished. A state must therefore queue its successor before
 * finishing, or currentState is set to null.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Reactor;

namespace Alchemy
{
    /// <summary>
    /// The current game state of the running game
    /// </summary>
    public enum CurrentGameState
    {
        LOADING,
        MAINMENU,
        NEWGAME,
        OPTIONS,
        CREDITS,
        BUY,
        CHARACTERCREATION,
        GAME,
        HIGHSCORES
    }

    public static class Fonts
    {
        public static RFONT Title;
        public static RFONT Score;
        public static RFONT Credits;
        public static RFONT Menu;
        public static RFONT BravavoFont;
        public static RFONT TimerFont;
        public static RFONT Combo;
        public static RFONT CharacterNames;
    }

    public class GameState
    {
        public static Game1 game;

        public static GameState Instance { get; set; }

        /// <summary>
        /// Set to LOADING in the constructor and returned by GetState; switching currentState does
        /// not update it.
        /// </summary>
        private CurrentGameState state;

        private State currentState;
        private State nextState;

        public GameState(Game1 Game)
        {
            game = Game;
            GameState.Instance = this;
            GameState.Instance.state = CurrentGameState.LOADING;

            GameState.Instance.currentState = new LoadingState();
        }

        /// <summary>
        /// Replaces the active state at once without checking IsFinished, and leaves any queued
        /// nextState in place.
        /// </summary>
        public void SetState(State CurrentState)
        {
            GameState.Instance.currentState = CurrentState;
        }

        public void QueueState(State State)
        {
            GameState.Instance.nextState = State;
        }

        public CurrentGameState GetState()
        {
            return state;
        }

        public State GetStateObject()
        {
            return currentState;
        }

        public void Render()
        {
            GameState.Instance.currentState.Render();
        }

        public void Render2D()
        {
            GameState.Instance.currentState.Render2D();
        }

        public void Update()
        {
            GameState.Instance.currentState.Update();

            // The swap runs after Update, so a finishing state still completes its last Update;
            // nextState is cleared so that a queued state is used only once.
            if (GameState.Instance.currentState.IsFinished)
            {
                GameState.Instance.currentState = nextState;
                nextState = null;
            }

        }

    }
}
