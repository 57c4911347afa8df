/*
 * Runs one match screen. Render2D fades in the background, a static board image and a "Prepare For
 * Battle!" title, creates the board through InitBoard once the board fade passes 0.5, and counts
 * the match timer down while the board is unpaused. Update reads both gamepads each frame: Start
 * toggles pause, Back quits to the main menu, and after game over Y submits a high score and A
 * restarts. Update also drives GameBoard and EffectManager while time remains. The two methods
 * share the fade levels, the timer and the pause and game-over flags, so Update's game logic stays
 * idle until Render2D has raised boardalpha above 0.5. Leaving this screen always means queueing a
 * new state on GameState and setting IsFinished.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Reactor;

namespace Alchemy
{
    public class GameBoardState : State
    {
        /// <summary>
        /// Fade level for the background, raised by 0.1 per Render2D call and held at 1.
        /// </summary>
        private float bgalpha;
        /// <summary>
        /// Opacity of the board. It starts rising only once alpha reaches 1 and is capped at 0.78.
        /// Crossing 0.5 switches from the static board texture to the live GameBoard and enables
        /// Update's game logic.
        /// </summary>
        private float boardalpha;
        /// <summary>
        /// Main fade-in level for the background, timer text and title. It rises by 0.01 per
        /// Render2D call up to 1, so it takes about 100 frames.
        /// </summary>
        private float alpha;

        /// <summary>
        /// Match clock counting down. InitBoard sets it to ten minutes, or six for solo play in
        /// trial mode. Render2D subtracts 16 ms per frame while unpaused, so ten minutes lasts
        /// 37,500 frames.
        /// </summary>
        private TimeSpan timer;

        /// <summary>
        /// Opacity of the game-over texts, raised by 0.01 per Update once time has run out. Restart
        /// input is accepted only after it passes 1.
        /// </summary>
        private float gameoveralpha;
        /// <summary>
        /// Set when the timer goes below zero and cleared only by an A-button restart.
        /// </summary>
        private bool gameover;

        /// <summary>
        /// Countdown for the title, reduced by alpha each frame. The title stays fully faded in
        /// while this is above 50, then takes this value scaled by 0.01 as its opacity.
        /// </summary>
        private float timeTitleDisplayed = 200;

        /// <summary>
        /// Match setup read by InitBoard: the player count, the two player entries and the move
        /// limit.
        /// </summary>
        public GameBoardOptions options;

        public GameBoardState(GameBoardOptions Options)
        {
            options = Options;
        }

        /// <summary>
        /// Latches for the A button on pads 0 and 1, so holding A after a restart does not restart
        /// again every frame. Each latch clears when its button is seen up.
        /// </summary>
        bool SpacePressed;
        bool SpacePressed2;

        /// <summary>
        /// Latches for the Y button on pads 0 and 1. A Y press is acted on only while the matching
        /// latch is false.
        /// </summary>
        bool EnterPressed;
        bool EnterPressed2;

        /// <summary>
        /// Local pause flag, toggled together with GameBoard.Instance.paused by Start. The overlay
        /// and the timer follow the board's flag rather than this one.
        /// </summary>
        bool paused;
        /// <summary>
        /// Which pad caused the pause: 1 or 2, and 0 before any pause. Back on a pad quits from
        /// pause only when this is not the other pad's number.
        /// </summary>
        int whopaused;

        /// <summary>
        /// Start-button latches for pads 0 and 1, so one press toggles pause only once. Each latch
        /// clears when its pad reports Start up.
        /// </summary>
        public bool PausedPressed1;
        public bool PausedPressed2;

        /// <summary>
        /// Record the mode InitBoard chose: solo for one player with no second entry, twoplayer for
        /// two human players. Render2D uses solo to pick the dungeon background.
        /// </summary>
        public bool solo;
        public bool twoplayer;

        /// <summary>
        /// Draws only the effect layer; the board, overlays and texts are all drawn in Render2D.
        /// </summary>
        public override void Render()
        {
            if (EffectManager.Instance != null)
                EffectManager.Instance.Render();
        }

        public override void Update()
        {
            // All input handling waits until the board exists, and Render2D creates it only once
            // boardalpha passes 0.5.
            if (GameBoard.Instance != null)
            {
                // Clears the pad 0 Start latch on release, so the next pause toggle needs a new
                // press.
                if (PausedPressed1 == true)
                {
                    if (RInput.Instance.GetControllerState(0).IsConnected)
                    {
                        if (RInput.Instance.GetControllerState(0).IsButtonUp(Buttons.Start) == true)
                        {
                            PausedPressed1 = false;
                        }
                    }
                }
                // Each Y latch is cleared when its button is seen up on a connected pad.
                if ((EnterPressed == true) && RInput.Instance.GetControllerState(0).IsConnected && RInput.Instance.GetControllerState(0).IsButtonUp(Buttons.Y))
                {
                    EnterPressed = false;
                }
                else if ((EnterPressed2 == true) && RInput.Instance.GetControllerState(1).IsConnected && RInput.Instance.GetControllerState(1).IsButtonUp(Buttons.Y))
                {
                    EnterPressed = false;
                }
                // A Y press from either connected, unlatched pad acts only after game over,
                // handing a score to a new HighScoreState that is then queued.
                if (((EnterPressed == false) && RInput.Instance.GetControllerState(0).IsConnected && RInput.Instance.GetControllerState(0).IsButtonDown(Buttons.Y))
                    || ((EnterPressed2 == false) && RInput.Instance.GetControllerState(1).IsConnected && RInput.Instance.GetControllerState(1).IsButtonDown(Buttons.Y)))
                {
                    if (gameover == true)
                    {
                        // In a two-player match the higher score is submitted. On a tie Player2 is
                        // chosen, because the test is strictly greater.
                        if (GameBoard.Instance.twoPlayer)
                        {
                            Character player;
                            if (GameBoard.Instance.Player1.Score > GameBoard.Instance.Player2.Score)
                                player = GameBoard.Instance.Player1;
                            else
                                player = GameBoard.Instance.Player2;

                            HighScoreState score = new HighScoreState();
                            score.AddScore(player);

                            GameState.Instance.QueueState(score);
                            IsFinished = true;
                        }
                        else
                        {
                            // Against the non-human second player, a score is submitted only when
                            // Player1 strictly beats Player2. Otherwise Y does nothing and the
                            // screen stays.
                            if (GameBoard.Instance.solo == false)
                            {
                                Character player = null;

                                if (GameBoard.Instance.Player1.Score > GameBoard.Instance.Player2.Score)
                                    player = GameBoard.Instance.Player1;

                                if (player != null)
                                {
                                    HighScoreState score = new HighScoreState();
                                    score.AddScore(player);

                                    GameState.Instance.QueueState(score);
                                    IsFinished = true;
                                }
                            }
                            else
                            {
                                // Solo play always submits Player1's score.
                                Character player = GameBoard.Instance.Player1;

                                HighScoreState score = new HighScoreState();
                                score.AddScore(player);

                                GameState.Instance.QueueState(score);
                                IsFinished = true;
                            }
                        }
                    }
                }
                if (PausedPressed2 == true)
                {
                    if (RInput.Instance.GetControllerState(1).IsConnected)
                    {
                        if (RInput.Instance.GetControllerState(1).IsButtonUp(Buttons.Start))
                        {
                            PausedPressed2 = false;
                        }
                    }
                }
                // A fresh Start press on pad 0 toggles pause on both this state and the board and
                // records 1 as the pauser. If pads 0 and 1 both press Start in the same frame, the
                // two toggles cancel and whopaused ends at 2.
                if (PausedPressed1 == false)
                {
                    if (RInput.Instance.GetControllerState(0).IsConnected)
                    {
                        if (RInput.Instance.GetControllerState(0).IsButtonDown(Buttons.Start))
                        {
                            whopaused = 1;
                            paused = !paused;
                            GameBoard.Instance.paused = !GameBoard.Instance.paused;
                            PausedPressed1 = true;
                        }
                    }
                }
                // While the system Guide overlay is visible, an unpaused board is forced into
                // pause. whopaused keeps its old value; if no pause happened before, it is still 0
                // and either pad's Back can quit.
                if (Guide.IsVisible && !GameBoard.Instance.paused)
                {
                    paused = true;
                    GameBoard.Instance.paused = true;
                }
                if (PausedPressed2 == false)
                {
                    if (RInput.Instance.GetControllerState(1).IsConnected)
                    {
                        if (RInput.Instance.GetControllerState(1).IsButtonDown(Buttons.Start))
                        {
                            whopaused = 2;
                            paused = !paused;
                            GameBoard.Instance.paused = !GameBoard.Instance.paused;
                            PausedPressed2 = true;
                        }
                    }
                }

                // Back on pad 0 returns to a re-entered main menu while the board is paused by
                // anyone but pad 1, or after game over.
                if (RInput.Instance.GetControllerState(0).IsConnected)
                {
                    if (RInput.Instance.GetControllerState(0).IsButtonDown(Buttons.Back))
                    {
                        if ((GameBoard.Instance.paused == true) && (whopaused != 2))
                        {
                            MainMenuState state = new MainMenuState();
                            state.ReEntry = true;
                            state.checkPlayerIndex = false;
                            GameState.Instance.QueueState(state);
                            IsFinished = true;
                        }
                        else if (gameover == true)
                        {

                            MainMenuState state = new MainMenuState();
                            state.ReEntry = true;
                            state.checkPlayerIndex = false;
                            GameState.Instance.QueueState(state);
                            IsFinished = true;
                        }
                    }
                }
                // Same handling for pad 1: quitting from pause is refused when pad 0 caused the
                // pause.
                if (RInput.Instance.GetControllerState(1).IsConnected)
                {
                    if (RInput.Instance.GetControllerState(1).IsButtonDown(Buttons.Back))
                    {
                        if ((GameBoard.Instance.paused == true) && (whopaused != 1))
                        {
                            MainMenuState state = new MainMenuState();
                            state.ReEntry = true;
                            state.checkPlayerIndex = false;
                            GameState.Instance.QueueState(state);
                            IsFinished = true;
                        }
                        else if (gameover == true)
                        {

                            MainMenuState state = new MainMenuState();
                            state.ReEntry = true;
                            state.checkPlayerIndex = false;
                            GameState.Instance.QueueState(state);
                            IsFinished = true;
                        }
                    }
                }
            }

            // Game time runs only after the board has faded past 0.5, the same point at which
            // Render2D creates it.
            if (boardalpha > 0.5f)
            {
                // TimeSpan components carry the sign of the whole span, so all three stay
                // non-negative until the timer drops below zero. At exactly zero the board still
                // updates. One frame later the timer is -16 ms, Milliseconds is -16 and the match
                // ends.
                if (timer.Seconds >= 0 && timer.Minutes >= 0 && timer.Milliseconds >= 0)
                {
                    if (EffectManager.Instance != null)
                    {
                        EffectManager.Instance.Update();
                    }
                    if (GameBoard.Instance != null)
                        GameBoard.Instance.Update();
                }
                else
                {
                    // Time is up: the board and effects stop updating and the game-over texts fade
                    // in by 0.01 per Update.
                    gameover = true;
                    gameoveralpha += 0.01f;

                    // Restart input is read only after the fade completes, about 100 Updates after
                    // time runs out.
                    if (gameoveralpha > 1)
                    {
                        gameoveralpha = 1;

                        if (RInput.Instance.GetControllerState(0).IsConnected)
                        {
                            // Edge detection on A: a release clears the latch, and a press with
                            // the latch clear restarts.
                            if (RInput.Instance.GetControllerState(0).IsButtonUp(Buttons.A) && SpacePressed)
                            {
                                SpacePressed = false;
                            }
                            else if (RInput.Instance.GetControllerState(0).IsButtonDown(Buttons.A) && !SpacePressed)
                            {
                                SpacePressed = true;

                                // A restart resets the board and scores and sets ten minutes,
                                // whichever length InitBoard chose. Player2's score is left alone
                                // in solo play.
                                GameBoard.Instance.Reset();
                                GameBoard.Instance.Player1.Score = 0;
                                if (!GameBoard.Instance.solo)
                                    GameBoard.Instance.Player2.Score = 0;
                                gameover = false;
                                gameoveralpha = 0;
                                timer = TimeSpan.FromMinutes(10);
                            }
                        }

                        // Pad 1 can restart in the same way using its own latch.
                        if (RInput.Instance.GetControllerState(1).IsConnected)
                        {
                            if (RInput.Instance.GetControllerState(1).IsButtonUp(Buttons.A) && SpacePressed2)
                            {
                                SpacePressed2 = false;
                            }
                            else if (RInput.Instance.GetControllerState(1).IsButtonDown(Buttons.A) && !SpacePressed2)
                            {
                                SpacePressed2 = true;

                                GameBoard.Instance.Reset();
                                GameBoard.Instance.Player1.Score = 0;
                                if (!GameBoard.Instance.solo)
                                    GameBoard.Instance.Player2.Score = 0;
                                gameover = false;
                                gameoveralpha = 0;
                                timer = TimeSpan.FromMinutes(10);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds and configures a GameBoard from the options, then calls Init last, after the
        /// mode, move limit, size and position are set. Render2D calls this when GameBoard.Instance
        /// is null and uses GameBoard.Instance right afterwards.
        /// </summary>
        public void InitBoard()
        {
            GameBoard board = new GameBoard();

            // Three modes. Two humans; one human against a second entry marked as not a player; or
            // solo when options.Player2 is null. Only solo play in trial mode gets a six-minute
            // clock.
            if (options.NumPlayers == 2)
            {
                board.TwoPlayers(options.Player1, options.Player2);

                this.twoplayer = true;

                board.twoPlayer = true;

                timer = TimeSpan.FromMinutes(10);
            }
            else if (options.Player2 != null)
            {
                board.OnePlayer(options.Player1);
                this.twoplayer = false;

                board.twoPlayer = false;

                board.Player2.IsPlayer = false;

                timer = TimeSpan.FromMinutes(10);
            }
            else
            {
                this.solo = true;

                board.SoloPlayer(options.Player1);
                this.twoplayer = false;

                board.twoPlayer = false;

                if (GameState.game.IsTrialMode())
                    timer = TimeSpan.FromMinutes(6);
                else
                    timer = TimeSpan.FromMinutes(10);
            }
            // The per-move timer starts full, at the same limit.
            board.playerMoveLimit = options.playerMoveLimit;
            board.playerMoveTimer = options.playerMoveLimit;

            board.Width = 8;
            board.Height = 9;

            // Top is placed 256 left of and 320 above the viewport centre, then moved down 50. On
            // a 1280 by 720 viewport that gives (384, 90). It goes through a local copy that is
            // changed and assigned back.
            board.Top = new R2DVECTOR(GameState.game.Reactor.GetViewport().Width * 0.5f - 256, GameState.game.Reactor.GetViewport().Height * 0.5f - 320);
            R2DVECTOR top = board.Top;
            top.Y += 50;
            board.Top = top;
            board.Init();
        }

        /// <summary>
        /// Only clears IsFinished; the board, timer and fade levels keep their values.
        /// </summary>
        public override void Reset()
        {
            IsFinished = false;
        }

        /// <summary>
        /// Besides drawing, this advances state: the fades, the title countdown and the match timer
        /// all move once per call, so their speeds depend on the frame rate.
        /// </summary>
        public override void Render2D()
        {
            bgalpha += 0.1f;
            if (bgalpha > 1) bgalpha = 1;
            alpha += 0.01f;
            if (alpha > 1) alpha = 1;

            // boardalpha starts rising only once alpha has been clamped to exactly 1. The clamp
            // above keeps this equality reachable despite float rounding in the 0.01 steps.
            if (alpha == 1) boardalpha += 0.01f;
            if (boardalpha > 0.78f) boardalpha = 0.78f;

            // Over the first 100 frames alpha sums to about 50.5, leaving roughly 149.5. After
            // that the value drops by 1 per frame and passes 50 about 100 frames later.
            timeTitleDisplayed -= alpha;

            // The clock stops whenever the board is paused, including pauses forced by the Guide
            // or by a disconnected pad.
            if (GameBoard.Instance != null)
            {
                if(GameBoard.Instance.paused == false)
                    timer = timer.Subtract(TimeSpan.FromMilliseconds(16));
            }

            // x and y centre the title; y is only its starting height for the slide at the end.
            R2DVECTOR size = Fonts.Title.Measure("Prepare For Battle!");
            int x = (int)(GameState.game.Reactor.GetViewport().Width * 0.5f - size.X * 0.5f);
            int y = (int)(GameState.game.Reactor.GetViewport().Height * 0.5f - size.Y * 0.5f);

            // Top is the corner of a 1280 by 720 image centred in the viewport, used to place the
            // static board texture.
            R2DVECTOR Top = new R2DVECTOR(GameState.game.Reactor.GetViewport().Width * 0.5f - 640, GameState.game.Reactor.GetViewport().Height * 0.5f - 360);

            if (solo)
            {
                RScreen2D.Instance.Draw_Texture2D(Textures.DungeonBackground, 0, 0, GameState.game.Reactor.GetViewport().Width, GameState.game.Reactor.GetViewport().Height, 1, 1, new R4DVECTOR(1, 1, 1, alpha));
            }
            else
            {
                // A failure drawing the location background is logged and the frame goes on.
                try
                {
                    RScreen2D.Instance.Draw_Texture2D(Textures.CurrentLocation, 0, 0, GameState.game.Reactor.GetViewport().Width, GameState.game.Reactor.GetViewport().Height, 1, 1, new R4DVECTOR(1, 1, 1, alpha));
                }
                catch (Exception ex)
                {
                    REngine.Instance.AddToLog(ex.ToString());
                }
            }
            // Until boardalpha passes 0.5, only a static board image fades in, 50 pixels below
            // Top. After that the live board is created and drawn at the same opacity.
            if (boardalpha <= 0.5f)
            {
                RScreen2D.Instance.Draw_Texture2D(Textures.GameBoard, (int)Top.X, (int)Top.Y + 50, 1280, 720, 1, 1, new R4DVECTOR(1, 1, 1, boardalpha));
            }
            if (boardalpha > 0.5f)
            {
                if (GameBoard.Instance == null) InitBoard();
                GameBoard.Instance.Render(boardalpha);
                if (EffectManager.Instance != null)
                {
                    EffectManager.Instance.Render2D();
                }
                if ((gameover == false) && (GameBoard.Instance != null))
                {
                    // Seconds are padded to two digits, so 9 minutes 7 seconds shows as 9:07.
                    string seconds = timer.Seconds.ToString();
                    if (timer.Seconds < 10)
                        seconds = "0" + timer.Seconds;

                    R2DVECTOR timerSize = Fonts.TimerFont.Measure(timer.Minutes + ":" + seconds);

                    // A half-transparent black box, 2 pixels larger on each side, sits behind the
                    // timer text just above the board's top edge.
                    RScreen2D.Instance.Draw_Rect2D((int)(GameState.game.Reactor.GetViewport().Width * 0.5f - timerSize.X * 0.5f) - 2, (int)(GameBoard.Instance.Top.Y - timerSize.Y) - 2, (int)(timerSize.X + 4), (int)(timerSize.Y + 4), new R4DVECTOR(0, 0, 0, 0.5f));

                    RScreen2D.Instance.Draw_TextureFont(Fonts.TimerFont, (int)(GameState.game.Reactor.GetViewport().Width * 0.5f - timerSize.X * 0.5f), (int)(GameBoard.Instance.Top.Y - timerSize.Y) + 5, timer.Minutes + ":" + seconds, new R4DVECTOR(1, 1, 1, alpha));
                }
                // A 90% black overlay covers the screen during pause or game over.
                if (GameBoard.Instance.paused || gameover)
                {
                    RScreen2D.Instance.Draw_Rect2D(0, 0, REngine.Instance.GetViewport().Width, REngine.Instance.GetViewport().Height, new R4DVECTOR(0.0f, 0, 0, 0.9f));
                }
                if (GameBoard.Instance.paused)
                {
                    // The pause message is drawn twice: a black copy one pixel up and left as a
                    // shadow, then white on top.
                    string message = "  Player " + whopaused;

                    RScreen2D.Instance.Draw_TextureFont(Fonts.BravavoFont, (int)(GameState.game.Reactor.GetViewport().Width * 0.5f - Fonts.BravavoFont.Measure(message + " Paused\r\nPress Back to Quit").X * 0.5f)-1, (int)(GameState.game.Reactor.GetViewport().Height * 0.5f - Fonts.BravavoFont.Measure(message + " Paused\r\nPress Back to Quit").Y * 0.5f)-1, message + " Paused\r\nPress Back to Quit", new R4DVECTOR(0, 0, 0, 1));
                    RScreen2D.Instance.Draw_TextureFont(Fonts.BravavoFont, (int)(GameState.game.Reactor.GetViewport().Width * 0.5f - Fonts.BravavoFont.Measure(message + " Paused\r\nPress Back to Quit").X * 0.5f), (int)(GameState.game.Reactor.GetViewport().Height * 0.5f - Fonts.BravavoFont.Measure(message + " Paused\r\nPress Back to Quit").Y * 0.5f), message + " Paused\r\nPress Back to Quit", new R4DVECTOR(1, 1, 1, 1));
                }
                // While the controlling pad is disconnected, the board is paused every frame and
                // the pause is put down to player 1 until the pad returns. The local paused field
                // is not changed here.
                GamePadState mainPad = RInput.Instance.GetControllerState(GameState.game.PlayerIndex);
                if (!mainPad.IsConnected)
                {
                    R2DVECTOR message = Fonts.Menu.Measure("  Please Reconnect\r\nPlayer 1 Controller");
                    GameBoard.Instance.paused = true;
                    whopaused = 1;
                    RScreen2D.Instance.Draw_TextureFont(Fonts.BravavoFont, (int)(REngine.Instance.GetViewport().Width * 0.5f - message.X * 0.5f) - 2, (int)(REngine.Instance.GetViewport().Height * 0.7f - message.Y * 0.5f) - 2, "  Please Reconnect\r\nPlayer 1 Controller", new R4DVECTOR(0, 0, 0, 1));
                    RScreen2D.Instance.Draw_TextureFont(Fonts.BravavoFont, (int)(REngine.Instance.GetViewport().Width * 0.5f - message.X * 0.5f), (int)(REngine.Instance.GetViewport().Height * 0.7f - message.Y * 0.5f), "  Please Reconnect\r\nPlayer 1 Controller");
                }

                // In two-player mode the other pad index is checked the same way, and that pause
                // is put down to player 2.
                if (GameBoard.Instance.twoPlayer)
                {
                    if (GameState.game.PlayerIndex == 0)
                    {
                        mainPad = RInput.Instance.GetControllerState(1);
                    }
                    else
                    {
                        mainPad = RInput.Instance.GetControllerState(0);
                    }
                    if (!mainPad.IsConnected)
                    {
                        whopaused = 2;
                        GameBoard.Instance.paused = true;
                        R2DVECTOR message = Fonts.Menu.Measure("  Please Reconnect\r\nPlayer 2 Controller");
                        RScreen2D.Instance.Draw_TextureFont(Fonts.BravavoFont, (int)(REngine.Instance.GetViewport().Width * 0.5f - message.X * 0.5f) - 2, (int)(REngine.Instance.GetViewport().Height * 0.7f - message.Y * 0.7f) - 2, "  Please Reconnect\r\nPlayer 2 Controller", new R4DVECTOR(0, 0, 0, 1));
                        RScreen2D.Instance.Draw_TextureFont(Fonts.BravavoFont, (int)(REngine.Instance.GetViewport().Width * 0.5f - message.X * 0.5f), (int)(REngine.Instance.GetViewport().Height * 0.7f - message.Y * 0.7f), "  Please Reconnect\r\nPlayer 2 Controller");
                    }
                }

                // Result texts below "Game Over!". Two-player shows which player won and one
                // player against the computer side shows "You Win!" or "You Loose!". A tie shows
                // neither, and solo shows none.
                if (gameover)
                {
                    RScreen2D.Instance.Draw_TextureFont(Fonts.BravavoFont, (int)(GameState.game.Reactor.GetViewport().Width * 0.5f - Fonts.BravavoFont.Measure("Game Over!").X * 0.5f), (int)(GameState.game.Reactor.GetViewport().Height * 0.4f - Fonts.BravavoFont.Measure("Game Over!").Y * 0.5f), "Game Over!", new R4DVECTOR(1, 1, 1, gameoveralpha));
                    if (GameBoard.Instance.solo == false)
                    {
                        if ((GameBoard.Instance.Player1.Score > GameBoard.Instance.Player2.Score) && (GameBoard.Instance.twoPlayer))
                            RScreen2D.Instance.Draw_TextureFont(Fonts.BravavoFont, (int)(GameState.game.Reactor.GetViewport().Width * 0.5f - Fonts.BravavoFont.Measure("Player 1 Wins!").X * 0.5f), (int)(GameState.game.Reactor.GetViewport().Height * 0.5f - Fonts.BravavoFont.Measure("Player 1 Wins!").Y * 0.5f + Fonts.BravavoFont.Measure("Game Over!").Y + 10), "Player 1 Wins!", new R4DVECTOR(1, 1, 1, gameoveralpha));
                        if ((GameBoard.Instance.Player2.Score > GameBoard.Instance.Player1.Score) && (GameBoard.Instance.twoPlayer))
                            RScreen2D.Instance.Draw_TextureFont(Fonts.BravavoFont, (int)(GameState.game.Reactor.GetViewport().Width * 0.5f - Fonts.BravavoFont.Measure("Player 2 Wins!").X * 0.5f), (int)(GameState.game.Reactor.GetViewport().Height * 0.5f - Fonts.BravavoFont.Measure("Player 2 Wins!").Y * 0.5f + Fonts.BravavoFont.Measure("Game Over!").Y + 10), "Player 2 Wins!", new R4DVECTOR(1, 1, 1, gameoveralpha));
                        if ((GameBoard.Instance.Player1.Score > GameBoard.Instance.Player2.Score) && (!GameBoard.Instance.twoPlayer))
                            RScreen2D.Instance.Draw_TextureFont(Fonts.BravavoFont, (int)(GameState.game.Reactor.GetViewport().Width * 0.5f - Fonts.BravavoFont.Measure("You Win!").X * 0.5f), (int)(GameState.game.Reactor.GetViewport().Height * 0.5f - Fonts.BravavoFont.Measure("You Win!").Y * 0.5f + Fonts.BravavoFont.Measure("Game Over!").Y + 10), "You Win!", new R4DVECTOR(1, 1, 1, gameoveralpha));
                        if ((GameBoard.Instance.Player2.Score > GameBoard.Instance.Player1.Score) && (!GameBoard.Instance.twoPlayer))
                            RScreen2D.Instance.Draw_TextureFont(Fonts.BravavoFont, (int)(GameState.game.Reactor.GetViewport().Width * 0.5f - Fonts.BravavoFont.Measure("You Loose!").X * 0.5f), (int)(GameState.game.Reactor.GetViewport().Height * 0.5f - Fonts.BravavoFont.Measure("You Loose!").Y * 0.5f + Fonts.BravavoFont.Measure("Game Over!").Y + 10), "You Loose!", new R4DVECTOR(1, 1, 1, gameoveralpha));
                    }
                    // The high-score prompt appears for any two-player result, or when Player1
                    // leads the computer side.
                    if (GameBoard.Instance.solo == false && (GameBoard.Instance.Player2.Score < GameBoard.Instance.Player1.Score || GameBoard.Instance.twoPlayer))
                        RScreen2D.Instance.Draw_TextureFont(Fonts.Combo, (int)(GameState.game.Reactor.GetViewport().Width * 0.5f - Fonts.Combo.Measure("Press (Y) to Add High Score!").X * 0.5f), (int)(GameState.game.Reactor.GetViewport().Height * 0.8f - Fonts.Combo.Measure("Press (Y) to Add High Score!").Y), "Press (Y) to Add High Score!", new R4DVECTOR(1, 1, 1, gameoveralpha));
                    RScreen2D.Instance.Draw_TextureFont(Fonts.Combo, (int)(GameState.game.Reactor.GetViewport().Width * 0.5f - (Fonts.Combo.Measure("Press (A) to Reset!").X * 0.5f - 15f)), (int)(GameState.game.Reactor.GetViewport().Height * 0.9f - Fonts.Combo.Measure("Press (A) to Reset!").Y), "Press (A) to Reset!", new R4DVECTOR(1, 1, 1, gameoveralpha));
                }
            }
            // The title slides from its centred height towards 20% of the screen height as alpha
            // rises, clamped at 0.
            R2DVECTOR posNow = new R2DVECTOR(0, y);
            R2DVECTOR posEnd = new R2DVECTOR(0, (int)(GameState.game.Reactor.GetViewport().Height * 0.2f));
            int newy = (int)R2DVECTOR.Lerp(posNow, posEnd, alpha).Y;
            if (newy < 0)
                newy = 0;
            // Above 50 the title's opacity follows alpha. Below 50 its opacity is
            // timeTitleDisplayed times 0.01, so it drops to 0.5 at the switch and keeps falling.
            if (timeTitleDisplayed > 50)
                RScreen2D.Instance.Draw_TextureFont(Fonts.Title, x, newy, "Prepare For Battle!", new R4DVECTOR(1, 1, 1, alpha));
            else
                RScreen2D.Instance.Draw_TextureFont(Fonts.Title, x, newy, "Prepare For Battle!", new R4DVECTOR(1, 1, 1, timeTitleDisplayed * 0.01f));
        }


    }
}
