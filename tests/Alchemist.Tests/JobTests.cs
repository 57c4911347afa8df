/*
 * Plays each job of the game end to end through the Play helper, as a player would. The jobs are
 * the splash and title, choosing a controller, the menu cursor, the Single Player, Practice and
 * Multiplayer games, pausing and unplugging, game over and reset, high scores and their save,
 * help, purchase, credits and the limits of the trial. The strings given to Feed and Run are lines
 * of the pad script RInput reads, FRAMES PAD [WORD ...]. Screen items appear as RScreen2D notes
 * them: texture names bare, texts in quotes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alchemy;
using Microsoft.Xna.Framework.GamerServices;
using Reactor;
using Xunit;

namespace Alchemist.Tests
{
    /// <summary>
    /// One test for each job in JOBS.md, through the game as Game1 joins it.
    /// </summary>
    public class JobTests : GameTest
    {
        [Fact]
        public void Job01_StartShowsTheSplashThenTheTitleScreen()
        {
            // Frames are stepped by hand and Frame's result is ignored. After the single line "1
            // 0" runs out, the script has ended, yet frames go on with pad 0 connected and idle
            // until the menu is reached.
            Play play = new Play(true);
            RInput.Instance.Feed("1 0");
            List<string> screens = new List<string>();
            while (!(play.Current is MainMenuState))
            {
                play.Game.Frame();
                // A screen is recorded only when it differs from the one before, so a run of
                // identical frames counts once.
                string screen = string.Join(" | ", play.Screen);
                if (screens.Count == 0 || screens[screens.Count - 1] != screen)
                {
                    screens.Add(screen);
                }
            }
            Assert.Equal(new[]
            {
                "reactor",
                "sydafens",
                "paperbg | \"Bravavo Games    Presents\"",
                "town | \"v1.1 www.reisergames.example\" | \"Alchemist\" | \"Start\""
            }, screens);
        }

        [Fact]
        public void Job02_TitleScreenTakesControllerOneOrTwoAndRefusesThreeAndFour()
        {
            Play play = new Play();
            // Pads 2 and 3 are controllers 3 and 4: A on them shows a refusal and leaves
            // PlayerIndex at -1. Pad 1 is accepted, and B on it goes back to the title.
            play.Run("1 2 A");
            Assert.Contains("\"Controller 3 Not Supported\"", play.Screen);
            play.Run("1 3 A");
            Assert.Contains("\"Controller 4 Not Supported\"", play.Screen);
            Assert.Equal(-1, play.Game.PlayerIndex);
            play.Run("1 1 A");
            Assert.Equal(1, play.Game.PlayerIndex);
            Assert.DoesNotContain("\"Start\"", play.Screen);
            play.Run("1 1 B");
            Assert.Contains("\"Start\"", play.Screen);
        }

        [Fact]
        public void Job03_MenuCursorFollowsTheStickAndAPicksTheItemUnderIt()
        {
            Play play = new Play();
            play.Title();
            // A line with no words keeps the pad connected and idle for that many frames before
            // the next press.
            play.Run("101 0", "1 0 A");
            Assert.IsType<MainMenuState>(play.Current);
            float y = play.Game.PlayerMousePos.Y;
            // Holding the left stick at 0,1 for ten frames must move the cursor up by exactly 50,
            // which is 5 for each frame. Y is compared as an exact float.
            play.Run("10 0 0,1");
            Assert.Equal(y - 50, play.Game.PlayerMousePos.Y);
            play.Choose("Practice");
            Assert.IsType<GameBoardState>(play.Current);
        }

        [Fact]
        public void Job04_SinglePlayerPlaysTheOpponentInTurnsAgainstTheClock()
        {
            Play play = new Play();
            play.Start("Single Player");
            Assert.Contains("\"Prepare For Battle!\"", play.Seen);
            Assert.Equal("dungeon", play.Screen[0]);
            Assert.Contains("tiles", play.Screen);
            Assert.Contains("\"Opponent\"", play.Screen);
            // With no move made, the player's turns lapse and the opponent scores until the game
            // ends in a loss. No high score is offered, and Y keeps the game on the board.
            play.Wait(37500);
            Assert.Contains("\"Lost Your Turn!\"", play.Seen);
            Assert.True(play.Board.Player2.Score > 0);
            Assert.Contains("\"Game Over!\"", play.Screen);
            Assert.Contains("\"You Loose!\"", play.Screen);
            Assert.DoesNotContain("\"Press (Y) to Add High Score!\"", play.Screen);
            play.Run("1 0 Y");
            Assert.IsType<GameBoardState>(play.Current);
        }

        [Fact]
        public void Job05_SwapThatMakesALineExplodesItForScore()
        {
            Play play = new Play();
            play.Start("Practice");
            // Line makes one line of three for pad 0, worth 36 and shown as +12. The cells of row
            // 4 from x 2 to 4 must hold tiles again after it goes.
            Tile[] line = play.Line();
            Assert.Equal(36, play.Board.Player1.Score);
            Assert.Contains("\"+12\"", play.Seen);
            Assert.All(line, tile => Assert.False(play.Holds(tile)));
            Assert.All(new[] { 2, 3, 4 }, x => Assert.NotNull(play.Board.Tiles[x, 4]));
        }

        [Fact]
        public void Job06_StartPausesTheGameAndBackWhilePausedGoesBackToTheMenu()
        {
            Play play = new Play();
            play.Start("Practice");
            play.Run("1 0 Start");
            Assert.Contains("\"  Player 1 Paused Press Back to Quit\"", play.Screen);
            // Single throws unless exactly one drawn item holds a colon, the clock. While the game
            // is paused, that same clock text must still be there 120 waits later; once unpaused,
            // it must have changed.
            string clock = play.Screen.Single(item => item.Contains(':'));
            play.Wait(120);
            Assert.Contains(clock, play.Screen);
            play.Run("1 0 Start", "120 0");
            Assert.DoesNotContain("\"  Player 1 Paused Press Back to Quit\"", play.Screen);
            Assert.DoesNotContain(clock, play.Screen);
            // An off line unplugs pad 0, and RInput gives it an empty state. The game then asks
            // for the pad back, and the next line naming pad 0 reconnects it to the paused screen.
            play.Run("1 0 off");
            Assert.Contains("\"  Please Reconnect Player 1 Controller\"", play.Screen);
            play.Run("1 0");
            Assert.Contains("\"  Player 1 Paused Press Back to Quit\"", play.Screen);
            // Back is held for one frame, and one idle frame follows before the menu is checked.
            play.Run("1 0 Back", "1 0");
            Assert.IsType<MainMenuState>(play.Current);
            Assert.Contains("\"Single Player\"", play.Screen);
        }

        [Fact]
        public void Job07_AtGameOverADealsANewBoardAndRestartsScoresAndClock()
        {
            Play play = new Play();
            play.Start("Practice");
            play.Line();
            // The wait runs past the end of the clock so the game is over. A then deals a new
            // board, so the tile once at 0,0 must be gone, the score zero and the clock back at
            // 9:59.
            play.Wait(22500);
            Assert.Contains("\"Game Over!\"", play.Screen);
            Assert.Contains("\"Press (A) to Reset!\"", play.Screen);
            Tile tile = play.Board.Tiles[0, 0];
            play.Run("1 0 A", "1 0");
            Assert.False(play.Holds(tile));
            Assert.Equal(0, play.Board.Player1.Score);
            Assert.Contains("\"9:59\"", play.Screen);
            Assert.DoesNotContain("\"Game Over!\"", play.Screen);
        }

        [Fact]
        public void Job08_PracticeIsTheBoardAloneForTenMinutes()
        {
            // This is set before Play so the whole run is out of the trial. IsTrialMode is static
            // and stays so until something sets it again.
            Guide.IsTrialMode = false;
            Play play = new Play();
            play.Start("Practice");
            Assert.Null(play.Board.Player2);
            Assert.DoesNotContain("\"Opponent\"", play.Screen);
            // With no opponent, the turn never passes and no turn is lost. The game is not over
            // after 37000 waits but is after 500 more.
            play.Wait(37000);
            Assert.False(play.Board.turn);
            Assert.DoesNotContain("\"Lost Your Turn!\"", play.Seen);
            Assert.DoesNotContain("\"Game Over!\"", play.Screen);
            play.Wait(500);
            Assert.Contains("\"Game Over!\"", play.Screen);
        }

        [Fact]
        public void Job09_MultiplayerIsTwoPlayersOnOneBoardInTurns()
        {
            Play play = new Play();
            // A line of 0 frames still connects the pad it names: RInput signs in pad 1's gamer,
            // whose gamertag is "Player 2", and reads on at once.
            play.Run("0 1");
            Guide.IsTrialMode = false;
            play.Title();
            play.Choose("Multiplayer");
            play.Wait(400);
            Assert.True(play.Board.twoPlayer);
            Assert.Equal("Player 2", play.Board.Player2.Name);
            // The loops wait for the opening turn, then for the turn to leave and come back after
            // the press at 3,4, before pad 0 makes its line.
            while (!play.Board.turn)
            {
                play.Wait(10);
            }
            play.Press(3, 4);
            while (play.Board.turn)
            {
                play.Wait(10);
            }
            while (!play.Board.turn)
            {
                play.Wait(10);
            }
            play.Line();
            Assert.False(play.Board.turn);
            // After the line, the clocks run out. Player 1 must win and be offered a high score,
            // and Y must open the high score screen with 36 as the last score.
            play.Wait(37600);
            Assert.Contains("\"Player 1 Wins!\"", play.Screen);
            Assert.Contains("\"Press (Y) to Add High Score!\"", play.Screen);
            play.Run("1 0 Y");
            Assert.IsType<HighScoreState>(play.Current);
            Assert.Equal(36, HighScoreKeeper.Instance.LastScore.Score);
        }

        [Fact]
        public void Job10_HighScoreIsNamedShownSavedAndShownAgainAtTheNextRun()
        {
            Play play = new Play();
            play.Start("Practice");
            play.Line();
            play.Wait(22500);
            play.Run("1 0 Y");
            Assert.IsType<HighScoreState>(play.Current);
            Assert.Contains("\"1) Player 1\"", play.Screen);
            Assert.Contains("\"36\"", play.Screen);
            // The save file is deleted before the high score screen is left, so the score a new
            // Play shows later must come from a save made after this point. File.Delete does not
            // throw when the file is missing.
            File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Alchemist", "highscores.stuff"));
            play.Run("110 0", "1 0 A", "60 0");
            Assert.IsType<MainMenuState>(play.Current);

            Guide.IsTrialMode = false;
            // A second Play stands for the next run of the game, and its High Scores screen must
            // show the saved entry.
            Play next = new Play();
            next.Title();
            next.Choose("High Scores");
            next.Wait(1);
            Assert.Contains("\"1) Player 1\"", next.Screen);
            Assert.Contains("\"36\"", next.Screen);
        }

        [Fact]
        public void Job11_HelpShowsThreePagesThenTheMenu()
        {
            Play play = new Play();
            play.Title();
            play.Choose("Help");
            Assert.Contains("help0", play.Screen);
            // Each page is left with A after 110 idle frames, and after the third page the menu
            // with its Help item is back.
            play.Run("110 0", "1 0 A");
            Assert.Contains("help1", play.Screen);
            play.Run("110 0", "1 0 A");
            Assert.Contains("help2", play.Screen);
            play.Run("110 0", "1 0 A");
            Assert.Contains("\"Help\"", play.Screen);
            Assert.DoesNotContain("help2", play.Screen);
        }

        [Fact]
        public void Job12_PurchaseOpensTheMarketplaceAndTheGameStaysATrial()
        {
            // Console.Error is swapped for a StringWriter to catch the line ShowMarketplace
            // writes. It is restored in finally, so a failing assertion does not leave it swapped.
            TextWriter error = Console.Error;
            StringWriter log = new StringWriter();
            Console.SetError(log);
            try
            {
                Play play = new Play();
                play.Title();
                play.Choose("Purchase");
                Assert.Contains("Marketplace", log.ToString());
                // Guide makes no purchase, so the game must still be a trial and must keep
                // offering Purchase.
                play.Wait(700);
                Assert.True(play.Game.IsTrialMode());
                Assert.Contains("\"Purchase\"", play.Screen);
            }
            finally
            {
                Console.SetError(error);
            }
        }

        [Fact]
        public void Job13_QuitRollsTheCreditsAndAEndsThemOnceMostHavePassed()
        {
            Play play = new Play();
            play.Title();
            play.Choose("Quit");
            Assert.Equal(new[] { "credits" }, play.Screen);
            // Run's result stays true while the game goes on. A soon after the credits start does
            // not end them, but after 150 more idle frames A does.
            Assert.True(play.Run("1 0 A", "1 0"));
            Assert.False(play.Run("150 0", "1 0 A", "1 0"));
        }

        [Fact]
        public void Job14_TrialGreysMultiplayerAndHighScoresOffersPurchaseAndShortensPractice()
        {
            Play play = new Play();
            play.Title();
            // In the trial, Purchase is on the menu after this wait, and choosing Multiplayer or
            // High Scores leaves the menu in place. Practice then starts with a clock that reads
            // five minutes and some seconds.
            play.Wait(700);
            Assert.Contains("\"Purchase\"", play.Screen);
            play.Choose("Multiplayer");
            play.Choose("High Scores");
            Assert.IsType<MainMenuState>(play.Current);
            play.Choose("Practice");
            play.Wait(200);
            Assert.Contains(play.Screen, item => item.StartsWith("\"5:"));
        }
    }
}
