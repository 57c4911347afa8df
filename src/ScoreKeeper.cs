/*
 * Shows floating score labels and text messages over the game board. AddScore credits a player and
 * queues a "+value" label, and AddMessage queues a centred text line, both placed from board cell
 * coordinates. Each Update drifts every entry by half its Delta, counts its Time down from 200 and
 * drops it once Time falls below zero. Render draws what remains with alpha Time * 0.01, so
 * entries fade as they expire. All state lives on the shared Instance, set by the first
 * ScoreKeeper constructed.
 */
using System.Collections.Generic;
using Reactor;

namespace Alchemy
{
    public class ScoreKeeper
    {
        private List<Score> _scores;
        private List<Message> _messages;
        
        private int score;

        public static ScoreKeeper Instance { get; set; }

        /// <summary>
        /// Only the first construction sets Instance and creates the lists; later objects have no
        /// lists of their own.
        /// </summary>
        public ScoreKeeper()
        {
            if (Instance == null)
            {
                Instance = this;
                _scores = new List<Score>();
                _messages = new List<Message>();
            }
        }



        public void Reset()
        {
            // Replaces both lists and zeroes the private total; each Character's Score, which
            // AddScore changes, is not reset here.
            Instance._scores = new List<Score>();
            Instance._messages = new List<Message>();
            Instance.score = 0;
        }

        public void AddMessage(string Message, R2DVECTOR Position, R2DVECTOR Delta, RFONT font)
        {
            Message m = new Message();
            m.message = Message;

            R2DVECTOR MessageSize = font.Measure(Message);

            // Cells are 64 pixels, and adding 32 reaches the cell's centre; half the measured text
            // size is then subtracted to centre the text. With Top at (100, 50) and cell (2, 3),
            // the centre is (260, 274), so an 80x20 message starts at (220, 264).
            R2DVECTOR Pos = new R2DVECTOR(GameBoard.Instance.Top.X + (Position.X * 64),
                GameBoard.Instance.Top.Y + Position.Y * 64);

            Pos.X += 32;
            Pos.Y += 32;

            m.Position = Pos - (MessageSize / 2);
            m.Delta = Delta;
            m.Font = font;
            m.Time = 200;
            Instance._messages.Add(m);
        }

        public void AddScore(Character Player,int Value, R2DVECTOR BoardPosition, R2DVECTOR Delta, int Color)
        {
            // The player's Score changes immediately; the queued label is display only.
            Player.Score += Value;

            Score s = new Score();

            s.Time = 200;
            s.Value = Value;

            R2DVECTOR Position = new R2DVECTOR(GameBoard.Instance.Top.X + (BoardPosition.X * 64),
                GameBoard.Instance.Top.Y + BoardPosition.Y * 64);

            Position.X += 32;
            Position.Y += 32;

            s.Location = Position;
            s.Delta = Delta;
            s.Color = Color;
            Instance._scores.Add(s);
        }

        public void Update()
        {
            // Each Update moves an entry by half its Delta and ages it by one. Starting at Time
            // 200, it survives 201 updates, so Delta (0, -2) carries it about 200 pixels up.
            for (int i = 0; i < Instance._scores.Count; ++i)
            {
                Score s = Instance._scores[i];
                s.Location += s.Delta * .5f;
                s.Time--;
                if (s.Time < 0)
                {
                    // Stepping i back after RemoveAt keeps the element that shifted into slot i
                    // from being skipped.
                    _scores.RemoveAt(i);
                    i--;
                }
                else
                {
                    // Writes the updated entry back; if the element type is a struct, the indexer
                    // returns a copy, and the move and countdown would otherwise be lost.
                    _scores[i] = s;
                }
            }

            for (int i = 0; i < Instance._messages.Count; ++i)
            {
                Message m = Instance._messages[i];
                m.Position += m.Delta*.5f;
                m.Time--;
                if (m.Time < 0)
                {
                    Instance._messages.RemoveAt(i);
                    i--;
                }
                else
                {
                    Instance._messages[i] = m;
                }
            }
            // Releases spare list capacity left by removed entries.
            Instance._scores.TrimExcess();
            Instance._messages.TrimExcess();
        }

        public void Render()
        {
            // Any drawing error ends this frame's score and message drawing without being
            // reported.
            try
            {
                foreach (Score Score in Instance._scores)
                {
                    // Color values 0 to 4 each select a fixed RGB tint, and any other value gives
                    // light grey. Alpha Time * 0.01 is 2.0 at creation, 1.0 at Time 100 and 0 on
                    // an entry's last frame.
                    if (Score.Color == 0)
                    {
                        RScreen2D.Instance.Draw_TextureFont(Fonts.Score, (int)Score.Location.X, (int)Score.Location.Y,
                            string.Format("+{0}", Score.Value), new R4DVECTOR(.5f, 0, 0, Score.Time * .01f));
                    }
                    else if (Score.Color == 1)
                    {
                        RScreen2D.Instance.Draw_TextureFont(Fonts.Score, (int)Score.Location.X, (int)Score.Location.Y,
                            string.Format("+{0}", Score.Value), new R4DVECTOR(.62f, .44f, 0, Score.Time * .01f));
                    }
                    else if (Score.Color == 2)
                    {
                        RScreen2D.Instance.Draw_TextureFont(Fonts.Score, (int)Score.Location.X, (int)Score.Location.Y,
                            string.Format("+{0}", Score.Value), new R4DVECTOR(.3f, .38f, 0, Score.Time * .01f));
                    }
                    else if (Score.Color == 3)
                    {
                        RScreen2D.Instance.Draw_TextureFont(Fonts.Score, (int)Score.Location.X, (int)Score.Location.Y,
                            string.Format("+{0}", Score.Value), new R4DVECTOR(0, .34f, .43f, Score.Time * .01f));
                    }
                    else if (Score.Color == 4)
                    {
                        RScreen2D.Instance.Draw_TextureFont(Fonts.Score, (int)Score.Location.X, (int)Score.Location.Y,
                           string.Format("+{0}", Score.Value), new R4DVECTOR(.1f, .12f, .15f, Score.Time * .01f));
                    }
                    else
                    {
                        RScreen2D.Instance.Draw_TextureFont(Fonts.Score, (int)Score.Location.X, (int)Score.Location.Y,
                             string.Format("+{0}", Score.Value), new R4DVECTOR(.8f, .8f, .8f, Score.Time * .01f));
                    }
                }


                // Each message is drawn twice: a black copy shifted 2 pixels right and down, then
                // the yellow text on top, both fading with the same alpha.
                foreach (Message Message in Instance._messages)
                {
                    //Outline
                    RScreen2D.Instance.Draw_TextureFont(Message.Font, (int)Message.Position.X + 2, (int)Message.Position.Y + 2,
                            Message.message, new R4DVECTOR(0, 0, 0, Message.Time * .01f));

                    RScreen2D.Instance.Draw_TextureFont(Message.Font, (int)Message.Position.X, (int)Message.Position.Y,
                            Message.message, new R4DVECTOR(.75f, .75f, 0, Message.Time * .01f));
                }
            }
            catch
            {
            }
        }
    }
}
