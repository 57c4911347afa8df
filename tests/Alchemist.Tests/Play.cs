using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Alchemy;
using Microsoft.Xna.Framework.GamerServices;
using Reactor;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Alchemist.Tests
{
    /// <summary>
    /// Each test starts afresh: the game's singletons cleared, the trial on, an empty storage folder.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        /// <summary>
        /// A fresh folder per test, so no saved data carries from one test to the next.
        /// </summary>
        private readonly string storage = Path.Combine(Path.GetTempPath(), "alchemist-tests-" + Guid.NewGuid());

        protected GameTest()
        {
            // Points the game's storage at that folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", storage);
            // Guide.IsTrialMode is shared by every test, so it is set on at the start and reset at
            // the end of each one.
            Guide.IsTrialMode = true;
        }

        public void Dispose()
        {
            Guide.IsTrialMode = true;
            if (Directory.Exists(storage))
            {
                Directory.Delete(storage, true);
            }
        }
    }

    /// <summary>
    /// The game as Program starts it (Game1: Init, Load and its loading thread), taken past the splash
    /// to the title screen, and run frame by frame without the 60 Hz wait, the pads following pad script lines.
    /// </summary>
    internal class Play
    {
        public readonly Game1 Game = new Game1();

        /// <summary>
        /// Every item drawn during the last Run.
        /// </summary>
        public readonly HashSet<string> Seen = new HashSet<string>();

        public Play(bool splash = false)
        {
            // Cleared so the game makes new singletons instead of keeping those of an earlier
            // test.
            GameBoard.Instance = null;
            ScoreKeeper.Instance = null;
            EffectManager.Instance = null;
            HighScoreKeeper.Instance = null;
            Textures.CurrentLocation = 0;
            Game.Init();
            // An empty script, so the pads give no input while loading runs.
            RInput.Instance.Feed("");
            Game.Load();
            if (!splash)
            {
                // Waits for the loading thread to queue the state after the splash, then ends the
                // splash and runs one frame to reach the title.
                SpinWait.SpinUntil(() => Queued != null);
                Current.IsFinished = true;
                Game.Frame();
            }
        }

        public State Current
        {
            get { return GameState.Instance.GetStateObject(); }
        }

        /// <summary>
        /// The state queued to come next, if any.
        /// </summary>
        public State Queued
        {
            // Reads the private field nextState by name, so renaming that field breaks this.
            get { return (State)typeof(GameState).GetField("nextState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameState.Instance); }
        }

        /// <summary>
        /// What the last frame drew.
        /// </summary>
        public List<string> Screen
        {
            get { return RScreen2D.Instance.Drawn; }
        }

        public GameBoard Board
        {
            get { return GameBoard.Instance; }
        }

        /// <summary>
        /// Runs the game through these pad script lines; false if the game exited before their end.
        /// </summary>
        public bool Run(params string[] Lines)
        {
            RInput.Instance.Feed(string.Join("\n", Lines));
            Seen.Clear();
            // One frame more than the script's total. For example, "3 0 0,1" and "1 0 A" give 1 +
            // 3 + 1 = 5. Each line must start with an integer, or int.Parse throws.
            int frames = 1;
            foreach (string line in Lines)
            {
                frames += int.Parse(line.Split(' ')[0]);
            }
            bool running;
            do
            {
                running = Game.Frame();
                frames--;
                // Screen holds only the last frame, so Seen gathers every frame.
                Seen.UnionWith(Screen);
            }
            while (running);
            return frames == 0;
        }

        public void Wait(int Frames)
        {
            Run(Frames + " 0");
        }

        /// <summary>
        /// A on pad 0 on the title screen.
        /// </summary>
        public void Title()
        {
            Run("1 0 A");
        }

        /// <summary>
        /// Once the menu answers, the player's left stick takes the cursor onto a menu item, and A picks it.
        /// </summary>
        public void Choose(string Item)
        {
            string pad = " " + Game.PlayerIndex + " ";
            // 101 idle frames give the menu time to answer.
            Run("101" + pad);
            // Must keep the menu's own order. Purchase sits fourth only during the trial.
            List<string> items = new List<string> { "Single Player", "Multiplayer", "Practice", "Help", "High Scores", "Quit" };
            if (Guide.IsTrialMode)
            {
                items.Insert(3, "Purchase");
            }
            // Items are 24 apart from y 156 and the cursor moves 5 per frame. Multiplayer is at
            // 180, so from y 240 that takes 12 frames. A positive count means the cursor must move
            // up.
            int frames = (int)Math.Round((Game.PlayerMousePos.Y - (156 + 24 * items.IndexOf(Item))) / 5);
            Run(Math.Abs(frames) + pad + "0," + Math.Sign(frames), "1" + pad + "A");
        }

        /// <summary>
        /// From the title screen into a game chosen in the menu, until its board is dealt and has settled.
        /// </summary>
        public void Start(string Item)
        {
            Title();
            Choose(Item);
            Wait(400);
            // Reseeded so later drops repeat from run to run.
            Board.Random = new Random(1);
        }

        /// <summary>
        /// Colours and symbols for every tile of the board.
        /// </summary>
        public void Paint(Func<int, int, int> Color, Func<int, int, int> Symbol)
        {
            for (int x = 0; x < Board.Width; x++)
            {
                for (int y = 0; y < Board.Height; y++)
                {
                    Board.Tiles[x, y].Color = Color(x, y);
                    Board.Tiles[x, y].Symbol = Symbol(x, y);
                }
            }
        }

        /// <summary>
        /// A board without a line, and without a spell in the lines that the tests make on it:
        /// colours 0 to 3 in a repeating square of four, symbols 3 and 4. The tiles that drop in
        /// after it come from a fresh seed, whatever the board drew before.
        /// </summary>
        public void Deal()
        {
            Board.Random = new Random(1);
            // Colours 0 to 3 alternate in x and y, so no two neighbours in a row or column share a
            // colour. Symbol 4 goes where (x + y) is a multiple of 3.
            Paint((x, y) => x % 2 + 2 * (y % 2), (x, y) => (x + y) % 3 == 0 ? 4 : 3);
        }

        /// <summary>
        /// On a fresh deal, the tiles at these (x, y) pairs take colour 4.
        /// </summary>
        public Tile[] Colour(params int[] Cells)
        {
            Deal();
            // Cells are read as pairs, so an odd last value is ignored.
            Tile[] tiles = new Tile[Cells.Length / 2];
            for (int i = 0; i < tiles.Length; i++)
            {
                tiles[i] = Board.Tiles[Cells[2 * i], Cells[2 * i + 1]];
                tiles[i].Color = 4;
            }
            return tiles;
        }

        /// <summary>
        /// The player on that pad swaps tile (X, Y) with tile (SX, SY).
        /// </summary>
        public void Swap(int X, int Y, int SX, int SY, int Pad = 0)
        {
            Press(X, Y, Pad);
            Press(SX, SY, Pad);
        }

        /// <summary>
        /// A line of three in row 4, by swapping (3, 4) with (3, 5), worth 36; then time for it to explode.
        /// Returns the line's tiles.
        /// </summary>
        public Tile[] Line(int Pad = 0)
        {
            // The swap brings colour 4 from (3, 5) into (3, 4), between (2, 4) and (4, 4).
            Tile[] line = Colour(2, 4, 4, 4, 3, 5);
            Swap(3, 4, 3, 5, Pad);
            Wait(60);
            return line;
        }

        /// <summary>
        /// That pad's left stick takes its cursor onto tile (X, Y), and A presses it.
        /// </summary>
        public void Press(int X, int Y, int Pad = 0)
        {
            R2DVECTOR cursor = Pad == 0 ? Board.Player1MousePos : Board.Player2MousePos;
            // A tile's centre lies at Top + 64 * X + 32, and the cursor moves 5 per frame, so X =
            // 3 is Top.X + 224.
            int dx = (int)Math.Round((Board.Top.X + 64 * X + 32 - cursor.X) / 5);
            int dy = (int)Math.Round((Board.Top.Y + 64 * Y + 32 - cursor.Y) / 5);
            // Stick y is negated because a positive stick y moves the cursor up, to a smaller
            // screen y.
            Run(Math.Abs(dx) + " " + Pad + " " + Math.Sign(dx) + ",0", Math.Abs(dy) + " " + Pad + " 0," + -Math.Sign(dy), "1 " + Pad + " A");
        }

        /// <summary>
        /// True while the given tile is still among the board's tiles.
        /// </summary>
        public bool Holds(Tile Tile)
        {
            foreach (Tile tile in Board.Tiles)
            {
                if (tile == Tile)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
