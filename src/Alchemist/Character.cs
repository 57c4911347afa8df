/*
 * Tracks one player or opponent's face, score, health and level, and draws their side panel each
 * frame. The constructor seeds one Random shared by every Character and picks a random avatar cell
 * and colour specialty. Render draws the background panel, then either the signed-in gamer's
 * profile picture (found once and cached) or a cell of the avatar sheet, then the name, the
 * shadowed score and, in two-player games, a turn highlight. Update turns accumulated experience
 * into a level and raises LevelUp when the level rises.
 */
using System;
using Reactor;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;


namespace Alchemy
{
    public class Character
    {
        /// <summary>
        /// Shared by all characters and created by the first constructor call, so later characters
        /// keep drawing from the same sequence.
        /// </summary>
        public static Random random;

        private string _name;
        private int _charw, _charh;
        private int _colorSpecialty;
        private int _exp;
        private int _health, _score, _level;
        private string _title;
        private bool _isPlayer;
        /// <summary>
        /// Cached profile picture texture: 0 means no lookup has run yet, and -1 means no signed-in
        /// gamer matched Name.
        /// </summary>
        private int profileID = 0;

        public EventHandler LevelUp;

        public Character(bool trial)
        {
            // Random.Next's upper bound is exclusive, so a full game picks avatar columns 0-8 and
            // rows 0-3, while a trial game only uses rows 0-1.
            if(random == null)
            {
                random = new Random((int)DateTime.Now.Ticks);
            }

            if(!trial)
            {
                _charw = random.Next(0, 9);
                _charh = random.Next(0, 4);
            }
            else
            {
                _charw = random.Next(0, 9);
                _charh = random.Next(0, 2);
            }
            _exp = 0;
            _score = 0;
            _health = 100;
            // Gives a specialty from 0 to 4.
            _colorSpecialty = random.Next(0, 5);
            PlayerNumber = 0;
        }

        public string Name { get { return _name; } set { _name = value; } }
        public string Title { get { return _title; } set { _title = value; } }
        public int Health { get { return _health; } set { _health = value; } }
        public bool IsPlayer { get { return _isPlayer; } set { _isPlayer = value; } }
        public int Score { get { return _score; } set { _score = value; } }
        public int Level { get { return _level; } set { _level = value; } }
        public int PlayerNumber { get; set; }
        public int ControllerNumber { get; set; }

        /// <summary>
        /// Picks a new avatar cell with its own ranges (columns 0-6, rows 0-7) and leaves score,
        /// level and specialty as they are.
        /// </summary>
        public void NewFace()
        {
            _charw = random.Next(0, 7);
            _charh = random.Next(0, 8);
        }

