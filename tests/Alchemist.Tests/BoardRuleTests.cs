/*
 * Checks the board's rules through whole frames of play. Lines of three or more explode and score,
 * and a swap that makes no line is undone. Chained and longer lines score more, and a line's
 * symbols can cast a spell that clears a wider area. A board with no move is dealt again, and in
 * Single Player the turn passes to the opponent and back. Each test sets up tiles with the Play
 * helper's Colour, Paint or Line, lets the game run with Wait, and then checks what was drawn and
 * scored.
 */
using System.Collections.Generic;
using System.Linq;
using Alchemy;
using Xunit;

namespace Alchemist.Tests
{
    /// <summary>
    /// The rules of the board that every mode rests on, played with pad 0 in Practice or Single Player.
    /// </summary>
    public class BoardRuleTests : GameTest
    {
        [Fact]
        public void LineOfThreeInAColumnExplodes()
        {
            Play play = new Play();
            play.Start("Practice");
            // The numbers read as x,y pairs: the tiles at 2,3, 2,4 and 2,6 get one colour.
            // Swapping 2,5 with 2,6 lifts the third into row 5, so column 2 holds a line from row
            // 3 to row 5.
            Tile[] line = play.Colour(2, 3, 2, 4, 2, 6);
            play.Swap(2, 5, 2, 6);
            play.Wait(60);
            Assert.All(line, tile => Assert.False(play.Holds(tile)));
            // One line of three is worth 36, which is 12 a tile.
            Assert.Equal(36, play.Board.Player1.Score);
        }

        [Fact]
        public void SwapWithoutALineSwapsBackAndADiagonalIsIgnored()
        {
            Play play = new Play();
            play.Start("Practice");
            play.Deal();
            Tile first = play.Board.Tiles[0, 0];
            Tile diagonal = play.Board.Tiles[1, 1];
            Tile beside = play.Board.Tiles[1, 0];
            // A diagonal neighbour is not taken as a partner: no illegal move is flagged and the
            // tile at 1,1 stays put. Pressing the side neighbour 1,0 next is what makes the swap.
            play.Swap(0, 0, 1, 1);
            Assert.DoesNotContain("\"ILLEGAL MOVE!\"", play.Seen);
            Assert.Same(diagonal, play.Board.Tiles[1, 1]);
            play.Press(1, 0);
            Assert.Contains("\"ILLEGAL MOVE!\"", play.Seen);
            // Once the rejected swap has played out, both tiles must be back where they began,
            // with nothing scored.
            play.Wait(60);
            Assert.Same(first, play.Board.Tiles[0, 0]);
            Assert.Same(beside, play.Board.Tiles[1, 0]);
            Assert.Equal(0, play.Board.Player1.Score);
        }

        [Fact]
        public void LongerLinesAndChainedLinesScoreMore()
        {
            Play play = new Play();
            play.Start("Practice");
            // This paints three separate lines of three, along rows 0, 2 and 8. The expected
            // total, 36 + 54 + 72, is 3×12, 3×18 and 3×24, so the lines of the chain score 12, 18
            // and 24 a tile, and the last one shows +24.
            play.Colour(0, 0, 1, 0, 2, 0, 0, 2, 1, 2, 2, 2, 5, 8, 6, 8, 7, 8);
            play.Wait(60);
            Assert.Contains("\"3X COMBO!\"", play.Seen);
            Assert.Contains("\"+24\"", play.Seen);
            Assert.Equal(36 + 54 + 72, play.Board.Player1.Score);

            // The score is zeroed so that the next check sees only the new line. The tiles at 1,4,
            // 2,4 and 4,4, with 3,5 swapped up into 3,4, make a row of four at 18 a tile.
            play.Board.Player1.Score = 0;
            play.Colour(1, 4, 2, 4, 4, 4, 3, 5);
            play.Swap(3, 4, 3, 5);
            play.Wait(60);
            Assert.Contains("\"4 OF A KIND!\"", play.Seen);
            Assert.Equal(4 * 18, play.Board.Player1.Score);
        }

        [Theory]
        [InlineData(2, 2, 2, "ex atte remi")]
        [InlineData(3, 0, 3, "anon mer incante")]
        [InlineData(0, 1, 3, "cor kun tasi")]
        [InlineData(2, 5, 3, "thorim ex rie")]
        [InlineData(4, 3, 0, "anon mer incante")]
        public void SymbolsOfALineCastTheirSpell(int First, int Second, int Third, string Spell)
        {
            Play play = new Play();
            play.Start("Practice");
            // The first three pairs are 2,4, 4,4 and 3,5, and the swap moves 3,5 up into 3,4.
            // After it, line[0], line[2] and line[1] stand left to right, holding First, Second
            // and Third.
            Tile[] line = play.Colour(2, 4, 4, 4, 3, 5, 7, 0, 0, 8);
            line[0].Symbol = First;
            line[2].Symbol = Second;
            line[1].Symbol = Third;
            play.Swap(3, 4, 3, 5);
            List<Tile> cleared = new List<Tile>();
            // The expected area is gathered before any frame runs, so it holds the tiles that
            // stand there before the explosion. For each spell that area is every tile of colour
            // 4, row 4, column 2, or the 3×3 block from 1,3 to 3,5.
            for (int x = 0; x < play.Board.Width; x++)
            {
                for (int y = 0; y < play.Board.Height; y++)
                {
                    bool inside = Spell == "ex atte remi" ? play.Board.Tiles[x, y].Color == 4
                        : Spell == "anon mer incante" ? y == 4
                        : Spell == "cor kun tasi" ? x == 2
                        : x >= 1 && x <= 3 && y >= 3 && y <= 5;
                    if (inside)
                    {
                        cleared.Add(play.Board.Tiles[x, y]);
                    }
                }
            }
            play.Wait(60);
            Assert.Contains("\"" + Spell + "\"", play.Seen);
            Assert.All(cleared, tile => Assert.False(play.Holds(tile)));
            // The line itself earns 36, and each tile the spell clears adds 25; ten cleared tiles
            // would give 36 + 250 = 286.
            Assert.Equal(36 + 25 * cleared.Count, play.Board.Player1.Score);
        }

        [Fact]
        public void BoardWithoutAMoveIsDealtAgain()
        {
            Play play = new Play();
            play.Start("Practice");
            // Colours follow (x + 2y) mod 6, so row 0 runs 0,1,2,3,4,5,0 and each row is the one
            // above shifted by two. The test expects no move on this board, so the game must deal
            // again, and the tile at 0,0 must be replaced.
            play.Paint((x, y) => (x + 2 * y) % 6, (x, y) => 3);
            Tile tile = play.Board.Tiles[0, 0];
            play.Wait(500);
            Assert.Contains("\"NO MORE MOVES!\"", play.Seen);
            Assert.False(play.Holds(tile));
        }

        [Fact]
        public void TurnPassesToTheOpponentAfterAMoveAndBack()
        {
            Play play = new Play();
            play.Start("Single Player");
            // The loop waits in steps of ten until the player's turn comes round, then waits a
            // little longer before making a line.
            while (!play.Board.turn)
            {
                play.Wait(10);
            }
            play.Wait(100);
            play.Line();
            // Making a line ends the player's turn at once. Within 300 more, the opponent must
            // have scored and handed the turn back, leaving the player's 36 untouched.
            Assert.False(play.Board.turn);
            Assert.Equal(36, play.Board.Player1.Score);
            play.Wait(300);
            Assert.True(play.Board.turn);
            Assert.True(play.Board.Player2.Score > 0);
            Assert.Equal(36, play.Board.Player1.Score);
        }
    }
}
