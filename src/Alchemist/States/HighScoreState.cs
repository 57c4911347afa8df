/*
 * Shows the high-score table, records a finished player's score with a name typed on the on-screen
 * keyboard, and returns to the main menu after a confirm press. The constructor makes sure the
 * shared HighScoreKeeper exists and clears its last-added marker. AddScore or AddMultiScore opens
 * a keyboard prompt, and its callback appends the score and sets LastScore and AddedScore.
 * Render2D sorts the shared list and pulses the row matching LastScore. Update drives that pulse,
 * a shared cursor, and a countdown that saves scores before queuing the menu.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Reactor;
using Alchemy;
using Microsoft.Xna.Framework.GamerServices;

namespace Alchemy
{
    public class HighScoreState : State
    {
        public R2DVECTOR PlayerMousePos = new R2DVECTOR();
        private HighScoreKeeper scores;
        /// <summary>
        /// Grows by 0.1 each Update. A confirm press needs it above 10, which from the starting 10
        /// holds from the first update on.
        /// </summary>
        public float highTimer = 10f;
        /// <summary>
        /// Set by the first AddScore call, so only that call opens a keyboard prompt.
        /// </summary>
        private bool hit = false;
        private bool fadeDir = false;
        /// <summary>
        /// Alpha of the newest score's row, which Update sweeps between about 0 and 1.
        /// </summary>
        private float scoreFadeAlpha = 0f;
        /// <summary>
        /// Counts Update calls; pad input is read only once this exceeds 100.
        /// </summary>
        public int opening = 0;
        public bool MouseDown = false;
        public bool closing = false;
        public int close = 50;

        /// <summary>
        /// The lines after the null check read HighScoreKeeper.Instance, so it must be set once the
        /// 100 ms wait ends. Clearing LastScore and AddedScore keeps an entry from an earlier visit
        /// from being highlighted.
        /// </summary>
        public HighScoreState()
        {
            if (HighScoreKeeper.Instance == null)
            {
                scores = new HighScoreKeeper();
                System.Threading.Thread.Sleep(100);
            }
            HighScoreKeeper.Instance.LastScore = null;
            HighScoreKeeper.Instance.AddedScore = false;
            PlayerMousePos.X = REngine.Instance.GetViewport().Width * 0.5f;
            PlayerMousePos.Y = REngine.Instance.GetViewport().Height * 0.5f;
        }

        /// <summary>
        /// Blocks the calling thread, polling every 500 ms, until the keeper stops loading. The
        /// first call opens a prompt for controller 0 or 1 and leaves recording to
        /// EndShowKeyboardSingle. Later calls add the score at once under Player.Name. For any
        /// other ControllerNumber, the first call shows no prompt but still sets hit, so that call
        /// records nothing.
        /// </summary>
        public void AddScore(Character Player)
        {
            string Name = Player.Name;
            bool Adding = false;

            while (HighScoreKeeper.Instance.Loading)
            {
                System.Threading.Thread.Sleep(500);
            }
            if (!hit)
            {
                if (Player.ControllerNumber == 0)
                {
                    Guide.BeginShowKeyboardInput(PlayerIndex.One, "Enter Your Name",
                                        "Enter your name for the High Scores list", Player.Name,
                                        new AsyncCallback(EndShowKeyboardSingle),
                                        Player);
                }
                if (Player.ControllerNumber == 1)
                {
                    Guide.BeginShowKeyboardInput(PlayerIndex.Two, "Enter Your Name",
                                        "Enter your name for the High Scores list", Player.Name,
                                        new AsyncCallback(EndShowKeyboardSingle),
                                        Player);
                }
                hit = true;
                Adding = true;
            }

            if (!Adding)
            {
                HighScore score = new HighScore();
                score.Name = Name;
                score.Score = Player.Score;
                HighScoreKeeper.Instance.PlayerScores.Add(score);
                HighScoreKeeper.Instance.LastScore = score;
                HighScoreKeeper.Instance.AddedScore = true;
            }
        }

        /// <summary>
        /// The prompt's state is the Character. A completed prompt supplies the typed text, falling
        /// back to Player.Name when that is null; an incomplete one uses Player.Name. Both paths
        /// append the score and mark it as LastScore for highlighting.
        /// </summary>
        private void EndShowKeyboardSingle(IAsyncResult result)
        {
            var Player = (Character)result.AsyncState;
            if (result.IsCompleted)
            {
                string name = Guide.EndShowKeyboardInput(result) ?? Player.Name;
                HighScore score = new HighScore();
                score.Name = name;
                score.Score = Player.Score;
                HighScoreKeeper.Instance.PlayerScores.Add(score);
                HighScoreKeeper.Instance.LastScore = score;
                HighScoreKeeper.Instance.AddedScore = true;
            }
            else
            {
                string name = Player.Name;
                HighScore score = new HighScore();
                score.Name = name;
                score.Score = Player.Score;
                HighScoreKeeper.Instance.PlayerScores.Add(score);
                HighScoreKeeper.Instance.LastScore = score;
                HighScoreKeeper.Instance.AddedScore = true;
            }
        }

        /// <summary>
        /// Records the score the same way as EndShowKeyboardSingle; serves as the callback for
        /// AddMultiScore.
        /// </summary>
        private void EndShowKeyboardMulti(IAsyncResult result)
        {
            var Player = (Character)result.AsyncState;
            if (result.IsCompleted)
            {
                string name = Guide.EndShowKeyboardInput(result) ?? Player.Name;
                HighScore score = new HighScore();
                score.Name = name;
                score.Score = Player.Score;
                HighScoreKeeper.Instance.PlayerScores.Add(score);
                HighScoreKeeper.Instance.LastScore = score;
                HighScoreKeeper.Instance.AddedScore = true;
            }
            else
            {
                string name = Player.Name;
                HighScore score = new HighScore();
                score.Name = name;
                score.Score = Player.Score;
                HighScoreKeeper.Instance.PlayerScores.Add(score);
                HighScoreKeeper.Instance.LastScore = score;
                HighScoreKeeper.Instance.AddedScore = true;
            }
        }

        /// <summary>
        /// Chooses the pad by PlayerNumber and has no hit guard. Each call therefore opens a prompt
        /// for player 0 or 1, and other numbers do nothing.
        /// </summary>
        public void AddMultiScore(Character Player)
        {
            if (Player.PlayerNumber == 0)
            {
                Guide.BeginShowKeyboardInput(PlayerIndex.One, "Enter Your Name",
                                        "Enter your name for the High Scores list", Player.Name,
                                        new AsyncCallback(EndShowKeyboardMulti),
                                        Player);
            }
            if (Player.PlayerNumber == 1)
            {
                Guide.BeginShowKeyboardInput(PlayerIndex.Two, "Enter Your Name",
                                        "Enter your name for the High Scores list", Player.Name,
                                        new AsyncCallback(EndShowKeyboardMulti),
                                        Player);
            }
        }

        public override void Render()
        {
        }

        public override void Reset()
        {
        }

        public override void Render2D()
        {
            try
            {

                R2DVECTOR ScreenSize = new R2DVECTOR(REngine.Instance.GetViewport().Width, REngine.Instance.GetViewport().Height);
                RScreen2D.Instance.Draw_Texture2D(Textures.Town, 0, 0, (int)ScreenSize.X, (int)ScreenSize.Y, 1, 1);
                // Centers the 1280x720 panel on the viewport whatever its size.
                RScreen2D.Instance.Draw_Texture2D(Textures.HighScores, (int)(ScreenSize.X * 0.5f - 640), (int)(ScreenSize.Y * 0.5f - 360), 1280, 720, 1, 1);
                R2DVECTOR position = new R2DVECTOR(REngine.Instance.GetViewport().Width * 0.5f, REngine.Instance.GetViewport().Height * 0.25f);
                // Sorts the shared list by score, highest first, on every draw and replaces it. So
                // i + 1 is the shown rank, and a score appended by a callback takes its place by
                // the next frame.
                HighScoreKeeper.Instance.PlayerScores = new List<HighScore>(HighScoreKeeper.Instance.PlayerScores.OrderByDescending(n => n.Score));

                int length = HighScoreKeeper.Instance.PlayerScores.Count;
                // At most 15 rows are drawn.
                if (length > 15)
                {
                    length = 15;
                }
                for (int i = 0; i < length; ++i)
                {
                    R2DVECTOR measure = Fonts.Credits.Measure(HighScoreKeeper.Instance.PlayerScores[i].Name);
                    // Stops early when a row would run past the bottom edge. Rows start at a
                    // quarter of the height and step by text height plus 5 pixels.
                    if (position.Y + measure.Y > ScreenSize.Y)
                        break;
                    if (HighScoreKeeper.Instance.AddedScore)
                    {
                        // Only the entry just added gets the pulsing alpha; the others keep the
                        // default tint.
                        if (HighScoreKeeper.Instance.PlayerScores[i] == HighScoreKeeper.Instance.LastScore)
                        {
                            R2DVECTOR measure2 = Fonts.Credits.Measure(HighScoreKeeper.Instance.PlayerScores[i].Score.ToString());
                            RScreen2D.Instance.Draw_TextureFont(Fonts.Credits, (int)(position.X - 200), (int)(position.Y), $"{i + 1}) {HighScoreKeeper.Instance.PlayerScores[i].Name}", new R4DVECTOR(1, 1, 1, scoreFadeAlpha));
                            // Right-aligns the score one pixel left of position.X + 200. For
                            // example, a 60-pixel score at center 640 starts at 840 - 61 = 779.
                            RScreen2D.Instance.Draw_TextureFont(Fonts.Credits, (int)(position.X + 200) - ((int)measure2.X + 1), (int)(position.Y), $"{HighScoreKeeper.Instance.PlayerScores[i].Score}", new R4DVECTOR(1, 1, 1, scoreFadeAlpha));
                        }
                        else
                        {
                            R2DVECTOR measure3 = Fonts.Credits.Measure(HighScoreKeeper.Instance.PlayerScores[i].Score.ToString());
                            RScreen2D.Instance.Draw_TextureFont(Fonts.Credits, (int)(position.X - 200), (int)(position.Y), $"{i + 1}) {HighScoreKeeper.Instance.PlayerScores[i].Name}");
                            RScreen2D.Instance.Draw_TextureFont(Fonts.Credits, (int)(position.X + 200) - ((int)measure3.X + 1), (int)(position.Y), $"{HighScoreKeeper.Instance.PlayerScores[i].Score}");
                        }
                    }
                    else
                    {
                        R2DVECTOR measure3 = Fonts.Credits.Measure(HighScoreKeeper.Instance.PlayerScores[i].Score.ToString());
                        RScreen2D.Instance.Draw_TextureFont(Fonts.Credits, (int)(position.X - 200), (int)(position.Y), $"{i + 1}) {HighScoreKeeper.Instance.PlayerScores[i].Name}");
                        RScreen2D.Instance.Draw_TextureFont(Fonts.Credits, (int)(position.X + 200) - ((int)measure3.X + 1), (int)(position.Y), $"{HighScoreKeeper.Instance.PlayerScores[i].Score}");
                    }
                    position.Y += measure.Y + 5.0f;
                }
            }
            catch (Exception ex)
            {
                REngine.Instance.AddToLog(ex.ToString());
            }
        }

        public override void Update()
        {
            // Moves 0.1 per update and reverses at either bound, so one full pulse takes about 20
            // updates.
            if (fadeDir == false)
            {
                scoreFadeAlpha += 0.1f;
            }
            else
            {
                scoreFadeAlpha -= 0.1f;
            }

            if (scoreFadeAlpha >= 1f || scoreFadeAlpha <= 0f)
            {
                fadeDir = !fadeDir;
            }

            bool clickDown1 = false;
            bool clickDown2 = false;

            // Pads are ignored for the first 101 updates. Both controllers steer one shared cursor
            // by 5 pixels per update at full tilt, with stick Y inverted for screen space, and
            // copy it to the game's cursor.
            if (opening > 100)
            {
                GamePadState state = RInput.Instance.GetControllerState(0);
                if (state.IsConnected)
                {
                    PlayerMousePos.X += state.ThumbSticks.Left.X * 5;
                    PlayerMousePos.Y -= state.ThumbSticks.Left.Y * 5;
                    GameState.game.PlayerMousePos = PlayerMousePos;
                    clickDown1 = state.IsButtonDown(Buttons.A);
                }
                state = RInput.Instance.GetControllerState(1);
                if (state.IsConnected)
                {
                    PlayerMousePos.X += state.ThumbSticks.Left.X * 5;
                    PlayerMousePos.Y -= state.ThumbSticks.Left.Y * 5;
                    GameState.game.PlayerMousePos = PlayerMousePos;
                    clickDown2 = state.IsButtonDown(Buttons.A);
                }
            }

            if (MouseDown)
            {
                if (clickDown1 || clickDown2)
                {
                    MouseDown = true;
                }
            }

            // MouseDown clears once neither pad holds A, and a press counts only while it is
            // false.
            if (MouseDown && !clickDown1 && !clickDown2)
            {
                MouseDown = false;
            }

            ++opening;
            highTimer += 0.1f;
            // A press plays a sound and starts a 50-update countdown; closing stops a second press
            // from restarting it.
            if (clickDown1 || clickDown2)
            {
                if (!MouseDown && highTimer > 10f && !closing)
                {
                    RSoundFactory.Instance.PlayEffect(Sounds.SuperCombo, 0.7f, 0f);
                    close = 50;
                    closing = true;
                }
            }

            if (closing)
            {
                --close;
            }
            // close drops below 0 on the 51st update after confirming. The scores are then saved
            // and a re-entry main menu that skips the player-index check is queued.
            if (close < 0)
            {
                HighScoreKeeper.Instance.Save();
                var MM = new MainMenuState();
                MM.ReEntry = true;
                MM.checkPlayerIndex = false;
                GameState.Instance.QueueState(MM);
                IsFinished = true;
            }
        }
    }
}