        public void Render(ref R2DVECTOR Position)
        {
            // Player 1's panel and avatar are mirrored.
            bool mirror = false;

            if (PlayerNumber == 1)
                mirror = true;

            RScreen2D.Instance.Draw_Texture2D(Textures.CharBG, (int)Position.X, (int)Position.Y, 228, 348, 0, 0, 228, 348, 1, 1,
                                              new R4DVECTOR(1f, 1f, 1f, 0.8f), 0f, mirror);

            if (PlayerNumber == 0)
            {
                // Player 0 tries a profile picture when it is the player or its name is not
                // "Opponent"; the other branch below needs both.
                if (IsPlayer || (Name != "Opponent"))
                {
                    if (profileID == 0)
                    {
                        int id = -1;
                        // If several signed-in gamers share the gamertag, the last one found wins;
                        // with no match the cache becomes -1 and the lookup is skipped in later
                        // frames.
                        foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                        {
                            if (gamer.Gamertag == Name)
                                id = RTextureFactory.Instance.GetGamerProfileTextureID((int)gamer.PlayerIndex);
                        }
                        profileID = id;
                    }

                    if (profileID == -1)
                    {
                        // The avatar sheet is a grid of 64x64 cells, drawn scaled to 80x80; for
                        // example _charw 3 and _charh 1 read the cell at (192, 64).
                        RScreen2D.Instance.Draw_Texture2D(Textures.Avatars, (int)(Position.X + 70), (int)(Position.Y + 30), 80, 80, _charw * 64, _charh * 64, 64, 64, 1, 1, new R4DVECTOR(1f, 1f, 1f, 1f), 0f, mirror);
                        RScreen2D.Instance.Draw_TextureFont(Fonts.CharacterNames, (int)(Position.X + 50), (int)(Position.Y + 125), Name);
                    }
                    else
                    {
                        RScreen2D.Instance.Draw_Texture2D(profileID, (int)(Position.X + 70), (int)(Position.Y + 30), 80, 80, 1, 1);
                        RScreen2D.Instance.Draw_TextureFont(Fonts.CharacterNames, (int)(Position.X + 50), (int)(Position.Y + 125), Name);
                    }
                }
                else
                {
                    RScreen2D.Instance.Draw_Texture2D(Textures.Avatars, (int)(Position.X + 70), (int)(Position.Y + 30), 80, 80, _charw * 64, _charh * 64, 64, 64, 1, 1,
                                                                new R4DVECTOR(1f, 1f, 1f, 1f), 0f, mirror);
                    RScreen2D.Instance.Draw_TextureFont(Fonts.CharacterNames, (int)(Position.X + 50), (int)(Position.Y + 125), Name);
                }

                // The score is drawn twice, first in black and then in white one pixel up and
                // left, which gives it a drop shadow.
                RScreen2D.Instance.Draw_TextureFont(Fonts.BravavoFont, (int)(Position.X + 45) + 15, (int)(Position.Y + 195), String.Format("{0}", _score), new R4DVECTOR(0f, 0f, 0f, 1f));
                RScreen2D.Instance.Draw_TextureFont(Fonts.BravavoFont, (int)(Position.X + 45) + 14, (int)(Position.Y + 194), String.Format("{0}", _score), new R4DVECTOR(1f, 1f, 1f, 1f));
            }
            else
            {
                if (IsPlayer && (Name != "Opponent"))
                {
                    if (profileID == 0)
                    {
                        int id = -1;
                        foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                        {
                            if (gamer.Gamertag == Name)
                                id = RTextureFactory.Instance.GetGamerProfileTextureID((int)gamer.PlayerIndex);
                        }
                        profileID = id;
                    }

                    if (profileID == -1)
                    {
                        RScreen2D.Instance.Draw_Texture2D(Textures.Avatars, (int)(Position.X + 87), (int)(Position.Y + 38), 80, 80, _charw * 64, _charh * 64, 64, 64, 1, 1, new R4DVECTOR(1f, 1f, 1f, 1f), 0f, mirror);
                        RScreen2D.Instance.Draw_TextureFont(Fonts.CharacterNames, (int)(Position.X + 50), (int)(Position.Y + 125), Name);
                    }
                    else
                    {
                        // Player 1's profile picture sits 10 pixels further right than player 0's,
                        // and its avatar-sheet fallback sits 17 pixels right and 8 down.
                        RScreen2D.Instance.Draw_Texture2D(profileID, (int)(Position.X + 80), (int)(Position.Y + 30), 80, 80, 1, 1);
                        RScreen2D.Instance.Draw_TextureFont(Fonts.CharacterNames, (int)(Position.X + 50), (int)(Position.Y + 125), Name);
                    }
                }
                else
                {
                    RScreen2D.Instance.Draw_Texture2D(Textures.Avatars, (int)(Position.X + 87), (int)(Position.Y + 38), 80, 80, _charw * 64, _charh * 64, 64, 64, 1, 1,
                                                                new R4DVECTOR(1f, 1f, 1f, 1f), 0f, mirror);
                    RScreen2D.Instance.Draw_TextureFont(Fonts.CharacterNames, (int)(Position.X + 50), (int)(Position.Y + 125), Name);
                }

                RScreen2D.Instance.Draw_TextureFont(Fonts.BravavoFont, (int)Position.X + 60, (int)Position.Y + 195, string.Format("{0}", _score), new R4DVECTOR(0f, 0f, 0f, 1f));
                RScreen2D.Instance.Draw_TextureFont(Fonts.BravavoFont, (int)Position.X + 59, (int)Position.Y + 194, string.Format("{0}", _score), new R4DVECTOR(1f, 1f, 1f, 1f));
            }

            // Only two-player games mark whose turn it is: a turn value of true highlights player
            // 0 and false highlights player 1, using a 40% opaque overlay.
            if(!GameBoard.Instance.solo)
            {
                if (PlayerNumber == 0 && GameBoard.Instance.turn == true)
                {
                    RScreen2D.Instance.Draw_Texture2D(Textures.SelectedTile, (int)Position.X + 54, (int)Position.Y - 4, 128, 128, 1, 1,
                                                                        new R4DVECTOR(1f, 1f, 1f, 0.4f));

                }
                else if (PlayerNumber == 1 && GameBoard.Instance.turn == false)
                {
                    RScreen2D.Instance.Draw_Texture2D(Textures.SelectedTile, (int)Position.X + 54, (int)Position.Y - 4, 128, 128, 1, 1,
                                                                      new R4DVECTOR(1f, 1f, 1f, 0.4f));

                }
            }
        }

        public void Update()
        {
            // Each 50 experience points is one level; for example 120 experience gives level 2.
            int newlvl = _exp / 50;

            if(_level < newlvl)
            {
                // LevelUp runs before _level is updated, so handlers still read the old Level. A
                // jump of several levels raises it only once.
                if (LevelUp != null)
                    LevelUp(this, null);

                _level = newlvl;


            }
            
        }

    }
}
