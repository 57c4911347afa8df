/*
 * Holds the game's visual effects in one shared list and turns a matched chain of tiles into
 * spells that clear board tiles, add score and messages, play sounds and spawn effects. The first
 * EffectManager built becomes Instance, and every method works through Instance, so Initialize
 * must run before effects are added or updated. ProcessSpell reads the chain and fills the list
 * through CreateEffect. Update, Render and Render2D then walk that list each frame, with Update
 * dropping SymbolEffects whose alpha has fallen below zero.
 */
using System;
using System.Collections.Generic;
using Reactor;
using Microsoft.Xna.Framework;
using Alchemy.Effects;

namespace Alchemy
{
    public class EffectManager
    {
        #region Singleton
        public static EffectManager Instance { get; set; }
        #endregion

        List<Alchemy.Effects.Effect> _effects;

        /// <summary>
        /// Only the first instance claims Instance and later ones leave it unchanged; since methods
        /// use Instance._effects, a later instance acts on the first one's list.
        /// </summary>
        public EffectManager()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        public void Initialize()
        {
            // Replaces the list on Instance, discarding any effects already held; until this runs
            // _effects is null, so CreateEffect throws.
            Instance._effects = new List<Alchemy.Effects.Effect>();
        }

        public void CreateEffect(Alchemy.Effects.Effect effect)
        {
            Instance._effects.Add(effect);
        }

