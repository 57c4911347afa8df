/*
 * Drives the game through Play's pad scripts to check three things: the menu's messages for a
 * missing sign-in or controller, what a second pad does on the menu, in a game and in the trial,
 * and how the high-score table is ranked. Each test starts a fresh Play at the title screen, and
 * GameTest turns the trial back on afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using Alchemy;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace Alchemist.Tests
{
    /// <summary>
    /// What the menu says when something is missing, the second gamer's sign-in, and the high-score table.
    /// </summary>
    public class MenuRuleTests : GameTest
    {
        [Fact]
        public void MenuSaysWhatIsMissingForPurchaseAndMultiplayer()
        {
            Play play = new Play();
            play.Run("1 1 A");
            play.Choose("Purchase");
            Assert.Contains("\"You must be signed into Live!\"", play.Screen);
            // This must come before Choose, because Choose places the cursor from a menu list that
            // gains Purchase only in the trial.
            Guide.IsTrialMode = false;
            play.Choose("Multiplayer");
            Assert.Contains("\"Please Connect Controller 1\"", play.Screen);
            Assert.IsType<MainMenuState>(play.Current);
        }

        [Fact]
        public void SecondGamerSigningInOnTheMenuStartsATwoPlayerGame()
        {
            Guide.IsTrialMode = false;
            Play play = new Play();
            play.Title();
            play.Choose("Multiplayer");
            Assert.Contains("\"Please Connect Controller 2\"", play.Screen);
            // One frame with pad 1 present and no buttons pressed counts as the second gamer
            // signing in.
            play.Run("1 1");
            GameBoardState game = Assert.IsType<GameBoardState>(play.Current);
            Assert.True(game.twoplayer);
            Assert.Equal("Player 2", game.options.Player2.Name);
            play.Wait(1);
            Assert.StartsWith("location", play.Screen[0]);
        }

        [Fact]
        public void SecondGamerSigningInDuringAGameStartsNothing()
        {
            Guide.IsTrialMode = false;
            Play play = new Play();
            play.Title();
            play.Choose("Practice");
            play.Run("1 1");
            Assert.Null(play.Queued);
        }

        [Fact]
        public void SecondGamerSigningInDuringTheTrialStartsNothing()
        {
            Play play = new Play();
            play.Title();
            play.Run("1 1");
            Assert.IsType<MainMenuState>(play.Current);
        }

        [Fact]
        public void HighScoreTableShowsTheBestFifteenHighestFirstAndMarksTheNewOne()
        {
            Play play = new Play();
            HighScoreState table = new HighScoreState();
            for (int i = 1; i <= 16; i++)
            {
                HighScoreKeeper.Instance.PlayerScores.Add(new HighScore { Name = "Gamer " + i, Score = 10 * i });
            }
            // The scores run 160 down to 100 for ranks 1 to 7, then 95 takes rank 8 and 90 down to
            // 30 fill ranks 9 to 15, so Gamer 2 and Gamer 1 drop out.
            Character player = new Character(true) { Name = "Player 1", Score = 95 };
            table.AddScore(player);
            GameState.Instance.QueueState(table);
            // Ending the current state lets the next frame switch to the queued table, as the Play
            // constructor does to reach the title.
            play.Current.IsFinished = true;
            play.Wait(1);
            // Only ranked rows contain ") ".
            List<string> rows = play.Screen.Where(item => item.Contains(") ")).ToList();
            Assert.Equal(15, rows.Count);
            Assert.Equal("\"1) Gamer 16\"", rows[0]);
            Assert.Equal("\"8) Player 1\"", rows[7]);
            Assert.Equal("\"15) Gamer 3\"", rows[14]);
            Assert.True(HighScoreKeeper.Instance.AddedScore);
            Assert.Equal("Player 1", HighScoreKeeper.Instance.LastScore.Name);
        }
    }
}
