/*
 * Runs the game's top-level loop on the Reactor engine. Init sets up the display and creates the
 * input, 2D screen, texture, sound and game-state objects. Load centres the cursor, loads a few
 * assets at once and hands the rest to a worker thread. That thread plays the theme, loads the
 * remaining textures, sounds and fonts, and queues the main menu only as its last step. Update
 * keeps the shared cursor, PlayerMousePos, clamped to the title-safe area, taking it from the
 * board or menu or moving it by gamepad while no state object exists, and then advances the state.
 * Render and Render2D draw the state and then the cursor on top, logging exceptions instead of
 * letting them escape.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Reactor;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;

namespace Alchemy
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : RGame
    {
        private RInput input;
        private RScene scene;
        private RScreen2D screen;
        private RTextureFactory textures;
        Random random = new Random();
        /// <summary>
        /// Drives the active screen; Update and Render2D treat a null GetStateObject result as
        /// having no screen yet, and pick cursor handling from its runtime type name.
        /// </summary>
        GameState state;
        private RSoundFactory sound;
        int Height, Width;
        bool Fullscreen;

        public int PlayerIndex = -1;

        public Game1()
        {
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// </summary>
        public override void Init()
        {
            // Configures the engine window and display first, then the objects below are created.
            // The system mouse is hidden and Escape no longer quits, so the drawn cursor texture
            // and the states handle all pointing and exiting.
            Reactor.Init3DGame(1280, 720, true);
            Reactor.SetXBox360Resolution(CONST_REACTOR_XBOX_RESOLUTION.CONST_REACTOR_XBOX_RESOLUTION_1080P);
            Reactor.ShowMouse(false);
            Reactor.SetWatermarkPosition(CONST_REACTOR_WATERMARK_POSITION.CONST_REACTOR_WATERMARK_POSITION_TOPRIGHT);
            Reactor.ShowFPS(false);
            Reactor.AllowEscapeQuit(false);
            scene = new RScene();
            screen = new RScreen2D();
            textures = new RTextureFactory();
            input = new RInput();
            // The state machine receives this game instance.
            state = new GameState(this);
            sound = new RSoundFactory();
            // Sound is initialised here, before Load's worker thread calls PlaySong and
            // CreateSoundEffect on it.
            sound.Initialize();
            // Only allocated here; Load moves it to the middle of the viewport.
            PlayerMousePos = new R2DVECTOR();
        }

        /// <summary>
        /// Cursor position that Render2D draws in single-player board play and in most other
        /// states. Update overwrites it from the board or main-menu cursor each frame, so other
        /// writes only last in states that Update leaves alone.
        /// </summary>
        public R2DVECTOR PlayerMousePos;

        /// <summary>
        /// Reports XNA's Guide.IsTrialMode flag for the running title.
        /// </summary>
        public bool IsTrialMode()
        {
            return Guide.IsTrialMode;
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        public override void Load()
        {
            // Centres the cursor on the viewport, so a 1280x720 viewport puts it at (640, 360).
            PlayerMousePos.X = Reactor.GetViewport().Width * 0.5f;
            PlayerMousePos.Y = Reactor.GetViewport().Height * 0.5f;

            // These textures and the first font load before the worker thread starts, so they are
            // ready for anything drawn while the rest is still loading.
            Textures.Sydafen = textures.LoadTexture("Textures\\carlsonics", "sydafens", CONST_RTEXTURE_TYPE.CONST_RTEXTURE_TYPE_2D);
            Textures.Reactor = textures.LoadTexture("Textures\\reactor", "reactor", CONST_RTEXTURE_TYPE.CONST_RTEXTURE_TYPE_2D);

            Textures.Cursor = textures.LoadTexture("Textures\\cursor", "Cursor", CONST_RTEXTURE_TYPE.CONST_RTEXTURE_TYPE_2D);
            Textures.PaperBackground = textures.LoadTexture("Textures\\paperbg", "paperbg", CONST_RTEXTURE_TYPE.CONST_RTEXTURE_TYPE_2D);
            //Load the fonts
            Fonts.BravavoFont = screen.Create_TextureFont("ReiserFont", "Fonts\\ReiserFont");

            // The remaining loading runs on a separate thread, so Load returns at once and the
            // game loop keeps running. Because the main menu is queued only at the end, no menu
            // appears before the assets it may draw exist.
            System.Threading.Thread thread = new System.Threading.Thread(delegate()
            {
                // Holding the left shoulder on controller 0 at this moment skips the music. If
                // reading the controller throws, the catch plays the music anyway.
                try
                {
                    if (!input.GetControllerState(0).IsButtonDown(Buttons.LeftShoulder))
                    {
                        sound.PlaySong("Audio\\The Alchemist Final", .4f);
                    }
                }
                catch
                {
                    sound.PlaySong("Audio\\The Alchemist Final", .4f);
                }
                Textures.MouseOver = textures.LoadTexture("Textures\\mouseover", "mouseover", CONST_RTEXTURE_TYPE.CONST_RTEXTURE_TYPE_2D);
                Textures.CharBG = textures.LoadTexture("Textures\\charbg", "charbg", CONST_RTEXTURE_TYPE.CONST_RTEXTURE_TYPE_2D);
                Textures.Tiles = textures.LoadTexture("Textures\\alchemy_tiles", "tiles", CONST_RTEXTURE_TYPE.CONST_RTEXTURE_TYPE_2D);
                Textures.Symbols = textures.LoadTexture("Textures\\alchemy_symbols", "symbols", CONST_RTEXTURE_TYPE.CONST_RTEXTURE_TYPE_2D);
                Textures.SelectedTile = textures.LoadTexture("Textures\\selected_tile", "selected_tile", CONST_RTEXTURE_TYPE.CONST_RTEXTURE_TYPE_2D);
                Textures.Town = textures.LoadTexture("Textures\\town", "town", CONST_RTEXTURE_TYPE.CONST_RTEXTURE_TYPE_2D);
                // Each array is sized to match its loop: 3 help pages, 8 location backgrounds
                // (location0 to location7) and 15 spell effects.
                Textures.Help = new int[3];
                Textures.Help[0] = textures.LoadTexture("Textures\\help0", "help0", CONST_RTEXTURE_TYPE.CONST_RTEXTURE_TYPE_2D);
                Textures.Help[1] = textures.LoadTexture("Textures\\help1", "help1", CONST_RTEXTURE_TYPE.CONST_RTEXTURE_TYPE_2D);
                Textures.Help[2] = textures.LoadTexture("Textures\\help2", "help2", CONST_RTEXTURE_TYPE.CONST_RTEXTURE_TYPE_2D);
                Textures.Credits = textures.LoadTexture("Textures\\credits", "credits", CONST_RTEXTURE_TYPE.CONST_RTEXTURE_TYPE_2D);
                Textures.DungeonBackground = textures.LoadTexture("Textures\\dungeon", "dungeon", CONST_RTEXTURE_TYPE.CONST_RTEXTURE_TYPE_2D);
                Textures.HighScores = textures.LoadTexture("Textures\\highscores", "highscores", CONST_RTEXTURE_TYPE.CONST_RTEXTURE_TYPE_2D);
                Textures.Locations = new int[8];
                for (int i = 0; i < 8; ++i)
                {
                    Textures.Locations[i] = textures.LoadTexture("Textures\\Backgrounds\\location" + i, "location" + i, CONST_RTEXTURE_TYPE.CONST_RTEXTURE_TYPE_2D);
                }
                Textures.Avatars = textures.LoadTexture("Textures\\avatar", "avatars", CONST_RTEXTURE_TYPE.CONST_RTEXTURE_TYPE_2D);

                Textures.SpellEffects = new int[15];
                for(int i = 0; i < 15; ++i)
                {
                    // File numbers start at 1 while asset names start at 0, so i = 0 loads
                    // Effects\effect1 under the name spelleffect0.
                    Textures.SpellEffects[i] = textures.LoadTexture("Textures\\Effects\\effect" + (i+1), "spelleffect"+i, CONST_RTEXTURE_TYPE.CONST_RTEXTURE_TYPE_2D);
                }

                Sounds.Slide = sound.CreateSoundEffect("Slide", "Audio\\Slides\\Reg Slide2");
                Sounds.Multiplyer = sound.CreateSoundEffect("Combo", "Audio\\Combos\\DarkMultiplier2x2");
                Sounds.Explode = sound.CreateSoundEffect("Explode", "Audio\\Combos\\Explosion 2 muffled");
                Sounds.SuperCombo = sound.CreateSoundEffect("Supercombo", "Audio\\Combos\\Pickup_GemBells03");
                Sounds.RedExplode = new int[3];
                for (int i = 0; i < 3; ++i)
                {
                    // Each tile colour gets three variants, stored at index 0 to 2 but loaded from
                    // files numbered 1 to 3; for example, Red Tile 1 lands in RedExplode[0].
                    Sounds.RedExplode[i] = sound.CreateSoundEffect("RedExplode" + (i+1), "Audio\\Tiles\\Red Tile " + (i+1));
                }
                Sounds.YellowExplode = new int[3];
                for (int i = 0; i < 3; ++i)
                {
                    Sounds.YellowExplode[i] = sound.CreateSoundEffect("YellowExplode" + (i + 1), "Audio\\Tiles\\Yellow Tile " + (i + 1));
                }
                Sounds.GreenExplode = new int[3];
                for (int i = 0; i < 3; ++i)
                {
                    Sounds.GreenExplode[i] = sound.CreateSoundEffect("GreenExplode" + (i + 1), "Audio\\Tiles\\Green Tile " + (i + 1));
                }
                Sounds.BlueExplode = new int[3];
                for (int i = 0; i < 3; ++i)
                {
                    Sounds.BlueExplode[i] = sound.CreateSoundEffect("BlueExplode" + (i + 1), "Audio\\Tiles\\Water Tile " + (i + 1));
                }
                Sounds.BlackExplode = new int[3];
                for (int i = 0; i < 3; ++i)
                {
                    Sounds.BlackExplode[i] = sound.CreateSoundEffect("BlackExplode" + (i + 1), "Audio\\Tiles\\Black Tile " + (i + 1));
                }
                Sounds.WhiteExplode = new int[3];
                for (int i = 0; i < 3; ++i)
                {
                    Sounds.WhiteExplode[i] = sound.CreateSoundEffect("WhiteExplode" + (i + 1), "Audio\\Tiles\\Clear Tile " + (i + 1));
                }

                // The four spell sounds follow the same scheme: Spell 1 to Spell 4 stored at index
                // 0 to 3.
                Sounds.Spell = new int[4];
                for (int i = 0; i < 4; ++i)
                {
                    Sounds.Spell[i] = sound.CreateSoundEffect("Spell" + (i + 1), "Audio\\Combos\\Spell " + (i + 1));
                }
                Sounds._3N3 = sound.CreateSoundEffect("3N3", "Audio\\Combos\\3n3");

                EffectManager manager = new EffectManager();
                manager.Initialize();

                // Repeat is switched on after PlaySong above has already been called.
                sound.SetMediaLibraryRepeat(true);
                Textures.GameBoard = textures.LoadTexture("Textures\\gameboard", "gameboard", CONST_RTEXTURE_TYPE.CONST_RTEXTURE_TYPE_2D);
                Fonts.Title = screen.Create_TextureFont("Title", "Fonts\\Title");
                Fonts.Menu = screen.Create_TextureFont("Menu", "Fonts\\Menu");
                Fonts.Score = screen.Create_TextureFont("Score", "Fonts\\Score");
                Fonts.Combo = screen.Create_TextureFont("Combo", "Fonts\\Combo");
                Fonts.Credits = screen.Create_TextureFont("Credits", "Fonts\\Credits");
                Fonts.CharacterNames = screen.Create_TextureFont("CharacterNames", "Fonts\\CharacterNames");
                Fonts.TimerFont = screen.Create_TextureFont("TimerFont", "Fonts\\TimerFont");
                // This is the final step of the thread, so the menu becomes the state only after
                // every texture, sound and font above has been created. Until then, Update moves
                // the cursor directly from the gamepads.
                MainMenuState State = new MainMenuState();
                state.QueueState(State);
            });
            thread.Start();
        }

        /// <summary>
        /// Called when the game determines it is time to draw a frame.
        /// </summary>
        public override void Render()
        {
            // Exceptions from the state's drawing are written to the engine log, so a failing
            // frame does not stop the game loop.
            try
            {
                state.Render();
            }
            catch (Exception e)
            {
                REngine.Instance.AddToLog(e.ToString());
            }
        }

        /// <summary>
        /// Draws the current state's 2D layer first and then the cursor over it. Which cursor
        /// position is drawn depends on the state's full type name.
        /// </summary>
        public override void Render2D()
        {
            try
            {
                state.Render2D();
                // Until a state object exists, only the state's own 2D layer is drawn and no
                // cursor appears.
                if (state.GetStateObject() != null)
                {
                    switch(state.GetStateObject().GetType().ToString())
                    {
                        // On the board the cursor follows whoever acts. In two-player mode, turn
                        // true shows player 1's cursor; otherwise it shows player 2's if
                        // Player2.IsPlayer is set, else player 1's. Single-player draws
                        // PlayerMousePos, which Update copies from Player1MousePos.
                        case "Alchemy.GameBoardState":
                            if (GameBoard.Instance != null)
                            {
                                if (GameBoard.Instance.twoPlayer)
                                {
                                    if (GameBoard.Instance.turn)
                                    {
                                        try
                                        {
                                            RScreen2D.Instance.Draw_Texture2D(Textures.Cursor, (int)GameBoard.Instance.Player1MousePos.X, (int)GameBoard.Instance.Player1MousePos.Y,
                                                        64, 64, 1, 1);
                                        }
                                        catch (Exception e)
                                        {
                                            REngine.Instance.AddToLog(e.ToString());
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            if (GameBoard.Instance.Player2.IsPlayer)
                                            {
                                                RScreen2D.Instance.Draw_Texture2D(Textures.Cursor, (int)GameBoard.Instance.Player2MousePos.X, (int)GameBoard.Instance.Player2MousePos.Y,
                                                        64, 64, 1, 1);
                                            }
                                            else
                                            {
                                                RScreen2D.Instance.Draw_Texture2D(Textures.Cursor, (int)GameBoard.Instance.Player1MousePos.X, (int)GameBoard.Instance.Player1MousePos.Y,
                                                        64, 64, 1, 1);
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            REngine.Instance.AddToLog(e.ToString());
                                        }
                                    }
                                }
                                else
                                {
                                    RScreen2D.Instance.Draw_Texture2D(Textures.Cursor, (int)PlayerMousePos.X, (int)PlayerMousePos.Y,
                                                        64, 64, 1, 1);
                                }
                            }
                            break;
                        // The loading and credits screens draw no cursor.
                        case "Alchemy.LoadingState":
                            break;
                        case "Alchemy.CreditsState":
                            break;
                        default:
                            // Every other state draws PlayerMousePos, except the main menu while
                            // its checkPlayerIndex flag is set.
                            bool checkPlayerIndex = false;
                            if (state.GetStateObject().GetType().ToString() == "Alchemy.MainMenuState")
                            {
                                checkPlayerIndex = ((MainMenuState)state.GetStateObject()).checkPlayerIndex;
                            }
                            if (!checkPlayerIndex)
                            {
                                RScreen2D.Instance.Draw_Texture2D(Textures.Cursor, (int)PlayerMousePos.X, (int)PlayerMousePos.Y,
                                                        64, 64, 1, 1);
                            }
                            break;
                    }
                }
            }
            catch(Exception e)
            {
                REngine.Instance.AddToLog(e.ToString());
            }
        }

        /// <summary>
        /// Clamps a position in place to the viewport's title-safe area, with the right and bottom
        /// edges included. For a safe area at (64, 36) sized 1152x648, X ends up in 64 to 1216 and
        /// Y in 36 to 684. Callers pass stored fields by ref, so the stored cursor itself is
        /// corrected.
        /// </summary>
        private void ScreenCheck(ref R2DVECTOR Vector)
        {
            Rectangle rect = REngine.Instance.GetViewport().TitleSafeArea;
            if (Vector.X < rect.X)
            {
                Vector.X = rect.X;
            }
            if (Vector.Y < rect.Y)
            {
                Vector.Y = rect.Y;
            }
            if (Vector.X > rect.Width + rect.X)
            {
                Vector.X = rect.X + rect.Width;
            }
            if (Vector.Y > rect.Height + rect.Y)
            {
                Vector.Y = rect.Y + rect.Height;
            }
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        public override void Update()
        {
            // Picks the cursor the current state owns, clamps it where it is stored and mirrors it
            // into PlayerMousePos. States other than the board and the main menu leave the cursor
            // alone here.
            if (state.GetStateObject() != null)
            {
                switch (state.GetStateObject().GetType().ToString())
                {
                    default:
                        break;
                    case "Alchemy.GameBoardState":
                        if (GameBoard.Instance != null)
                        {
                            if (GameBoard.Instance.twoPlayer)
                            {
                                if (GameBoard.Instance.turn)
                                {
                                    // Passing by ref needs Player1MousePos and Player2MousePos to
                                    // stay fields; a property could not be passed this way.
                                    ScreenCheck(ref GameBoard.Instance.Player1MousePos);
                                    PlayerMousePos = GameBoard.Instance.Player1MousePos;
                                }
                                else
                                {
                                    ScreenCheck(ref GameBoard.Instance.Player2MousePos);
                                    PlayerMousePos = GameBoard.Instance.Player2MousePos;
                                }
                            }
                            else
                            {
                                ScreenCheck(ref GameBoard.Instance.Player1MousePos);
                                PlayerMousePos = GameBoard.Instance.Player1MousePos;
                            }
                        }
                        break;
                    case "Alchemy.MainMenuState":
                        // The menu keeps its own cursor field, clamped in place and then copied
                        // out, just like the board's.
                        ScreenCheck(ref ((MainMenuState)state.GetStateObject()).PlayerMousePos);
                        PlayerMousePos = ((MainMenuState)state.GetStateObject()).PlayerMousePos;
                        break;
                }
            }
            else
            {
                // With no state yet, controllers 0 and 1 both move the shared cursor, 5 pixels per
                // update at full stick deflection. Y is subtracted because stick-up is positive
                // while screen Y grows downward. Full-left on both pads moves it 10 pixels left
                // per update.
                GamePadState gamepad = input.GetControllerState(0);
                if (gamepad.IsConnected)
                {
                    PlayerMousePos.X += gamepad.ThumbSticks.Left.X * 5;
                    PlayerMousePos.Y -= gamepad.ThumbSticks.Left.Y * 5;
                    ScreenCheck(ref PlayerMousePos);
                }
                gamepad = input.GetControllerState(1);
                if (gamepad.IsConnected)
                {
                    PlayerMousePos.X += gamepad.ThumbSticks.Left.X * 5;
                    PlayerMousePos.Y -= gamepad.ThumbSticks.Left.Y * 5;
                    ScreenCheck(ref PlayerMousePos);
                }
            }
            // The state advances only after the cursor has been settled for this update, whichever
            // branch ran.
            state.Update();
        }

    }
}