        /// <summary>
        /// Each spell check below runs on its own, so one chain can trigger several spells in a
        /// single call; tiles must hold at least one tile because tiles[0] supplies the symbol,
        /// color and board position used throughout.
        /// </summary>
        public void ProcessSpell(Character Player, List<Tile> tiles) 
        {
            // Next(1, 4) yields 1, 2 or 3, used as the index into Sounds.Spell by the pair spells.
            int s = Sounds.random.Next(1, 4);
            bool sameSymbol = true;

            int curSymbol = tiles[0].Symbol;

            // The chain counts as same-symbol only if every tile matches the first, so a one-tile
            // chain passes.
            foreach (Tile t in tiles)
            {
                if (curSymbol != t.Symbol)
                {
                    sameSymbol = false;
                }
            }

            if (sameSymbol)
            {
                for (int i = 0; i < tiles.Count; i++)
                {
                    SpellEffect e = new SpellEffect();
                    // The last argument is a random value from 0 to 13.
                    e.Init(tiles[i].Position(), tiles[i].Symbol, tiles[i].Color, GameBoard.Instance.Random.Next(0,14));
                    CreateEffect(e);
                    
                }

                ScoreKeeper.Instance.AddMessage("ex atte remi", tiles[0].BoardPosition, new R2DVECTOR(0, -0.3f), Fonts.Menu);

                // Sweeps the whole board, scoring 25 and removing each tile whose Color equals the
                // first chain tile's, including chain tiles of that color.
                for (int y = 0; y < GameBoard.Instance.Height; y++)
                {
                    for (int x = 0; x < GameBoard.Instance.Width; x++)
                    {
                        if (GameBoard.Instance.Tiles[x, y] != null)
                        {
                            if (GameBoard.Instance.Tiles[x, y].Color == tiles[0].Color)
                            {
                                ScoreKeeper.Instance.AddScore(Player, 25, new R2DVECTOR(x, y), new R2DVECTOR(0.0f, -1), tiles[0].Color);
                                SymbolEffect f = new SymbolEffect();
                                f.Init(GameBoard.Instance.Tiles[x, y].Position(), GameBoard.Instance.Tiles[x, y].Symbol, GameBoard.Instance.Tiles[x, y].Color);
                                CreateEffect(f);
                                
                                // Cleared only after the effect has copied the tile's position,
                                // symbol and color.
                                GameBoard.Instance.Tiles[x, y] = null;
                            }
                        }
                    }
                }

                RSoundFactory.Instance.PlayEffect(Sounds._3N3, 1.5f);
            }

            // Symbol 3 directly followed by symbol 0 anywhere in the chain clears the row of the
            // first chain tile, not of the pair; for example tiles[0] at board (2, 5) clears every
            // tile in row 5.
            if (SpellPair(tiles, 3, 0))
            {
                RSoundFactory.Instance.PlayEffect(Sounds.Spell[s], 1.0f);

                for (int i = 0; i < tiles.Count; i++)
                {
                    SpellEffect e = new SpellEffect();
                    e.Init(tiles[i].Position(), tiles[i].Symbol, tiles[i].Color, GameBoard.Instance.Random.Next(0,14));
                    CreateEffect(e);
                }

                ScoreKeeper.Instance.AddMessage("anon mer incante", tiles[0].BoardPosition, new R2DVECTOR(0, -0.3f), Fonts.Menu);

                int bY = (int)tiles[0].BoardPosition.Y;

                for (int x = 0; x < GameBoard.Instance.Width; x++)
                {
                    if (GameBoard.Instance.Tiles[x, bY] != null)
                    {
                        ScoreKeeper.Instance.AddScore(Player, 25, new R2DVECTOR(x, bY), new R2DVECTOR(0.0f, -1), tiles[0].Color);
                        SymbolEffect f = new SymbolEffect();
                        f.Init(GameBoard.Instance.Tiles[x, bY].Position(), GameBoard.Instance.Tiles[x, bY].Symbol, GameBoard.Instance.Tiles[x, bY].Color);
                        CreateEffect(f);
                        
                        GameBoard.Instance.Tiles[x, bY] = null;
                    }
                }
            }

            // Symbol 0 followed by symbol 1 clears the column of the first chain tile.
            if (SpellPair(tiles, 0, 1))
            {
                RSoundFactory.Instance.PlayEffect(Sounds.Spell[s], 1.0f);

                for (int i = 0; i < tiles.Count; i++)
                {
                    SpellEffect e = new SpellEffect();
                    e.Init(tiles[i].Position(), tiles[i].Symbol, tiles[i].Color, GameBoard.Instance.Random.Next(0,14));
                    CreateEffect(e);
                }

                ScoreKeeper.Instance.AddMessage("cor kun tasi", tiles[0].BoardPosition, new R2DVECTOR(0, -0.34f), Fonts.Menu);

                int bX = (int)tiles[0].BoardPosition.X;

                for (int y = 0; y < GameBoard.Instance.Height; y++)
                {
                    if (GameBoard.Instance.Tiles[bX, y] != null)
                    {
                        ScoreKeeper.Instance.AddScore(Player, 25, new R2DVECTOR(bX, y), new R2DVECTOR(0.0f, -1), tiles[0].Color);
                        SymbolEffect f = new SymbolEffect();
                        f.Init(GameBoard.Instance.Tiles[bX, y].Position(), GameBoard.Instance.Tiles[bX, y].Symbol, GameBoard.Instance.Tiles[bX, y].Color);
                        CreateEffect(f);

                        GameBoard.Instance.Tiles[bX, y] = null;
                    }
                }
            }

            // Symbol 2 followed by symbol 5 clears the 3 by 3 block centred on the first chain
            // tile.
            if (SpellPair(tiles, 2, 5))
            {
                RSoundFactory.Instance.PlayEffect(Sounds.Spell[s], 1.0f);

                for (int i = 0; i < tiles.Count; i++)
                {
                    SpellEffect e = new SpellEffect();
                    e.Init(tiles[i].Position(), tiles[i].Symbol, tiles[i].Color, GameBoard.Instance.Random.Next(0,14));
                    CreateEffect(e);
                }

                ScoreKeeper.Instance.AddMessage("thorim ex rie", tiles[0].BoardPosition, new R2DVECTOR(0, -0.34f), Fonts.Menu);

                // For example tiles[0] at (0, 4) gives bX -1 and bY 3, so x runs from -1 to 1 and
                // y from 3 to 5; cells with x of -1 are skipped, leaving six.
                int bX = (int)tiles[0].BoardPosition.X - 1;
                int bY = (int)tiles[0].BoardPosition.Y - 1;

                for (int x = bX; x < bX + 3; x++)
                {
                    for (int y = bY; y < bY + 3; y++)
                    {
                        if (x >= 0 && y >= 0)
                        {
                            // Negative indexes are filtered above; an exception thrown for a cell
                            // is dropped by the empty catch, and the loops go on to the next cell.
                            try
                            {
                                if (GameBoard.Instance.Tiles[x, y] != null)
                                {
                                    ScoreKeeper.Instance.AddScore(Player, 25, new R2DVECTOR(x, y), new R2DVECTOR(0.0f, -1), tiles[0].Color);
                                    SymbolEffect f = new SymbolEffect();
                                    f.Init(GameBoard.Instance.Tiles[x, y].Position(), GameBoard.Instance.Tiles[x, y].Symbol, GameBoard.Instance.Tiles[x, y].Color);
                                    CreateEffect(f);

                                    GameBoard.Instance.Tiles[x, y] = null;
                                }
                            }

                            catch { }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does the chain hold the symbol First followed by the symbol Second?
        /// </summary>
        static bool SpellPair(List<Tile> tiles, int First, int Second)
        {
            // Checks each adjacent pair in order, so order matters: with symbols 1, 3, 0 and First
            // 3, Second 0 the match is found at i = 2, while 0 then 3 would not match; a chain
            // shorter than two never matches.
            for (int i = 1; i < tiles.Count; i++)
            {
                if (tiles[i - 1].Symbol == First && tiles[i].Symbol == Second)
                {
                    return true;
                }
            }
            return false;
        }

        public void Render()
        {
            try
            {
                // An exception from any effect stops rendering the rest of the list for this frame
                // and is dropped.
                foreach (Effect e in Instance._effects)
                {
                    e.Render();
                }
            }
            catch { }
        }

        public void Render2D()
        {
            try
            {
                // Same handling as Render: the first exception ends this frame's pass.
                foreach (Effect e in Instance._effects)
                {
                    e.Render2D();
                }
            }
            catch { }
        }

        public void Update()
        {
            try
            {
                // Each effect is updated once per call, then a SymbolEffect whose alpha has gone
                // below zero is removed; i-- makes the next pass revisit the slot the following
                // effect shifted into.
                for(int i =0; i < Instance._effects.Count; i++)
                {
                    Instance._effects[i].Update();
                    if (Instance._effects[i] is SymbolEffect)
                    {
                        if (((SymbolEffect)Instance._effects[i]).alpha < 0)
                        {
                            Instance._effects.RemoveAt(i);
                            i--;
                        }
                    }
                }

                // Lets the list release spare capacity after removals.
                Instance._effects.TrimExcess();
            }
            catch { }
        }
    }
}
