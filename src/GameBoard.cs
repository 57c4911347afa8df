/*
 * Runs a match-three board: a grid of tiles, 8 by 10 by default, each with a random Color and
 * Symbol from 0 to 5, advanced by Update each frame and drawn by Render. Update reads the
 * gamepads, lets a player or the computer swap two neighbouring tiles, and tests the swap with
 * MatchLookup in test mode, undoing it when no run forms. Every tenth Update, MatchTimer_Elapsed
 * scores runs of three or more into HitTiles and empties their cells. Fall and DropTile then
 * refill the gaps from the top. All of this goes through the static Instance, and a mode method
 * (OnePlayer, SoloPlayer or TwoPlayers) has to set the players before Reset or Render reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Reactor;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Timers;
using Alchemy.Effects;
namespace Alchemy
{
    /// <summary>
    /// Methods read and write board state through the static Instance rather than through this, so
    /// a second GameBoard object works on the first one's grid.
    /// </summary>
    public class GameBoard
    {
        /// <summary>
        /// Set by the first GameBoard constructed. Later constructions leave it unchanged and do
        /// not create their own Tiles, Random or scores.
        /// </summary>
        public static GameBoard Instance { get; set; }
        /// <summary>
        /// Column count. Tiles is allocated from Width and Height once in the constructor, so
        /// changing either afterwards does not resize the grid.
        /// </summary>
        private int width = 8;
        public int Width
        {
            get { return width; }
            set { width = value; }
        }
        /// <summary>
        /// Row count, with row 0 at the top. Fall treats row 9 as the bottom row, which matches
        /// this default of 10.
        /// </summary>
        private int height = 10;
        public int Height
        {
            get { return height; }
            set { height = value; }
        }
        /// <summary>
        /// Cursor hit-test size in pixels, used in Update. DropTile places tiles with a literal 64
        /// px spacing, so the two values have to agree.
        /// </summary>
        private int TileWidth = 64;
        private int TileHeight = 64;
        /// <summary>
        /// Pixel position of cell (0,0). Cell (x,y) is placed at Top plus (64x, 64y), and Render
        /// anchors both player panels to it. DropTile reads it on every placement, so tiles dropped
        /// before it is set aim at whatever it held then.
        /// </summary>
        public R2DVECTOR Top { get; set; }

        /// <summary>
        /// Chooses what counts as equal. False compares Color and true compares Symbol, both in
        /// Init's repeat check and in every Move* walk.
        /// </summary>
        public bool Symbols;
        public Random Random;
        /// <summary>
        /// Grid indexed [column, row]. A null entry is an empty cell, which Fall refills from above
        /// or DropTile refills in row 0.
        /// </summary>
        public Tile[,] Tiles;
        /// <summary>
        /// Receives score popups and messages. Dispose sets it to null.
        /// </summary>
        public ScoreKeeper scores;


        /// <summary>
        /// True only after TwoPlayers. In that mode both pads can drive the cursor and human input
        /// is open on both turns.
        /// </summary>
        public bool twoPlayer;
        /// <summary>
        /// True means Player1 is to move: Render draws the countdown at Player1's panel and the
        /// computer waits. Outside solo a swap flips turn before its matches are scored about ten
        /// updates later, so scoring credits Player1 when turn is false, which is the player who
        /// just moved.
        /// </summary>
        public bool turn;
        /// <summary>
        /// Set by SoloPlayer. It stops the move countdown, keeps turn from flipping after swaps,
        /// and skips Player2's panel in Render.
        /// </summary>
        public bool solo;
        /// <summary>
        /// Freezes the move countdown, tile input and the computer's moves, while tile updates and
        /// falling go on.
        /// </summary>
        public bool paused;
        public Character Player1;
        public Character Player2;

        /// <summary>
        /// The time each player gets per move. playerMoveTimer is reset to this value and drops by
        /// one every 61 counted frames.
        /// </summary>
        public int playerMoveLimit = 30;
        /// <summary>
        /// Rotation passed to the selection ring in Render. It grows by 0.01 every Update.
        /// </summary>
        float spin;

        /// <summary>
        /// Frame counter behind the move countdown. It counts only while nothing animates and the
        /// game is not paused, and goes back to 0 once it passes 60.
        /// </summary>
        public float moveTimer;
        public int playerMoveTimer;


        /// <summary>
        /// While true, MatchLookup only reports through Matched and skips scoring, sounds, effects
        /// and HitTiles, so a swap can be tried and undone. Update clears it at the start of each
        /// frame.
        /// </summary>
        bool testMatch;

        /// <summary>
        /// Makes the A button edge-triggered. It is set when a press is handled and cleared only
        /// once the button is seen released.
        /// </summary>
        bool MouseDown;
        /// <summary>
        /// Board cell of the first picked tile, or -1 when nothing is picked. Update sets
        /// InSelection from these values each frame.
        /// </summary>
        int SelectionX = -1;
        int SelectionY = -1;
        /// <summary>
        /// Target cell of the last human swap. MatchTimer_Elapsed checks this cell first and then
        /// resets both values to -1.
        /// </summary>
        int LastSelectionX = -1;
        int LastSelectionY = -1;
        bool InSelection;
        /// <summary>
        /// True while any tile reports IsMoving. MatchLookup does nothing and input, the computer
        /// and match resolution all wait while it holds; swap code sets it false for a moment so
        /// MatchLookup can run.
        /// </summary>
        bool Animating;
        /// <summary>
        /// Set by MatchLookup when it finds a run of three or more, in test mode too. Swap code
        /// reads it to decide whether to keep a move.
        /// </summary>
        bool Matched;

        /// <summary>
        /// Number of distinct runs resolved since the last selection or computer move. It scales
        /// points, and from 3 upward it triggers combo messages and sounds.
        /// </summary>
        public int ComboMultiplyer;

        float ComboTimer;
        /// <summary>
        /// Counts Updates since the last resolution or swap. When it reaches 10, MatchTimer_Elapsed
        /// resolves matches.
        /// </summary>
        float MatchTimer;

        //List to hold the matching tiles.
        List<Tile> HitTiles = new List<Tile>();

        event EventHandler PerformMatch;
        /// <summary>
        /// Cursor positions in screen pixels, moved by the left thumbstick in Update.
        /// </summary>
        public R2DVECTOR Player1MousePos;
        public R2DVECTOR Player2MousePos;

        /// <summary>
        /// Gate for the computer opponent. OnePlayer, human swaps and quiet resolution passes while
        /// turn is true set it; it is cleared when the computer commits a move.
        /// </summary>
        bool aiready;
        /// <summary>
        /// Grows by 0.01 per Update while turn is false and nothing animates. The computer acts
        /// only once it passes 1, which takes about 100 frames; any match or swap resets it.
        /// </summary>
        float aitimer;

        /// <summary>
        /// Number of resolution passes in a row without a match. At 40 the board is checked for
        /// remaining moves.
        /// </summary>
        int MoveCounter;

        /// <summary>
        /// Only the first construction initializes anything, and it sizes the grid from Width and
        /// Height as they stand then, 8 by 10 by default. Players, Top and a game mode are set
        /// separately before Reset.
        /// </summary>
        public GameBoard()
        {
            if (GameBoard.Instance == null)
            {
                GameBoard.Instance = this;

                Tiles = new Tile[Instance.Width, Instance.Height];

                Random = new Random();

                scores = new ScoreKeeper();


            }
        }
        public void Reset()
        {
            Reset(false);
        }
        /// <summary>
        /// Empties every cell and refills the grid through Init. Instance.Player2 is read unless
        /// solo or twoPlayer is set, so a mode method must have assigned it first. Against the
        /// computer, the opponent also gets a new face and Textures.RandomLocation is called.
        /// </summary>
        public void Reset(bool ResetBackground)
        {

            scores.Reset();

            ComboMultiplyer = 0;
            for (int x = 0; x < Instance.width; x++)
            {

                for (int y = 0; y < Instance.height; y++)
                {
                    Instance.Tiles[x, y] = null;
                }
            }
            if (!Instance.solo && !Instance.twoPlayer && !Instance.Player2.IsPlayer)
            {
                Instance.Player2.NewFace();
                Textures.RandomLocation();
            }
            Init();

        }

        /// <summary>
        /// Replaces cell (x,y) with a new tile that animates down to its pixel slot. Color and
        /// Symbol are each uniform in 0..5, because the upper bound of Random.Next is exclusive.
        /// Any exception, such as an out-of-range cell, is swallowed.
        /// </summary>
        void DropTile(int x, int y)
        {
            try
            {
                Instance.Tiles[x, y] = new Tile();
                Instance.Tiles[x, y].BoardPosition = new R2DVECTOR(x, y);
                Instance.Tiles[x, y].Drop(new R2DVECTOR(Instance.Top.X + (x * 64), Instance.Top.Y + (y * 64)));
                Instance.Tiles[x, y].Color = Instance.Random.Next(0, 6);
                Instance.Tiles[x, y].Symbol = Instance.Random.Next(0, 6);
            }
            catch { }
        }
        /// <summary>
        /// Pairs the human with a computer Character. Random.Next(0,100) gives 0..99, and a value
        /// below 50 sets turn true, so each side moves first with even odds. The human keeps the
        /// game's active controller index.
        /// </summary>
        public void OnePlayer(Character Player1)
        {
            Character AI = new Character(MainMenuState.IsTrial);
            AI.Name = "Opponent";
            int tmp = Random.Next(0, 100);

            if (tmp < 50)
                turn = true;
            else
                turn = false;
            Player1.PlayerNumber = 0;
            Player1.ControllerNumber = GameState.game.PlayerIndex;
            Player1.IsPlayer = true;
            AI.PlayerNumber = 1;
            AI.IsPlayer = false;

            Instance.Player1 = Player1;
            Instance.Player2 = AI;
            twoPlayer = false;
            aiready = true;
        }
        /// <summary>
        /// Single-player setup without a Player2. turn keeps its current value, and solo disables
        /// turn passing.
        /// </summary>
        public void SoloPlayer(Character Player1)
        {
            Player1.PlayerNumber = 0;
            Player1.ControllerNumber = GameState.game.PlayerIndex;
            Player1.IsPlayer = true;
            Instance.Player1 = Player1;
            twoPlayer = false;
            solo = true;
        }
        /// <summary>
        /// Controllers are fixed at 0 and 1. When Reset runs, Init replaces the cursor positions
        /// set here with GameState.game.PlayerMousePos.
        /// </summary>
        public void TwoPlayers(Character Player1, Character Player2)
        {

            int tmp = Random.Next(0, 100);

            if (tmp < 50)
                turn = true;
            else
                turn = false;

            Player1.PlayerNumber = 0;
            Player1.ControllerNumber = 0;
            Player1.IsPlayer = true;
            Player2.PlayerNumber = 1;
            Player2.ControllerNumber = 1;
            Player2.IsPlayer = true;

            Instance.Player1 = Player1;
            Instance.Player2 = Player2;
            twoPlayer = true;
            Player1MousePos = new R2DVECTOR(0, 0);
            Player2MousePos = new R2DVECTOR(0, 0);
        }

        /// <summary>
        /// Fills the grid row by row from the top. Each new tile is compared with the one above and
        /// the one to its left on the active attribute, and redrawn when they are equal.
        /// </summary>
        public void Init()
        {

            // Both cursors start at the shared game cursor.
            Player1MousePos = GameState.game.PlayerMousePos;
            Player2MousePos = GameState.game.PlayerMousePos;
            this.PerformMatch += new EventHandler(GameBoard_PerformMatch);

            for (int y = 0; y < Instance.height; y++)
            {
                for (int x = 0; x < Instance.width; x++)
                {
                    DropTile(x, y);

                    if (y > 0)
                    {
                        if (!Symbols)
                        {
                            int col1 = Instance.Tiles[x, y - 1].Color;

                            if (Instance.Tiles[x, y].Color == col1)
                            {
                                DropTile(x, y);

                                // y-- makes the rest of this pass run in the row above. When the
                                // inner loop ends, the outer y++ returns to this row and restarts
                                // it from x = 0, so every cell in it is dropped and checked again.
                                y--;
                            }
                        }
                        else
                        {
                            int col1 = Instance.Tiles[x, y - 1].Symbol;

                            if (Instance.Tiles[x, y].Symbol == col1)
                            {
                                DropTile(x, y);

                                y--;
                            }
                        }
                    }
                    if (x > 0)
                    {
                        if (!Symbols)
                        {
                            int col1 = Instance.Tiles[x - 1, y].Color;

                            if (Instance.Tiles[x, y].Color == col1)
                            {
                                DropTile(x, y);
                                // x-- cancels the coming x++, so the same cell is redrawn and
                                // rechecked. With six values, each retry repeats the left
                                // neighbour's value with probability 1/6.
                                x--;
                            }
                        }
                        else
                        {
                            int col1 = Instance.Tiles[x - 1, y].Symbol;

                            if (Instance.Tiles[x, y].Symbol == col1)
                            {
                                DropTile(x, y);

                                x--;
                            }
                        }
                    }
                }
            }
        }

        void GameBoard_PerformMatch(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Draws, back to front: the board background, the player panels and countdown, hover
        /// frames, tiles, the selection ring and the score overlay. Player1 must be set, and
        /// Player2 must be set too unless solo is true.
        /// </summary>
        public void Render(float boardalpha)
        {
            Microsoft.Xna.Framework.Graphics.Viewport vp = GameState.game.Reactor.GetViewport();
            // Centres a 1280x720 background image in the viewport and draws it 50 px lower. For
            // example, a 1920 px wide viewport puts its left edge at 960 - 640 = 320.
            R2DVECTOR boardPos = new R2DVECTOR((vp.Width * 0.5f) - (1280 * 0.5f),
            GameState.game.Reactor.GetViewport().Height * 0.5f - (720 * 0.5f));
            RScreen2D.Instance.Draw_Texture2D(Textures.GameBoard, (int)boardPos.X, (int)boardPos.Y + 50, 1280, 720, 1, 1, new R4DVECTOR(1, 1, 1, boardalpha));

            {
                R2DVECTOR top = Instance.Top;
                // Player1's panel sits 228 px left of Top and 15 px above it. Player2's panel is
                // the same point moved 740 px to the right.
                R2DVECTOR p1Position = new R2DVECTOR((int)top.X - 228, (int)Instance.Top.Y - 15);
                R2DVECTOR p2Position = p1Position;

                p2Position.X += 740;
                Player1.Render(ref p1Position);

                if (!solo)
                {
                    Player2.Render(ref p2Position);
                    // The move countdown is drawn beside the player who is to move, which is
                    // Player1 when turn is true.
                    if (turn)
                        RScreen2D.Instance.Draw_TextureFont(Fonts.BravavoFont, (int)p1Position.X + 105, (int)p1Position.Y + 260, playerMoveTimer.ToString());
                    else
                        RScreen2D.Instance.Draw_TextureFont(Fonts.BravavoFont, (int)p2Position.X + 105, (int)p2Position.Y + 260, playerMoveTimer.ToString());
                }

                // Hover frames get their own pass before any tile is drawn, so tiles cover them.
                // Each 80 px frame is offset 8 px to centre it on a 64 px tile.
                for (int y = 0; y < Instance.height; y++)
                {
                    for (int x = 0; x < Instance.width; x++)
                    {
                        if (Instance.Tiles[x, y] != null)
                        {
                            if (Instance.Tiles[x, y].MouseOver)
                            {
                                R2DVECTOR pos = Instance.Tiles[x, y].Position();
                                RScreen2D.Instance.Draw_Texture2D(Textures.MouseOver, (int)pos.X - 8, (int)pos.Y - 8, 80, 80, 1, 1, new R4DVECTOR(1, 1, 1,0.5f));
                            }
                        }
                    }
                }
                for (int y = 0; y < Instance.height; y++)
                {
                    for (int x = 0; x < Instance.width; x++)
                    {

                        if (Instance.Tiles[x, y] != null)
                        {
                            Instance.Tiles[x, y].Render(ref Symbols);
                        }

                    }
                }

                // Needs a tile at the selected cell. The ring is drawn twice at 128 px, offset 32
                // px to centre it: once in white and once tinted by the tile's Color. Indexes 0 to
                // 4 each have their own tint, and any other value gets light grey.
                if (InSelection)
                {
                    int colorStatus = Instance.Tiles[SelectionX, SelectionY].Color;

                    R2DVECTOR pos = Instance.Tiles[SelectionX, SelectionY].Position();
                    R4DVECTOR tint = new R4DVECTOR();

                    if (colorStatus == 0)
                    {
                        tint = new R4DVECTOR(0.5f, 0, 0, 1);
                    }
                    else if (colorStatus == 1)
                    {
                        tint = new R4DVECTOR(0.62f, 0.44f, 0, 1);
                    }
                    else if (colorStatus == 2)
                    {
                        tint = new R4DVECTOR(0.3f, 0.38f, 0, 1);
                    }
                    else if (colorStatus == 3)
                    {
                        tint = new R4DVECTOR(0, 0.34f, 0.43f, 1);
                    }
                    else if (colorStatus == 4)
                    {
                        tint = new R4DVECTOR(0, 0, 0, 1);
                    }
                    else
                    {
                        tint = new R4DVECTOR(0.8f, 0.8f, 0.8f, 1);
                    }

                    RScreen2D.Instance.Draw_Texture2D(Textures.SelectedTile, (int)pos.X - 32, (int)pos.Y - 32, 128, 128, 0, 0, 128, 128, 1, 1, new R4DVECTOR(1, 1, 1, 1), spin);
                    RScreen2D.Instance.Draw_Texture2D(Textures.SelectedTile, (int)pos.X - 32, (int)pos.Y - 32, 128, 128, 0, 0, 128, 128, 1, 1, tint, spin);
                }


                // Drawn last so popups sit above the tiles.
                scores.Render();
            }
        }
        /// <summary>
        /// Moves a tile down one row when the cell below is empty, updating both the tile and the
        /// grid. When the cell below is occupied and the tile is below row 0, it recurses on the
        /// tile above if there is one; otherwise it drops a new tile into row 0 of the column. Row
        /// 9 is treated as the bottom, and any exception is swallowed.
        /// </summary>
        static void Fall(Tile tile)
        {
            try
            {
                if (tile.BoardPosition.Y < 9)
                {
                    if (Instance.Tiles[(int)tile.BoardPosition.X, (int)tile.BoardPosition.Y + 1] == null)
                    {

                        // The tile's position is updated first so that the grid writes below use
                        // the new row. The tile is stored at Y, and the row it left, Y-1, is
                        // emptied.
                        tile.SetBoardPosition(tile.BoardPosition + new R2DVECTOR(0, 1));
                        Instance.Tiles[(int)tile.BoardPosition.X, (int)tile.BoardPosition.Y] = tile;
                        Instance.Tiles[(int)tile.BoardPosition.X, (int)tile.BoardPosition.Y - 1] = null;
                    }
                    else
                    {
                        // A tile in row 0 with an occupied cell below it does nothing.
                        if (tile.BoardPosition.Y > 0)
                        {
                            if (Instance.Tiles[(int)tile.BoardPosition.X, (int)tile.BoardPosition.Y - 1] != null)
                            {
                                Fall(Instance.Tiles[(int)tile.BoardPosition.X, (int)tile.BoardPosition.Y - 1]);

                            }
                            else
                            {
                                Instance.DropTile((int)tile.BoardPosition.X, 0);
                            }
                        }
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Runs at the start of every Update, so any top-row gap left by the previous frame is
        /// filled before tiles fall.
        /// </summary>
        static void DoubleCheckDrop()
        {
            for (int x = 0; x < Instance.Width; x++)
            {
                if (Instance.Tiles[x, 0] == null)
                {

                    Instance.DropTile(x, 0);
                }
            }
        }
        /// <summary>
        /// Finds the run or runs through cell (x,y) and, unless testMatch is set, scores them.
        /// offsetX and offsetY are the distances between run ends, one less than the tile count, so
        /// 2 means three in a row. It does nothing while Animating is true, and the cell has to
        /// hold a tile.
        /// </summary>
        static void MatchLookup(int x, int y)
        {
            if (!Instance.Animating)
            {
                //This tile is going to be where we start the matchup.
                Tile SelectionTile = Instance.Tiles[x, y];
                //Horizontal / Vertical Seeks

                Tile SelectionYUp = MoveUpMatching(SelectionTile);
                // Walking up first and then down from the top end gives both ends of the column
                // run. For example, with equal tiles in rows 4, 5 and 6 and a start at row 5, the
                // walk up stops at row 4, the walk down from there stops at row 6, and offsetY is
                // 2.
                Tile SelectionYDown = MoveDownMatching(SelectionYUp);

                Tile SelectionXLeft = MoveLeftMatching(SelectionTile);
                Tile SelectionXRight = MoveRightMatching(SelectionXLeft);

                // With no equal neighbour in a direction, both ends are the start tile and the
                // distance is 0.
                float offsetX = Math.Abs(SelectionXRight.BoardPosition.X - SelectionXLeft.BoardPosition.X);
                float offsetY = Math.Abs(SelectionYDown.BoardPosition.Y - SelectionYUp.BoardPosition.Y);

                // A column run with no row run through the start tile: look for a row run crossing
                // the column's bottom end, then its top end, then the start tile, and keep the
                // first one with nonzero width, which catches L and T shapes. Both row ends are
                // walked from the same tile, so the distance covers the whole row run.
                if (offsetX == 0 && offsetY >= 2)
                {
                    SelectionXLeft = MoveLeftMatching(SelectionYDown);
                    SelectionXRight = MoveRightMatching(SelectionYDown);
                    offsetX = Math.Abs(SelectionXRight.BoardPosition.X - SelectionXLeft.BoardPosition.X);
                    if (offsetX == 0)
                    {
                        SelectionXLeft = MoveLeftMatching(SelectionYUp);
                        SelectionXRight = MoveRightMatching(SelectionYUp);
                        offsetX = Math.Abs(SelectionXRight.BoardPosition.X - SelectionXLeft.BoardPosition.X);

                        if (offsetX == 0)
                        {
                            SelectionXLeft = MoveLeftMatching(SelectionTile);
                            SelectionXRight = MoveRightMatching(SelectionTile);
                            offsetX = Math.Abs(SelectionXRight.BoardPosition.X - SelectionXLeft.BoardPosition.X);
                        }
                    }
                }
                // Mirror case for a row run: look for a column run crossing its left end, then its
                // right end, then the start tile.
                if (offsetX >= 2 && offsetY == 0)
                {
                    SelectionYUp = MoveUpMatching(SelectionXLeft);
                    SelectionYDown = MoveDownMatching(SelectionXLeft);
                    offsetY = Math.Abs(SelectionYDown.BoardPosition.Y - SelectionYUp.BoardPosition.Y);
                    if (offsetY == 0)
                    {
                        SelectionYUp = MoveUpMatching(SelectionXRight);
                        SelectionYDown = MoveDownMatching(SelectionXRight);
                        offsetY = Math.Abs(SelectionYDown.BoardPosition.Y - SelectionYUp.BoardPosition.Y);

                        if (offsetY == 0)
                        {
                            SelectionYUp = MoveUpMatching(SelectionTile);
                            SelectionYDown = MoveDownMatching(SelectionTile);
                            offsetY = Math.Abs(SelectionYDown.BoardPosition.Y - SelectionYUp.BoardPosition.Y);
                        }
                    }
                }

                if (offsetX >= 2 || offsetY >= 2)
                {
                    // In test mode only Matched is set further down. This block handles messages,
                    // the combo count and sounds.
                    if (!Instance.testMatch)
                    {
                        Instance.aitimer = 0;

                        // Runs of four or more get a message: offset 3 means 4 tiles and shows as
                        // 4 OF A KIND!. The HitTiles check suppresses the message when this run
                        // was already counted.
                        if (offsetX >= 3)
                        {
                            if (!Instance.HitTiles.Contains(SelectionXLeft))
                            {
                                Instance.scores.AddMessage((offsetX + 1).ToString() + " OF A KIND!",
                                    SelectionXLeft.BoardPosition,
                                new R2DVECTOR(0, (float)Instance.Random.NextDouble() * 2 - 1), Fonts.Combo);
                            }
                        }
                        if (offsetY >= 3)
                        {
                            if(!Instance.HitTiles.Contains(SelectionTile))
                            {
                            Instance.scores.AddMessage((offsetY + 1).ToString() + " OF A KIND!",
                            SelectionTile.BoardPosition,
                            new R2DVECTOR(0, (float)Instance.Random.NextDouble() * 2 - 1), Fonts.Combo);
                            }
                        }
                        // The combo rises by one per new run. MatchTimer_Elapsed calls MatchLookup
                        // on every cell, so without the HitTiles check a three-tile run would add
                        // three.
                        if (!Instance.HitTiles.Contains(SelectionTile))
                            Instance.ComboMultiplyer++;

                        Instance.ComboTimer = 0;
                        if (Instance.ComboMultiplyer > 2)
                        {
                            if (!Instance.HitTiles.Contains(SelectionTile))
                            {
                                Instance.scores.AddMessage(Instance.ComboMultiplyer + "X COMBO!",
                            SelectionTile.BoardPosition,
                            new R2DVECTOR(0, (float)Instance.Random.NextDouble() * 2 - 1), Fonts.Combo);
                                // Pitch rises 0.1 per combo step, from 0.3 at a 3x combo to 0.7 at
                                // 7x. Exactly 8 plays a different sound, and higher combos play
                                // none.
                                float pitch = 0 + Instance.ComboMultiplyer * 0.1f;
                                if (Instance.ComboMultiplyer < 8)
                                    RSoundFactory.Instance.PlayEffect(Sounds.Multiplyer, 0.7f, pitch);
                                else if (Instance.ComboMultiplyer == 8)
                                    RSoundFactory.Instance.PlayEffect(Sounds.SuperCombo, 0.75f, 0.0f);
                            }
                        }
                    }
                }

                // Matched is set in test mode too; this is how swap code learns that a move is
                // legal.
                if (offsetY >= 2)
                {
                    if (!Instance.testMatch)
                    {
                        if (!Instance.HitTiles.Contains(SelectionTile))
                            Sounds.PlayTileExplode(SelectionTile);
                    }
                    Instance.Matched = true;
                    // Visits the offsetY + 1 column cells from the top end down. Each tile not yet
                    // in HitTiles is added, scored and given a SymbolEffect. Points per tile are 3
                    // × (combo + 1) × (offsetX + offsetY): a plain three-tile column as the first
                    // run after a move has combo 1 and offsets 0 and 2, giving 12 per tile and 36
                    // in all.
                    for (int i = 0; i <= offsetY; i++)
                    {
                        Tile a = Instance.Tiles[(int)SelectionYUp.BoardPosition.X, (int)SelectionYUp.BoardPosition.Y + i];
                        if (!Instance.testMatch)
                        {
                            if (a != null)
                            {

                                if (!Instance.HitTiles.Contains(a))
                                {
                                    Instance.HitTiles.Add(a);
                                    R2DVECTOR pos = a.Position();
                                    
                                    // Outside solo, turn was flipped by the swap before
                                    // resolution, so the player credited when turn is false is the
                                    // one who made the move.
                                    if (!Instance.turn)
                                    {
                                        Instance.scores.AddScore(Instance.Player1, (3 * (Instance.ComboMultiplyer + 1)) * (int)(offsetX + offsetY), new R2DVECTOR(x, SelectionYUp.BoardPosition.Y + i), new R2DVECTOR(0, -1), a.Color);
                                    }
                                    else
                                    {
                                        Instance.scores.AddScore(Instance.Player2, (3 * (Instance.ComboMultiplyer + 1)) * (int)(offsetX + offsetY), new R2DVECTOR(x, SelectionYUp.BoardPosition.Y + i), new R2DVECTOR(0, -1), a.Color);
                                    }
                                    SymbolEffect se = new SymbolEffect();
                                    se.Init(pos, a.Symbol,a.Color);
                                    EffectManager.Instance.CreateEffect(se);
                                }
                            }
                        }


                    }
                }

               

                // Same collection for the row run, from the left end to the right end. A crossing
                // tile already added by the column pass is skipped, so it scores once.
                if (offsetX >=2)
                {

                    if (!Instance.testMatch)
                    {
                        if (!Instance.HitTiles.Contains(SelectionTile))
                            Sounds.PlayTileExplode(SelectionTile);
                    }
                    Instance.Matched = true;
                    for (int i = 0; i <= offsetX; i++)
                    {
                        Tile b = Instance.Tiles[(int)SelectionXLeft.BoardPosition.X + i, (int)SelectionXLeft.BoardPosition.Y];
                        if (!Instance.testMatch)
                        {
                            if (b != null)
                            {
                                if (!Instance.HitTiles.Contains(b))
                                {
                                    Instance.HitTiles.Add(b);
                                    R2DVECTOR pos = b.Position();
                                    
                                    if (!Instance.turn)
                                    {
                                        Instance.scores.AddScore(Instance.Player1, (3 * (Instance.ComboMultiplyer + 1)) * (int)(offsetX + offsetY), new R2DVECTOR(SelectionXLeft.BoardPosition.X + i, y), new R2DVECTOR(0, -1),  SelectionTile.Color);
                                    }
                                    else
                                    {
                                        Instance.scores.AddScore(Instance.Player2, (3 * (Instance.ComboMultiplyer + 1)) * (int)(offsetX + offsetY), new R2DVECTOR(SelectionXLeft.BoardPosition.X + i, y), new R2DVECTOR(0, -1),  SelectionTile.Color);
                                    }
                                    SymbolEffect se = new SymbolEffect();
                                    se.Init(pos, b.Symbol, b.Color);
                                    EffectManager.Instance.CreateEffect(se);
                                }
                            }
                        }
                    }
                }
                // The spell handler receives the whole accumulated HitTiles list for the player
                // credited above, not just this run's tiles.
                if (!Instance.testMatch)
                {
                    if (offsetX >= 2 || offsetY >= 2)
                    {

                        if (Instance.HitTiles.Count >= 1)
                        {
                            if (!Instance.turn)
                            {
                                EffectManager.Instance.ProcessSpell(Instance.Player1, Instance.HitTiles);
                            }
                            else
                            {
                                EffectManager.Instance.ProcessSpell(Instance.Player2, Instance.HitTiles);
                            }
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Returns the farthest tile upward along an unbroken chain of equal tiles, or the tile
        /// itself when the cell above is empty, different or off the board. The condition groups as
        /// (Color equal and not Symbols) or (Symbol equal and Symbols). Exceptions inside the check
        /// also return the tile itself.
        /// </summary>
        static Tile MoveUpMatching(Tile tile)
        {
            R2DVECTOR TestPos = tile.BoardPosition;

            if (TestPos.Y >= 1 && TestPos.Y < Instance.Height)
            {

                try
                {
                    if (Instance.Tiles[(int)TestPos.X, (int)TestPos.Y - 1] == null)
                    {

                        return tile;
                    }
                    else
                    {
                        Tile selectedTile = Instance.Tiles[(int)TestPos.X, (int)TestPos.Y - 1];

                        if (selectedTile.Color == tile.Color && !Instance.Symbols || selectedTile.Symbol == tile.Symbol && Instance.Symbols)
                        {
                            return MoveUpMatching(selectedTile);
                        }
                        else
                        {
                            return tile;
                        }
                    }
                }
                catch
                {
                    return tile;
                }
            }
            else
            {
                return tile;
            }
        }
        /// <summary>
        /// Like MoveUpMatching, but it looks above (TestX, TestY) rather than above the tile's own
        /// cell, then continues with MoveUpMatching from the tile it finds. When given the cell one
        /// step up, as MovesAvailable does, it compares the tile with the one two rows up and skips
        /// the direct neighbour.
        /// </summary>
        static Tile MoveUpTesting(Tile tile, int TestX, int TestY)
        {
            R2DVECTOR TestPos = new R2DVECTOR(TestX, TestY);

            if (TestPos.Y >= 1 && TestPos.Y < Instance.Height)
            {

                try
                {
                    if (Instance.Tiles[(int)TestPos.X, (int)TestPos.Y - 1] == null)
                    {

                        return tile;
                    }
                    else
                    {
                        Tile selectedTile = Instance.Tiles[(int)TestPos.X, (int)TestPos.Y - 1];

                        if (selectedTile.Color == tile.Color && !Instance.Symbols || selectedTile.Symbol == tile.Symbol && Instance.Symbols)
                        {
                            return MoveUpMatching(selectedTile);
                        }
                        else
                        {
                            return tile;
                        }
                    }
                }
                catch
                {
                    return tile;
                }
            }
            else
            {
                return tile;
            }
        }

        /// <summary>
        /// Downward counterpart of MoveUpMatching. The bound Y &lt; Height - 1 keeps Y + 1 inside
        /// the grid.
        /// </summary>
        static Tile MoveDownMatching(Tile tile)
        {
            R2DVECTOR TestPos = tile.BoardPosition;

            if (TestPos.Y >= 0 && TestPos.Y < Instance.Height - 1)
            {

                try
                {
                    if (Instance.Tiles[(int)TestPos.X, (int)TestPos.Y + 1] == null)
                    {

                        return tile;
                    }
                    else
                    {
                        Tile selectedTile = Instance.Tiles[(int)TestPos.X, (int)TestPos.Y + 1];

                        if (selectedTile.Color == tile.Color && !Instance.Symbols || selectedTile.Symbol == tile.Symbol && Instance.Symbols)
                        {
                            return MoveDownMatching(selectedTile);
                        }
                        else
                        {
                            return tile;
                        }
                    }
                }
                catch
                {
                    return tile;
                }
            }
            else
            {
                return tile;
            }
        }
        /// <summary>
        /// Downward counterpart of MoveUpTesting, comparing against the cell below (TestX, TestY).
        /// </summary>
        static Tile MoveDownTesting(Tile tile, int TestX, int TestY)
        {
            R2DVECTOR TestPos = new R2DVECTOR(TestX, TestY);

            if (TestPos.Y >= 0 && TestPos.Y < Instance.Height - 1)
            {

                try
                {
                    if (Instance.Tiles[(int)TestPos.X, (int)TestPos.Y + 1] == null)
                    {

                        return tile;
                    }
                    else
                    {
                        Tile selectedTile = Instance.Tiles[(int)TestPos.X, (int)TestPos.Y + 1];

                        if (selectedTile.Color == tile.Color && !Instance.Symbols || selectedTile.Symbol == tile.Symbol && Instance.Symbols)
                        {
                            return MoveDownMatching(selectedTile);
                        }
                        else
                        {
                            return tile;
                        }
                    }
                }
                catch
                {
                    return tile;
                }
            }
            else
            {
                return tile;
            }
        }

        /// <summary>
        /// Leftward counterpart. The bound X ≥ 1 keeps X - 1 inside the grid.
        /// </summary>
        static Tile MoveLeftMatching(Tile tile)
        {
            R2DVECTOR TestPos = tile.BoardPosition;

            if (TestPos.X >= 1 && TestPos.X < Instance.Width)
            {

                try
                {
                    if (Instance.Tiles[(int)TestPos.X - 1, (int)TestPos.Y] == null)
                    {

                        return tile;
                    }
                    else
                    {
                        Tile selectedTile = Instance.Tiles[(int)TestPos.X - 1, (int)TestPos.Y];

                        if (selectedTile.Color == tile.Color && !Instance.Symbols || selectedTile.Symbol == tile.Symbol && Instance.Symbols)
                        {
                            return MoveLeftMatching(selectedTile);
                        }
                        else
                        {
                            return tile;
                        }

                    }
                }
                catch
                {
                    return tile;
                }
            }
            else
            {
                return tile;
            }
        }
        /// <summary>
        /// Leftward counterpart of MoveUpTesting, comparing against the cell left of (TestX,
        /// TestY).
        /// </summary>
        static Tile MoveLeftTesting(Tile tile, int TestX, int TestY)
        {
            R2DVECTOR TestPos = new R2DVECTOR(TestX, TestY);

            if (TestPos.X >= 1 && TestPos.X < Instance.Width)
            {

                try
                {
                    if (Instance.Tiles[(int)TestPos.X - 1, (int)TestPos.Y] == null)
                    {

                        return tile;
                    }
                    else
                    {
                        Tile selectedTile = Instance.Tiles[(int)TestPos.X - 1, (int)TestPos.Y];

                        if (selectedTile.Color == tile.Color && !Instance.Symbols || selectedTile.Symbol == tile.Symbol && Instance.Symbols)
                        {
                            return MoveLeftMatching(selectedTile);
                        }
                        else
                        {
                            return tile;
                        }

                    }
                }
                catch
                {
                    return tile;
                }
            }
            else
            {
                return tile;
            }
        }
        /// <summary>
        /// Rightward counterpart. The bound X &lt; Width - 1 keeps X + 1 inside the grid.
        /// </summary>
        static Tile MoveRightMatching(Tile tile)
        {
            R2DVECTOR TestPos = tile.BoardPosition;

            if (TestPos.X >= 0 && TestPos.X < Instance.Width - 1)
            {

                try
                {
                    if (Instance.Tiles[(int)TestPos.X + 1, (int)TestPos.Y] == null)
                    {

                        return tile;
                    }
                    else
                    {
                        Tile selectedTile = Instance.Tiles[(int)TestPos.X + 1, (int)TestPos.Y];

                        if (selectedTile.Color == tile.Color && !Instance.Symbols || selectedTile.Symbol == tile.Symbol && Instance.Symbols)
                        {
                            return MoveRightMatching(selectedTile);
                        }
                        else
                        {
                            return tile;
                        }

                    }
                }
                catch
                {
                    return tile;
                }
            }
            else
            {
                return tile;
            }
        }

        /// <summary>
        /// Rightward counterpart of MoveUpTesting, comparing against the cell right of (TestX,
        /// TestY).
        /// </summary>
        static Tile MoveRightTesting(Tile tile, int TestX, int TestY)
        {
            R2DVECTOR TestPos = new R2DVECTOR(TestX, TestY);

            if (TestPos.X >= 0 && TestPos.X < Instance.Width - 1)
            {

                try
                {
                    if (Instance.Tiles[(int)TestPos.X + 1, (int)TestPos.Y] == null)
                    {

                        return tile;
                    }
                    else
                    {
                        Tile selectedTile = Instance.Tiles[(int)TestPos.X + 1, (int)TestPos.Y];

                        if (selectedTile.Color == tile.Color && !Instance.Symbols || selectedTile.Symbol == tile.Symbol && Instance.Symbols)
                        {
                            return MoveRightMatching(selectedTile);
                        }
                        else
                        {
                            return tile;
                        }

                    }
                }
                catch
                {
                    return tile;
                }
            }
            else
            {
                return tile;
            }
        }
        /// <summary>
        /// Runs once per frame, in this order: counters and score update, top-row refill, selection
        /// and animation status, tile updates and gravity, controller input and the move countdown,
        /// per-tile hover and selection with swaps or a computer move, and finally match resolution
        /// on every tenth call.
        /// </summary>
        public void Update()
        {
            // When MatchTimer reaches 10 at the end of this method, MatchTimer_Elapsed runs, so
            // matches resolve every tenth Update.
            ComboTimer++;
            MatchTimer++;
            Matched = false;
            if (!turn && !Animating && !Matched)
                aitimer += .01f;
            // Clears test mode left over from a swap made in the previous frame.
            testMatch = false;
            spin += 0.01f;
            scores.Update();



            bool tilesPending = false;
            Matched = false;
            DoubleCheckDrop();

            if (SelectionX == -1 && SelectionY == -1)
            {
                InSelection = false;
            }
            else
            {
                InSelection = true;
            }
            // Animating becomes true if any tile is still moving. The first moving tile found ends
            // both loops.
            for (int x = 0; x < Instance.width; x++)
            {

                for (int y = 0; y < Instance.height; y++)
                {


                    if (Instance.Tiles[x, y] != null && Instance.Tiles[x, y].IsMoving)
                    {
                        tilesPending = true;
                        break;
                    }
                }
                if (tilesPending)
                    break;
            }

            Animating = tilesPending;

            // Tiles update in row order. An empty cell below row 0 makes every tile above it fall
            // one row, nearest first. For example, with (2,5) empty, the tiles in rows 4, 3, 2 and
            // 1 fall in that order, each into the cell the previous one left, and row 0 waits for
            // later passes.
            for (int y = 0; y < Instance.height; y++)
            {
                for (int x = 0; x < Instance.width; x++)
                {
                    if (Instance.Tiles[x, y] != null)
                    {

                        Instance.Tiles[x, y].Update();
                        
                    }
                    else
                    {
                        if (y > 0 && !Matched)
                        {
                            for (int p = 0; p < y; p++)
                            {
                                if (Instance.Tiles[x, y - p] != null)
                                    Fall(Instance.Tiles[x, y - p]);


                            }
                        }
                        else if (y == 0)
                        {
                            // An empty top cell gets a new tile, which then falls one row if the
                            // cell below it is empty.
                            DropTile(x, 0);
                            Fall(Instance.Tiles[x, 0]);
                        }
                    }
                }
            }

            int mx = 0;
            int my = 0;
            bool mouseButton = false;

            // Player1's pad always steers. The stick moves the cursor up to 5 px per frame, with Y
            // subtracted because stick-up is positive while screen Y grows downward. Without a
            // connected pad, mx and my stay 0 and the button reads as up.
            GamePadState gamestate = RInput.Instance.GetControllerState(Player1.ControllerNumber);
            if (gamestate.IsConnected)
            {
                Player1MousePos.X += gamestate.ThumbSticks.Left.X * 5;
                Player1MousePos.Y -= gamestate.ThumbSticks.Left.Y * 5;
                GameState.game.PlayerMousePos = Player1MousePos;
                mouseButton = gamestate.IsButtonDown(Buttons.A);
                mx = (int)Player1MousePos.X;
                my = (int)Player1MousePos.Y;
            }
            // On Player2's turn in two-player mode, a connected second pad overrides the cursor
            // and the button, and its position becomes the shared game cursor.
            if (twoPlayer)
            {
                if (!turn)
                {
                    if (Player2.IsPlayer)
                    {
                        gamestate = RInput.Instance.GetControllerState(Player2.ControllerNumber);
                        if (gamestate.IsConnected)
                        {
                            Player2MousePos.X += gamestate.ThumbSticks.Left.X * 5;
                            Player2MousePos.Y -= gamestate.ThumbSticks.Left.Y * 5;
                            GameState.game.PlayerMousePos = Player2MousePos;
                            mouseButton = gamestate.IsButtonDown(Buttons.A);
                            mx = (int)Player2MousePos.X;
                            my = (int)Player2MousePos.Y;
                        }
                    }
                }
            }
            // Releasing the button clears the latch. It stays set while the button is held, so one
            // press acts only once.
            if (MouseDown)
            {
                if (mouseButton)
                    MouseDown = true;
                else
                    MouseDown = false;
            }
            // Move countdown: moveTimer counts idle frames, and once it passes 60 the player's
            // remaining time drops by one and moveTimer goes back to 0, so one unit lasts 61
            // counted frames. In solo mode nothing counts down.
            if (!Matched && !Animating && !paused)
            {

                moveTimer++;
            }
            if (moveTimer > 60 && !solo && !Matched && !paused)
            {
                playerMoveTimer--;
            }
            // Running out of time passes the turn, drops any selection and restarts the countdown
            // from playerMoveLimit. The message lands on a random interior cell: Random.Next(1,
            // Width - 1) gives columns 1 to 6 on an 8-wide board.
            if (playerMoveTimer <= 0)
            {
                turn = !turn;
                if (InSelection)
                {
                    Instance.Tiles[SelectionX, SelectionY].IsSelected = false;
                }
                SelectionX = -1;
                SelectionY = -1;
                InSelection = false;
                scores.AddMessage("Lost Your Turn!", new R2DVECTOR(Instance.Random.Next(1, Instance.Width - 1), Instance.Random.Next(1, Instance.Height - 1)), new R2DVECTOR(0, (float)Instance.Random.NextDouble()), Fonts.BravavoFont);
                playerMoveTimer = playerMoveLimit;
                moveTimer = 0;
            }
            if (moveTimer > 60)
            {
                moveTimer = 0;
            }

            // Per-tile pass for hover, selection and swaps. Everything here waits while tiles move
            // or the game is paused.
            for (int y = 0; y < Instance.height; y++)
            {
                for (int x = 0; x < Instance.width; x++)
                {

                    if (Instance.Tiles[x, y] != null)
                    {
    
                        Instance.Tiles[x, y].MouseOver = false;
                        R2DVECTOR pos = Instance.Tiles[x, y].Position();

                        if (!Animating && !paused)
                        {
                            // Groups as (turn and not twoPlayer) or solo or twoPlayer. The human
                            // may act on Player1's turn against the computer, and at any time in
                            // solo or two-player mode. Otherwise the else branch gives the
                            // computer its chance, tried once per occupied tile per frame until it
                            // moves.
                            if (turn && !twoPlayer || solo || twoPlayer)
                            {
                                // The bounds are strict, so a cursor exactly on a tile's edge
                                // hovers neither tile.
                                if (mx > pos.X && mx < pos.X + TileWidth &&
                                    my > pos.Y && my < pos.Y + TileHeight)
                                {
                                    Instance.Tiles[x, y].MouseOver = true;
                                    // A first press on a tile selects it and starts a new combo
                                    // count.
                                    if (mouseButton && !MouseDown && SelectionX == -1 && SelectionY == -1 && !Instance.Tiles[x, y].IsSelected && !InSelection)
                                    {
                                        Instance.Tiles[x, y].IsSelected = !Instance.Tiles[x, y].IsSelected;
                                        if (Instance.Tiles[x, y].IsSelected)
                                        {
                                            SelectionX = x;
                                            SelectionY = y;

                                            InSelection = true;
                                        }

                                        ComboMultiplyer = 0;
                                        MouseDown = true;
                                    }
                                    else if (InSelection && mouseButton && !MouseDown && !(SelectionX == x && SelectionY == y))
                                    {
                                        if (SelectionX != -1 && SelectionY != -1)
                                        {
                                            if (Math.Abs(x - SelectionX) < 2 && Math.Abs(y - SelectionY) < 2)
                                            {
                                                if (Math.Abs(x - SelectionX) == 1 && Math.Abs(y - SelectionY) == 1)
                                                {
                                                }
                                                else
                                                {
                                                    // Both tiles are told to animate to each other's
                                                    // cell and the grid entries are exchanged, then
                                                    // tested in test mode. Animating was forced false
                                                    // because MatchLookup does nothing while it is true.
                                                    Instance.Tiles[x, y].Swap(new R2DVECTOR(SelectionX, SelectionY));
                                                    Instance.Tiles[SelectionX, SelectionY].Swap(new R2DVECTOR(x, y));
                                                    Tile tmp = Instance.Tiles[x, y];

                                                    Instance.Tiles[x, y] = Instance.Tiles[SelectionX, SelectionY];
                                                    Instance.Tiles[SelectionX, SelectionY] = tmp;
                                                    testMatch = true;
                                                    Matched = false;
                                                    Animating = false;
                                                    MatchLookup(x, y);
                                                    // If neither cell forms a run, the swap is reversed
                                                    // and ILLEGAL MOVE is shown. Either way the move
                                                    // counts: outside solo the turn passes, and the
                                                    // selection and timers reset.
                                                    if (!Matched)
                                                    {
                                                        MatchLookup(SelectionX, SelectionY);
                                                        testMatch = false;
                                                        Animating = false;
                                                        if (!Matched)
                                                        {
                                                            Animating = false;
    
                                                            Instance.Tiles[x, y].Swap(new R2DVECTOR(SelectionX, SelectionY));
                                                            Instance.Tiles[SelectionX, SelectionY].Swap(new R2DVECTOR(x, y));
                                                            tmp = Instance.Tiles[x, y];

                                                            Instance.Tiles[x, y] = Instance.Tiles[SelectionX, SelectionY];
                                                            Instance.Tiles[SelectionX, SelectionY] = tmp;
                                                            scores.AddMessage("ILLEGAL MOVE!",
                                                                    new R2DVECTOR(x, y),
                                                                    new R2DVECTOR(0, (float)Random.NextDouble() * 2 - 1), Fonts.Combo);
                                                        }
                                                        else
                                                        {
                                                            Animating = true;
                                                            aitimer = 0;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        Animating = true;
                                                        aitimer = 0;
                                                        // The slide sound plays only when the first cell
                                                        // matched. A match found only at the second cell is
                                                        // kept without it.
                                                        RSoundFactory.Instance.PlayEffect(Sounds.Slide, 0.3f);
                                                    }
                                                    MatchTimer = 0;
                                                    if (!solo)
                                                    {
                                                        turn = !turn;
                                                    }
                                                    aiready = true;

                                                    // Remembered so MatchTimer_Elapsed checks this cell
                                                    // first.
                                                    LastSelectionX = x;
                                                    LastSelectionY = y;

                                                    SelectionX = -1;
                                                    SelectionY = -1;

                                                    InSelection = false;
                                                    moveTimer = 0;
                                                    playerMoveTimer = playerMoveLimit;
                                                }
                                            }
                                            MouseDown = true;
                                        }
                                    }
                                    else if (InSelection && mouseButton && !MouseDown && SelectionX == x && SelectionY == y)
                                    {
                                        if (Instance.Tiles[x, y].IsSelected)
                                        {
                                            Instance.Tiles[x, y].IsSelected = false;
                                            Instance.SelectionX = -1;
                                            Instance.SelectionY = -1;
                                            InSelection = false;
                                        }


                                        MouseDown = true;
                                    }
                                }
                            }
                            else
                            {

                                // The computer moves only on Player2's turn against the computer,
                                // with the board idle, aiready set and aitimer past 1. Centres
                                // come from Random.Next(1, Width - 1) and Random.Next(1, Height -
                                // 1), which give columns 1 to 6 and rows 1 to 8, so all four
                                // neighbours exist.
                                if (!solo && !Matched && !Animating && !turn && !Player2.IsPlayer && aiready)
                                {
                                   if (aitimer>1)
                                    AIMatchLookup(Random.Next(1,Width-1), Random.Next(1,Height-1));
                                }
                            }
                        }
                    }
                    else
                    {
                        // An empty cell with a tile above it pulls that tile down.
                        if (y > 0 && Instance.Tiles[x, y - 1] != null)
                        {
                            Fall(Instance.Tiles[x, y - 1]);
                        }
                    }
                }
            }
            // Every tenth Update, matches are resolved and removed.
            if (MatchTimer >= 10)
            {
                MatchTimer_Elapsed(null);
                MatchTimer = 0;
            }
            if (ComboMultiplyer < 0)
            {
                ComboMultiplyer = 0;
            }
        }
        /// <summary>
        /// Tries swapping the centre with its left, right, upper and lower neighbour in that order,
        /// and stops at the first swap AIMove keeps. The sx and sy steps trace X-1, then X+1, then
        /// back to X with Y-1, then Y+1. Centres on the border are ignored.
        /// </summary>
        private void AIMatchLookup(int X, int Y)
        {
            int sx = 0,sy = 0;
            if (X>0 && X < Width-1 && Y > 0 && Y < Height -1)
            {
                sx = X;
                sy = Y;

                //Center
                sx--;
                if (AIMove(X, Y, sx, sy))
                {
                    return;
                }
                sx += 2;
                if (AIMove(X, Y, sx, sy))
                {
                    return;
                }

                sx--;
                sy--;
                if (AIMove(X, Y, sx, sy))
                {
                    return;
                }
                sy += 2;
                if (AIMove(X, Y, sx, sy))
                {
                    return;
                }
            }
        }
        /// <summary>
        /// Drops the players and the score keeper, including ScoreKeeper's static Instance.
        /// GameBoard.Instance stays on this object, and the constructor only initializes when it is
        /// null.
        /// </summary>
        public void Dispose()
        {
            Instance.Player1 = null;
            Instance.Player2 = null;
            Instance.scores = null;
            ScoreKeeper.Instance = null;
        }

        /// <summary>
        /// Reports whether a move remains; MatchTimer_Elapsed uses it to restart a stuck board.
        /// While tiles move, or if anything throws, it answers true, so no restart happens. For
        /// each occupied tile it compares the tiles the Testing helpers reach from the neighbouring
        /// cells, and treats any pair of ends two or more cells apart as a move. The first hit ends
        /// both loops.
        /// </summary>
        bool MovesAvailable()
        {
            if (Animating)
                return true;
            try
            {
            bool retVal = false;



            for (int y = 0; y < Height; y++)
            {
                if (retVal)
                    break;
                for (int x = 0; x < Width; x++)
                {
                        if (Instance.Tiles[x, y] != null)
                        {
                            //This tile is going to be where we start the matchup.
                            Tile SelectionTile = Instance.Tiles[x, y];
                            // Each helper is given the adjacent cell, so it compares this tile
                            // with the one two steps away in that direction.
                            Tile SelectionYUp = MoveUpTesting(SelectionTile, x, y - 1);
                            Tile SelectionXLeft = MoveLeftTesting(SelectionTile, x - 1, y);

                            Tile SelectionYDown = MoveDownTesting(SelectionTile, x, y + 1);
                            Tile SelectionXRight = MoveRightTesting(SelectionTile, x + 1, y);


                            //Center
                            if (SelectionYUp != SelectionTile)
                            {
                                if (Math.Abs(SelectionYDown.BoardPosition.Y - SelectionYUp.BoardPosition.Y) >= 2)
                                {
                                    retVal = true;
                                }
                                else
                                {
                                    if (y != 0)
                                    {
                                        SelectionYDown = MoveDownTesting(SelectionYUp, x, y - 1);

                                        if (Math.Abs(SelectionYDown.BoardPosition.Y - SelectionYUp.BoardPosition.Y) >= 2)
                                        {
                                            retVal = true;
                                        }
                                    }
                                }

                            }
                            if (SelectionYDown != SelectionTile)
                            {
                                if (Math.Abs(SelectionYUp.BoardPosition.Y - SelectionYDown.BoardPosition.Y) >= 2)
                                {
                                    retVal = true;
                                }
                                else
                                {
                                    if (y != Height)
                                    {
                                        SelectionYUp = MoveUpTesting(SelectionYUp, x, y + 1);

                                        if (Math.Abs(SelectionYDown.BoardPosition.Y - SelectionYUp.BoardPosition.Y) >= 2)
                                        {
                                            retVal = true;
                                        }
                                    }
                                }
                            }
                            if (SelectionXLeft != SelectionTile)
                            {
                                if (Math.Abs(SelectionXRight.BoardPosition.X - SelectionXLeft.BoardPosition.X) >= 2)
                                {
                                    retVal = true;
                                }
                                else
                                {
                                    if (x != 0)
                                    {
                                        SelectionXLeft = MoveLeftTesting(SelectionYUp, x - 1, y);
                                        if (Math.Abs(SelectionXRight.BoardPosition.X - SelectionXLeft.BoardPosition.X) >= 2)
                                        {
                                            retVal = true;
                                        }
                                        else
                                        {
                                            SelectionXLeft = MoveLeftTesting(SelectionYDown, x - 1, y);
                                            if (Math.Abs(SelectionXRight.BoardPosition.X - SelectionXLeft.BoardPosition.X) >= 2)
                                            {
                                                retVal = true;
                                            }
                                        }

                                    }
                                }

                            }
                            if (SelectionXRight != SelectionTile)
                            {
                                if (Math.Abs(SelectionXLeft.BoardPosition.X - SelectionXRight.BoardPosition.X) >= 2)
                                {
                                    retVal = true;
                                }
                                else
                                {

                                    if (x != Width)
                                    {
                                        SelectionXRight = MoveRightTesting(SelectionYUp, x + 1, y);
                                        if (Math.Abs(SelectionXRight.BoardPosition.X - SelectionXLeft.BoardPosition.X) >= 2)
                                        {
                                            retVal = true;
                                        }
                                        else
                                        {
                                            SelectionXRight = MoveRightTesting(SelectionYDown, x + 1, y); if (Math.Abs(SelectionXRight.BoardPosition.X - SelectionXLeft.BoardPosition.X) >= 2)
                                            {
                                                retVal = true;
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    if (retVal)
                        break;
                }
            }



            return retVal;
            }
            catch
            {
                return true;
            }
            
        }
        /// <summary>
        /// Empties the cell at each hit tile's board position, skipping any that throws, then
        /// clears the list so the next pass counts runs afresh. Gravity and top-row drops in Update
        /// refill the gaps.
        /// </summary>
        private void RemoveHitTiles()
        {
            for (int i = 0; i < HitTiles.Count; i++)
            {
                try
                {
                    Instance.Tiles[(int)HitTiles[i].BoardPosition.X, (int)HitTiles[i].BoardPosition.Y] = null;

                }
                catch { }
            }
            HitTiles.Clear();
        }
        /// <summary>
        /// Swaps (X,Y) with (SX,SY) and keeps the swap only if either cell then forms a run, tested
        /// the same way as Update's human swap. On success it passes the turn outside solo, clears
        /// aiready so the computer waits to be re-armed, resets the combo and all timers, and
        /// returns true. On failure the swap is undone and it returns false, as it does at once if
        /// either cell is empty.
        /// </summary>
        private bool AIMove(int X, int Y, int SX, int SY)
        {
            if (Instance.Tiles[X, Y] != null && Instance.Tiles[SX, SY] != null)
            {
                Instance.Tiles[X, Y].Swap(new R2DVECTOR(SX, SY));
                Instance.Tiles[SX, SY].Swap(new R2DVECTOR(X, Y));
                Tile tmp = Instance.Tiles[X, Y];

                Instance.Tiles[X, Y] = Instance.Tiles[SX, SY];
                Instance.Tiles[SX, SY] = tmp;
                testMatch = true;
                aiready = true;
                Matched = false;
                Animating = false;
                MatchLookup(X, Y);
                if (!Matched)
                {
                    MatchLookup(SX, SY);
                    testMatch = false;
                    Animating = false;
                    if (!Matched)
                    {
                        Animating = false;

                        Instance.Tiles[X, Y].Swap(new R2DVECTOR(SX, SY));
                        Instance.Tiles[SX, SY].Swap(new R2DVECTOR(X, Y));
                        tmp = Instance.Tiles[X, Y];

                        Instance.Tiles[X, Y] = Instance.Tiles[SX, SY];
                        Instance.Tiles[SX, SY] = tmp;
                        return false;
                    }
                    else
                    {
                        Animating = true;
                    }
                }
                else
                {
                    Animating = true;
                }
                if (!solo)
                {
                    turn = !turn;
                }

                aiready = false;
                RSoundFactory.Instance.PlayEffect(Sounds.Slide, 0.3f);
                InSelection = false;
                ComboMultiplyer = 0;
                aitimer = 0;

                moveTimer = 0;
                playerMoveTimer = playerMoveLimit;
                MatchTimer = 0;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same swap test as AIMove, but on success it returns true with the swap left in place,
        /// and it changes no turn, timer or computer state.
        /// </summary>
        private bool CheckMove(int X, int Y, int SX, int SY)
        {
            if (Instance.Tiles[X, Y] != null && Instance.Tiles[SX, SY] != null)
            {
                Instance.Tiles[X, Y].Swap(new R2DVECTOR(SX, SY));
                Instance.Tiles[SX, SY].Swap(new R2DVECTOR(X, Y));
                Tile tmp = Instance.Tiles[X, Y];

                Instance.Tiles[X, Y] = Instance.Tiles[SX, SY];
                Instance.Tiles[SX, SY] = tmp;
                testMatch = true;
                MatchLookup(X, Y);
                if (!Matched)
                {
                    MatchLookup(SX, SY);
                    testMatch = false;
                    if (!Matched)
                    {

                        Instance.Tiles[X, Y].Swap(new R2DVECTOR(SX, SY));
                        Instance.Tiles[SX, SY].Swap(new R2DVECTOR(X, Y));
                        tmp = Instance.Tiles[X, Y];

                        Instance.Tiles[X, Y] = Instance.Tiles[SX, SY];
                        Instance.Tiles[SX, SY] = tmp;
                        return false;
                    }
                    return true;
                }
                return true;
            }
            return false;
                
        }
        /// <summary>
        /// Resolves matches once the board is idle. It checks the last human swap first, then every
        /// occupied cell, scoring through MatchLookup and removing hit tiles. After 40 passes in a
        /// row with no match, it asks MovesAvailable and resets the board when the answer is no.
        /// </summary>
        private void MatchTimer_Elapsed(object sender)
        {

            if (!Animating)
            {
                if (LastSelectionX != -1 || LastSelectionY != -1)
                {


                    Tile a = Instance.Tiles[LastSelectionX, LastSelectionY];
                    if (a != null)
                    {
                        try
                        {
                            // Both the tile's BoardPosition and its LastBoardPosition are checked,
                            // and their hits are removed before the full scan.
                            MatchLookup((int)a.BoardPosition.X, (int)a.BoardPosition.Y);
                            MatchLookup((int)a.LastBoardPosition.X, (int)a.LastBoardPosition.Y);
                            RemoveHitTiles();
                        }
                        catch { }
                    }
                    LastSelectionX = -1;
                    LastSelectionY = -1;
                }
                // Full scan. HitTiles keeps a run from being scored once per member cell.
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        if (Instance.Tiles[x, y] != null)
                        {
                            MatchLookup(x, y);
                        }
                        // When turn is true and nothing has matched so far in this scan, the
                        // computer is re-armed and its wait restarts from zero.
                        if (!Matched && turn)
                        {
                            aiready = true;
                            aitimer = 0;
                        }
                    }
                }
                // Hit tiles are removed only after the whole scan, so runs that share a tile are
                // all found first. A match also resets the stuck-board counter.
                if (Matched)
                {
                    RemoveHitTiles();
                    MoveCounter = 0;

                }
                if (!Matched && !testMatch)
                {
                    try
                    {
                        // With a pass every 10 Updates, 40 quiet passes come to roughly 400
                        // frames. A reset calls scores.Reset and refills the grid before the
                        // message is added.
                        if (MoveCounter >= 40)
                        {
                            bool m = MovesAvailable();

                            if (!m)
                            {
                                Reset();
                                scores.AddMessage("NO MORE MOVES!", new R2DVECTOR(Width * 0.5f, Height * 0.5f), new R2DVECTOR(0, (float)Instance.Random.NextDouble()), Fonts.Combo);
                            }
                            MoveCounter = 0;
                        }
                        MoveCounter++;
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.ToString());
                        REngine.Instance.AddToLog(e.ToString());
                    }
                }
            }
        }
    }
}
