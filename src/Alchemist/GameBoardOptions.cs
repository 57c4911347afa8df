/*
 * Holds the settings for a game board: move limit, player count and characters.
 */
namespace Alchemy
{
    public class GameBoardOptions
    {
        public int playerMoveLimit = 15;
        public int NumPlayers = 1;
        public Character Player1;
        public Character Player2;
    }
}
