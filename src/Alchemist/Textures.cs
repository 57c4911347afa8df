/*
 * Static registry of integer texture handles shared across the game, plus RandomLocation, which
 * picks the background for the current location.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alchemy
{
    public static class Textures
    {
        public static int CurrentLocation;
        public static int Reactor;

        public static int Sydafen;

        public static int PaperBackground;
        public static int DungeonBackground;
        public static int[] Help;
        public static int[] Locations;
        public static int Town;
        public static int GameBoard;
        public static int Tiles;
        public static int Symbols;
        public static int SelectedTile;
        public static int Avatars;
        public static int CharBG;
        public static int Cursor;
        public static int Credits;
        public static int HighScores;
        public static int MouseOver;
        public static int[] SpellEffects;

        public static Random random = new Random();

        public static void RandomLocation()
        {
            // The upper bound of Next is exclusive, so with four locations r is 0 to 3. Locations
            // must already be filled and non-empty: an empty array makes Next return 0 and the
            // index throws.
            int r = random.Next(0, Locations.Length);
            CurrentLocation = Locations[r];

            // In trial mode the random pick is overridden by DungeonBackground, though the random
            // generator has still advanced.
            if (GameState.game.IsTrialMode())
                CurrentLocation = DungeonBackground;

        }
    }
}
