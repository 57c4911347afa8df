/*
 * Holds sound ids shared by the game, plus one Random, and plays an explosion sound chosen by a
 * tile's Color. Values are handed to RSoundFactory.Instance.PlayEffect; the arrays stay null and
 * the ints zero until assigned.
 */
using System;
using Reactor;

namespace Alchemy
{
    public static class Sounds
    {
        public static int Slide;
        public static int Multiplyer;
        public static int Explode;
        public static int SuperCombo;
        public static int[] YellowExplode;
        public static int[] RedExplode;
        public static int[] GreenExplode;
        public static int[] BlackExplode;
        public static int[] WhiteExplode;
        public static int[] BlueExplode;

        public static int[] Spell;

        public static int _3N3;

        /// <summary>
        /// Also used by EffectManager.ProcessSpell to pick a spell sound.
        /// </summary>
        public static System.Random random = new System.Random();

        public static void PlayTileExplode(Tile tile)
        {
            // Next(0, 2) yields 0 or 1, so each color array needs at least two entries.
            int rand = random.Next(0, 2);

            if (tile.Color == 0)
            {
                RSoundFactory.Instance.PlayEffect(RedExplode[rand], 0.7f);
            }
            else if (tile.Color == 1)
            {
                RSoundFactory.Instance.PlayEffect(YellowExplode[rand], 0.7f);
            }
            else if (tile.Color == 2)
            {
                RSoundFactory.Instance.PlayEffect(GreenExplode[rand], 0.7f);
            }
            else if (tile.Color == 3)
            {
                RSoundFactory.Instance.PlayEffect(BlueExplode[rand], 0.7f);
            }
            else if (tile.Color == 4)
            {
                RSoundFactory.Instance.PlayEffect(BlackExplode[rand], 0.7f);
            }
            else if (tile.Color == 5)
            {
                RSoundFactory.Instance.PlayEffect(WhiteExplode[rand], 0.7f);
            }
            else
            {
                // Any Color outside 0 to 5 falls back to the single Explode sound.
                RSoundFactory.Instance.PlayEffect(Explode, 0.7f);
            }
        }
    }
}
