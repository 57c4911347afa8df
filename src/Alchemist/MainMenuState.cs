/*
 * Runs the game's main menu. The first Update builds a centered column of menu items. After that,
 * each Update moves a virtual cursor with the chosen controller's left stick, and a fresh A press
 * over an item either queues the next state (game board, high scores or credits) and sets
 * IsFinished, or opens the help. Until a controller is chosen, a start prompt waits for A or Start
 * on controller 1 or 2, and B on the menu returns to that prompt. Render2D fades the scene in and
 * slides the title up. It then draws the menu, a help pane or the prompt, using the alpha, help
 * and checkPlayerIndex fields that Update also reads. A SignedIn handler hooked in the constructor
 * can start a two-player game by itself, and it is unhooked once the state finishes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Reactor;
using Microsoft.Xna.Framework.GamerServices;
using Reactor.RSound;
using Microsoft.Xna.Framework.Graphics;

namespace Alchemy
{
    public class MainMenuState : State
    {
        /// <summary>
        /// When true, Init skips the start prompt. The next Render2D with help closed then clears
        /// the message, disposes any remaining GameBoard.Instance, jumps the fade to full alpha and
        /// resets this flag to false. HideHelp also sets it after the last help pane, so closing
        /// help restores the menu at once.
        /// </summary>
        public bool ReEntry;

        /// <summary>
        /// The alpha of the background
        /// </summary>
		float bgalpha = 0f;

        /// <summary>
        /// The alpha of the game board
        /// </summary>
		float boardalpha = 0f;

		/// <summary>
		/// The alpha of the whole thing
		/// </summary>
		float alpha = 0f;

        DateTime timer;

		/// <summary>
		/// Starts true so the first Update reads the trial mode once. Update sets it true again
		/// whenever the trial mode changes, and the following Update then re-reads the mode.
		/// </summary>
		bool TrialStatusChanged = true;

        /// <summary>
        /// The alpha of the game over
        /// </summary>
		float gameoveralpha = 0f;
		bool gameover = false;

        /// <summary>
        /// Has the game been initilzed
        /// </summary>
		bool init = false;

        /// <summary>
        /// The position the character is looking at on screen
        /// </summary>
		public R2DVECTOR PlayerMousePos = new R2DVECTOR();

        /// <summary>
        /// List of all the menu objects
        /// </summary>
		List<MenuItem> menuItems = null;

		/// <summary>
		/// Holds whether A was down during the previous Update; it is overwritten with clickDown at
		/// the end of each Update. A click therefore acts only on the frame A goes from up to down,
		/// not on every frame it is held.
		/// </summary>
		bool MouseDown = false;
		bool SpacePressed = false;
        /// <summary>
        /// Static, so every instance shares it. It mirrors GameState.game.IsTrialMode() as polled
        /// in Update. While true, the menu gains a Purchase row, Multiplayer and High Scores do
        /// nothing, and the SignedIn handler does not start games. It is also passed to every
        /// Character created here.
        /// </summary>
        public static bool IsTrial = false;


        /// <summary>
        /// Timer used for drawing the help
        /// </summary>
		float helpTimer = 0f;

        /// <summary>
        /// Timer that is used to disable controls
        /// </summary>
        float helpActiveTimer = 100;

        /// <summary>
        /// Is the A Button Pressed
        /// </summary>
        bool AButtonPressed = false;
        /// <summary>
        /// True while the start prompt is up and no controller has been picked. In that state
        /// Update polls controllers 1 to 4 instead of moving the cursor, and Render2D draws "Start"
        /// instead of the menu. Init clears it on re-entry, and a B press on the menu sets it back.
        /// </summary>
        public bool checkPlayerIndex = true;

        /// <summary>
        /// Is the help currently being shown
        /// </summary>
        bool help = false;

        /// <summary>
        /// Which pane of the help is currently being shown
        /// </summary>
        int helpPane = 0;

        /// <summary>
        /// When the message should be displayed
        /// </summary>
        float messageTimer = 0f;
                
        /// <summary>
        /// How long to display the title for
        /// </summary>
		float timeTitleDisplayed = 300f;
        /// <summary>
        /// Shown centered at 90% of the viewport height, with messageTimer as its alpha. Failed
        /// game starts and purchases set it; re-entry and closing help clear it.
        /// </summary>
        string message = "";

        /// <summary>
        /// The handler stays hooked for the life of the state until Update sees IsFinished and
        /// unhooks it. Until then, a second profile signing in can start a game even while help or
        /// the start prompt is showing.
        /// </summary>
        public MainMenuState()
        {
            SignedInGamer.SignedIn += SignedInGamer_SignedIn;
        }

        HighScoreState scores;

        /// <summary>
        /// Rebuilds menuItems from scratch each call, so calling it again after a trial change or a
        /// purchase adds or drops the Purchase row. Each item is centered horizontally on its own
        /// measured width. Its top is at viewport height / 2 - 250 + title height + 10 + row index
        /// * its own measured height. For example, a 720-high viewport, a title 100 high and items
        /// 40 high put row 0 at 360 - 250 + 100 + 10 = 220 and row 1 at 260.
        /// </summary>
        public void Init()
        {
            // The cursor starts at the viewport center on every Init, including rebuilds caused by
            // a trial change.
            PlayerMousePos.X = REngine.Instance.GetViewport().Width * 0.5f;
            PlayerMousePos.Y = REngine.Instance.GetViewport().Height * 0.5f;
            if (ReEntry)
            {
                checkPlayerIndex = false;
            }
            init = true;

            menuItems = new List<MenuItem>();



            // Row index; every item that is added pushes the ones after it down one row.
            int c = 0;

            // The title's measured height offsets the whole column, so the first item sits 10
            // pixels below where Render2D finally places the title (viewport height / 2 - 250).
            R2DVECTOR dim = Fonts.Title.Measure("Alchemist");
            R2DVECTOR dim2;



            dim2 = Fonts.BravavoFont.Measure("Single Player");
            MenuItem item1 = new MenuItem(new R2DVECTOR(GameState.game.Reactor.GetViewport().Width * 0.5f - dim2.X * 0.5f, GameState.game.Reactor.GetViewport().Height *0.5f - 250f + dim2.Y * c + dim.Y +10f), "Single Player");
            // Width and Height form the hit box that Update tests against the cursor.
            item1.Width = (int)dim2.X;
            item1.Height = (int)dim2.Y;
            menuItems.Add(item1);
            c++;

            dim2 = Fonts.BravavoFont.Measure("Multiplayer");
            MenuItem item2 = new MenuItem(new R2DVECTOR(GameState.game.Reactor.GetViewport().Width * 0.5f - dim2.X * 0.5f, GameState.game.Reactor.GetViewport().Height *0.5f - 250f + dim2.Y * c + dim.Y + 10f), "Multiplayer");
            item2.Width = (int)dim2.X;
            item2.Height = (int)dim2.Y;
            menuItems.Add(item2);
            c++;

            dim2 = Fonts.BravavoFont.Measure("Practice");
            MenuItem item3= new MenuItem(new R2DVECTOR(GameState.game.Reactor.GetViewport().Width * 0.5f - dim2.X *0.5f, GameState.game.Reactor.GetViewport().Height * 0.5f-250f+ dim2.Y * c + dim.Y + 10f), "Practice");
            item3.Width = (int)dim2.X;
            item3.Height = (int)dim2.Y;
            menuItems.Add(item3);
            c++;

            // Purchase sits between Practice and Help only in trial mode. When present it moves
            // Help, High Scores and Quit down one row each.
            if (IsTrial)
            {
                dim2 = Fonts.BravavoFont.Measure("Purchase");
                MenuItem item5 = new MenuItem(new R2DVECTOR(GameState.game.Reactor.GetViewport().Width * 0.5f - dim2.X * 0.5f, GameState.game.Reactor.GetViewport().Height * 0.5f - 250f + dim2.Y * c + dim.Y + 10f), "Purchase");
                item5.Width = (int)dim2.X;
                item5.Height = (int)dim2.Y;
                menuItems.Add(item5);
                c++;
            }

            dim2 = Fonts.BravavoFont.Measure("Help");
            MenuItem item4 = new MenuItem(new R2DVECTOR(GameState.game.Reactor.GetViewport().Width * 0.5f - dim2.X * 0.5f, GameState.game.Reactor.GetViewport().Height * 0.5f - 250f +dim2.Y * c + dim.Y + 10f), "Help");
            item4.Width = (int)dim2.X;
            item4.Height = (int)dim2.Y;
            menuItems.Add(item4);
            c++;

            dim2 = Fonts.BravavoFont.Measure("High Scores");
            MenuItem item6 = new MenuItem(new R2DVECTOR(GameState.game.Reactor.GetViewport().Width * 0.5f - dim2.X * 0.5f, GameState.game.Reactor.GetViewport().Height * 0.5f - 250f + dim2.Y * c + dim.Y + 10f), "High Scores");
            item6.Width = (int)dim2.X;
            item6.Height = (int)dim2.Y;
            menuItems.Add(item6);
            c++;


            dim2 = Fonts.BravavoFont.Measure("Quit");
            MenuItem item7 = new MenuItem(new R2DVECTOR(GameState.game.Reactor.GetViewport().Width * 0.5f - dim2.X * 0.5f, GameState.game.Reactor.GetViewport().Height * 0.5f - 250f + dim2.Y * c + dim.Y + 10f), "Quit");
            item7.Width = (int)dim2.X;
            item7.Height = (int)dim2.Y;
            menuItems.Add(item7);
            
        }
        /// <summary>
        /// 3D drawing is handed to EffectManager whenever one exists; the menu itself draws only in
        /// Render2D.
        /// </summary>
        public override void Render()
        {
            if (EffectManager.Instance != null)
                EffectManager.Instance.Render();
        }

        /// <summary>
        /// Reacts only to a profile on PlayerIndex.Two signing in outside trial mode. It then
        /// follows the same setup as the Multiplayer item, except that it does not check that
        /// controller 1 is connected. If player one's gamertag cannot be read, player one keeps the
        /// name "Me". Player two first gets player one's name plus "(1)", and the gamertag replaces
        /// it. If reading player two throws, the start is cancelled and a message is shown.
        /// </summary>
        private void SignedInGamer_SignedIn(object sender, SignedInEventArgs e)
        {
            if (e.Gamer.PlayerIndex == PlayerIndex.Two && IsTrial == false)
            {
                bool canStart = true;
                RSoundFactory.Instance.PlayEffect(Sounds.SuperCombo, 0.7f, 0f);
                
                GameBoardOptions go = new GameBoardOptions();
                go.Player1 = new Character(IsTrial);
                go.Player1.IsPlayer = true;
                go.Player1.Name = "Me";

                // Controller states are zero-based here, so index 1 is the second controller.
                if (RInput.Instance.GetControllerState(1).IsConnected == false)
                {
                    canStart = false;
                    message = "Please Connect Controller 2";
                }
                else
                {                    
                    try
                    {
                        Microsoft.Xna.Framework.GamerServices.SignedInGamer g = SignedInGamer.SignedInGamers[PlayerIndex.One];

                        go.Player1.Name = g.Gamertag;
                    }
                    catch { }
                    // Both characters are human (IsPlayer true), unlike Single Player, where the
                    // opponent is not.
                    go.Player2 = new Character(IsTrial);
                    go.Player2.IsPlayer = true;
                    go.Player2.Name = go.Player1.Name +"(1)";
                    try
                    {
                        Microsoft.Xna.Framework.GamerServices.SignedInGamer g = SignedInGamer.SignedInGamers[PlayerIndex.Two];

                        go.Player2.Name = g.Gamertag;
                    }
                    catch
                    {
                        canStart = false;
                        message = "Please Sign In Controller 2";
                    }
                }

                // On success the board is configured for two human players and queued, and this
                // state finishes, so Update unhooks the handler.
                if (canStart)
                {
                    go.NumPlayers = 2;
                    GameBoardState state = new GameBoardState(go);
                    state.twoplayer = true;
                    GameState.Instance.QueueState(state);
                    IsFinished = true;
                    Textures.RandomLocation();
                }
            }
        }

        /// <summary>
        /// Each Update runs in this order: the controller pick while the prompt is up, the
        /// trial-mode poll, the lazy Init, reading the cursor and buttons, the B-to-prompt check,
        /// menu or help input, storing the A state for edge detection, and finally unhooking the
        /// handler if finished.
        /// </summary>
        public override void Update()
        {          
            // Controllers are polled in order 1 to 4. If controllers 1 and 2 both press on the
            // same frame, the later check wins and PlayerIndex ends as 1. Controllers 3 and 4 only
            // set a message. Resetting helpActiveTimer to 0 delays menu clicks for about 100
            // Updates, so the press that picked the controller cannot also select an item.
            if (checkPlayerIndex)
            {
                try
                {
                    GamePadState c = RInput.Instance.GetControllerState(0);
                    if (c.IsConnected)
                    {
                        if (c.IsButtonDown(Buttons.A) || c.IsButtonDown(Buttons.Start))
                        {
                            GameState.game.PlayerIndex = 0;
                            helpActiveTimer = 0f;
                            checkPlayerIndex = false;
                            RSoundFactory.Instance.PlayEffect(Sounds.SuperCombo, 0.7f, 0f);

                        }
                    }
                    c = RInput.Instance.GetControllerState(1);
                    if (c.IsConnected)
                    {
                        if (c.IsButtonDown(Buttons.A) || c.IsButtonDown(Buttons.Start))
                        {
                            GameState.game.PlayerIndex = 1;
                            helpActiveTimer = 0f;
                            checkPlayerIndex = false;
                            RSoundFactory.Instance.PlayEffect(Sounds.SuperCombo, 0.7f, 0f);

                        }
                    }
                    c = RInput.Instance.GetControllerState(2);
                    if (c.IsConnected)
                    {
                        if (c.IsButtonDown(Buttons.A) || c.IsButtonDown(Buttons.Start))
                        {
                            message = "Controller 3 Not Supported";
                            helpActiveTimer = 0f;                           
                        }
                    }
                    c = RInput.Instance.GetControllerState(3);
                    if (c.IsConnected)
                    {
                        if (c.IsButtonDown(Buttons.A) || c.IsButtonDown(Buttons.Start))
                        {
                            message = "Controller 4 Not Supported";
                            helpActiveTimer = 0f;
                        }
                    }
                }
                catch { }
            }

            // Runs on the first Update, before the lazy Init below, so the first menu built
            // already has the right Purchase row.
            if (TrialStatusChanged == true)
            {
                IsTrial = GameState.game.IsTrialMode();
                TrialStatusChanged = false;
            }

            // A later change in trial status, such as after a purchase, updates IsTrial and
            // rebuilds the menu at once. The flag set here makes the next Update re-read the mode
            // again.
            if (IsTrial != GameState.game.IsTrialMode())
            {
                IsTrial = GameState.game.IsTrialMode();
                TrialStatusChanged = true;
                Init();
            }

            // The menu is built lazily on the first Update, not in the constructor. This needs the
            // viewport and fonts to be ready before the first Update.
            if (init == false) Init();
            

            // With no controller chosen or connected, the cursor is treated as (0, 0) with no
            // buttons down, so no item is hovered or clicked.
            bool clickDown = false;
            bool startdown = false;
            int x = 0;
            int y = 0;

            if (!checkPlayerIndex)
            {
                GamePadState c = RInput.Instance.GetControllerState(GameState.game.PlayerIndex);
                if (c.IsConnected)
                {
                    // Stick axes range from -1 to 1, so the cursor moves up to 5 pixels per
                    // Update. Y is subtracted because pushing the stick up gives a positive value,
                    // while screen Y grows downward.
                    PlayerMousePos.X += c.ThumbSticks.Left.X * 5f;
                    PlayerMousePos.Y -= c.ThumbSticks.Left.Y * 5f;

                    // The cursor position is published to the game object each Update.
                    GameState.game.PlayerMousePos = PlayerMousePos;

                    x = (int)PlayerMousePos.X; y = (int)PlayerMousePos.Y;

                    clickDown = c.IsButtonDown(Buttons.A);
                    startdown = c.IsButtonDown(Buttons.B);
                }
            }

            if (MouseDown == true && clickDown != false)
            {
                MouseDown = true;
            }
            else if (MouseDown == true && clickDown == false)
            {
                MouseDown = false;
            }

            // B returns to the start prompt only from the menu; while help is open it is ignored.
            if (!help)
            {
                if (startdown == true)
                {
                    checkPlayerIndex = true;
                }
            }

            // Menu input needs help closed and a controller picked. Otherwise the else branch
            // below handles help input.
            if (help == false && !checkPlayerIndex)
            {
                // Grows by 0.1 per Update, and items respond only once it passes 10, which takes
                // roughly 100 Updates after each reset to 0. Its starting value of 100 means the
                // very first Updates are not delayed by this check.
                helpActiveTimer += 0.1f;
                if (helpActiveTimer > 10f)
                {
                    // Hover is cleared on every item each Update and then set again on the one
                    // under the cursor. The test uses strict inequalities, so an item's edge
                    // pixels do not count. For an item at (600, 220) that is 80 by 40, the point
                    // (600, 230) misses and (601, 230) hits.
                    foreach (MenuItem item in menuItems)
                    {
                        item.MouseOver = false;

                        if (x > (int)item.Location.X && x < (int)item.Location.X + item.Width && y > (int)item.Location.Y && y < (int)item.Location.Y + item.Height)
                        {
                            item.MouseOver = true;

                            // Acts only on the Update where A goes from up to down, using
                            // MouseDown from the previous Update.
                            if (clickDown == true && MouseDown == false)
                            {
                                // Single Player needs a signed-in profile whose PlayerIndex
                                // matches the chosen controller. canStart is set false with
                                // "Please Sign In" before the loop, so an empty gamer list or no
                                // match keeps that message. The opponent is not a human player
                                // (IsPlayer false).
                                if (item.Text == "Single Player")
                                {
                                    bool canStart = true;
                                    RSoundFactory.Instance.PlayEffect(Sounds.SuperCombo, 0.7f, 0f);

                                    GameBoardOptions go = new GameBoardOptions();
                                    go.Player1 = new Character(IsTrial);
                                    go.Player1.IsPlayer = true;
                                    go.Player1.Name = "Player 1";
                                    try
                                    {
                                        canStart = false;
                                        message = "Please Sign In";
                                        foreach (Microsoft.Xna.Framework.GamerServices.SignedInGamer g in SignedInGamer.SignedInGamers)
                                        {
                                            if ((int)g.PlayerIndex == GameState.game.PlayerIndex)
                                            {
                                                canStart = true;
                                                message = "";
                                                go.Player1.Name = g.Gamertag;
                                                go.Player1.ControllerNumber = (int)g.PlayerIndex;
                                                break;
                                            }
                                        }
                                    }
                                    catch { message = "Please Sign In"; canStart = false; }
                                    if (canStart == true)
                                    {
                                        go.Player2 = new Character(IsTrial);
                                        go.Player2.IsPlayer = false;
                                        go.Player2.Name = "Opponent";
                                        GameBoardState state = new GameBoardState(go);
                                        GameState.Instance.QueueState(state);
                                        IsFinished = true;
                                        Textures.RandomLocation();
                                    }
                                }

                                // Practice uses the same sign-in check as Single Player, but it
                                // creates no second character and marks the board solo. Any
                                // exception leaves the "Please Sign In" message in place.
                                if (item.Text == "Practice")
                                {
                                    bool canStart = true;
                                    RSoundFactory.Instance.PlayEffect(Sounds.SuperCombo, 0.7f, 0f);
                                    GameBoardOptions go = new GameBoardOptions();
                                    go.Player1 = new Character(IsTrial);
                                    go.Player1.IsPlayer = true;
                                    go.Player1.Name = "Player 1";
                                    try
                                    {
                                        canStart = false;
                                        message = "Please Sign In";
                                        foreach (Microsoft.Xna.Framework.GamerServices.SignedInGamer g in SignedInGamer.SignedInGamers)
                                        {
                                            if ((int)g.PlayerIndex == GameState.game.PlayerIndex)
                                            {
                                                canStart = true;
                                                message = "";
                                                go.Player1.Name = g.Gamertag;
                                                break;
                                            }
                                        }
                                    }
                                    catch { }
                                    if (canStart == true)
                                    {
                                        GameBoardState state = new GameBoardState(go);
                                        state.solo = true;
                                        GameState.Instance.QueueState(state);
                                        IsFinished = true;
                                    }
                                }
                                // Multiplayer works only outside trial mode. It needs controllers
                                // 1 and 2 connected and a profile signed in on player two,
                                // whichever controller opened the menu. Player one's gamertag is
                                // optional, and player one keeps "Player 1" if it cannot be read.
                                if (item.Text == "Multiplayer")
                                {
                                    if (IsTrial == false)
                                    {
                                        helpActiveTimer = 0f;
                                        bool canStart = true;
                                        GamePadState c = RInput.Instance.GetControllerState(0);
                                        if (c.IsConnected == false)
                                        {
                                            canStart = false;
                                            message = "Please Connect Controller 1";
                                        }
                                        else
                                        {
                                            RSoundFactory.Instance.PlayEffect(Sounds.SuperCombo, 0.7f, 0f);

                                            GameBoardOptions go = new GameBoardOptions();
                                            go.Player1 = new Character(IsTrial);
                                            go.Player1.IsPlayer = true;
                                            go.Player1.Name = "Player 1";
                                            if (RInput.Instance.GetControllerState(1).IsConnected == false)
                                            {
                                                canStart = false;
                                                message = "Please Connect Controller 2";
                                            }
                                            else
                                            {                                               
                                                try
                                                {
                                                    Microsoft.Xna.Framework.GamerServices.SignedInGamer g = SignedInGamer.SignedInGamers[PlayerIndex.One];

                                                    go.Player1.Name = g.Gamertag;
                                                }
                                                catch { }
                                                go.Player2 = new Character(IsTrial);
                                                go.Player2.IsPlayer = true;
                                                go.Player2.Name = go.Player1.Name + "(1)";
                                                try
                                                {
                                                    Microsoft.Xna.Framework.GamerServices.SignedInGamer g = SignedInGamer.SignedInGamers[PlayerIndex.Two];

                                                    go.Player2.Name = g.Gamertag;
                                                }
                                                catch
                                                {
                                                    canStart = false;
                                                    message = "Please Sign In Both Controllers";
                                                }
                                            }

                                            if (canStart == true)
                                            {
                                                go.NumPlayers = 2;
                                                GameBoardState state = new GameBoardState(go);
                                                state.twoplayer = true;
                                                GameState.Instance.QueueState(state);
                                                IsFinished = true;
                                                Textures.RandomLocation();
                                            }
                                        }

                                    }
                                }
                                // Help needs no sign-in; ShowHelp switches Update and Render2D
                                // into help mode from the next frame.
                                if (item.Text == "Help")
                                {
                                    helpActiveTimer = 0f;
                                    RSoundFactory.Instance.PlayEffect(Sounds.SuperCombo, 0.7f, 0f);

                                    ShowHelp();
                                }
                                // In trial mode the click only restarts the input delay and opens
                                // nothing.
                                if (item.Text == "High Scores")
                                {
                                    helpActiveTimer = 0f;
                                    if (IsTrial == false)
                                    {
                                        RSoundFactory.Instance.PlayEffect(Sounds.SuperCombo, 0.7f, 0f);
                                        HighScoreState hs = new HighScoreState();
                                        GameState.Instance.QueueState(hs);
                                        IsFinished = true;
                                    }
                                }
                                // Purchase needs the chosen controller's profile to be signed into
                                // Live and to allow content purchases; the gamer's presence is
                                // also set to trial gameplay. On success the marketplace opens and
                                // Init rebuilds the menu. A missing profile or sign-in shows the
                                // Live message, and a missing privilege shows the privilege
                                // message.
                                if (item.Text == "Purchase")
                                {
                                    helpActiveTimer = 0f;
                                    bool signedin = false;
                                    bool canPurchase = false;
                                    try
                                    {
                                        if (Microsoft.Xna.Framework.GamerServices.SignedInGamer.SignedInGamers[GameState.game.PlayerIndex] != null)
                                        {
                                            if (Microsoft.Xna.Framework.GamerServices.SignedInGamer.SignedInGamers[GameState.game.PlayerIndex].IsSignedInToLive)
                                            {
                                                Microsoft.Xna.Framework.GamerServices.SignedInGamer.SignedInGamers[GameState.game.PlayerIndex].Presence.PresenceMode = Microsoft.Xna.Framework.GamerServices.GamerPresenceMode.InTrialGameplay;
                                                signedin = true;
                                                if (Microsoft.Xna.Framework.GamerServices.SignedInGamer.SignedInGamers[GameState.game.PlayerIndex].Privileges.AllowPurchaseContent == true)
                                                {
                                                    canPurchase = true;
                                                }
                                            }
                                        }
                                    }
                                    catch
                                    {
                                        message = "You must be signed into Live!";
                                    }

                                    if (signedin == true && canPurchase == true)
                                    {
                                        RSoundFactory.Instance.PlayEffect(Sounds.SuperCombo, 0.7f, 0f);
                                        Microsoft.Xna.Framework.GamerServices.Guide.ShowMarketplace(PlayerIndex.One);
                                        Init();
                                    }
                                    else
                                    {
                                        if (signedin == false)
                                        {
                                            message = "You must be signed into Live!";
                                        }
                                        else if (canPurchase == false)
                                        {
                                            message = "Your profile privileges prevent it.";
                                        }
                                    }
                                }

                                // Quit does not exit directly; it queues the credits state and
                                // finishes this one.
                                if (item.Text == "Quit")
                                {
                                    RSoundFactory.Instance.PlayEffect(Sounds.SuperCombo, 0.7f, 0f);
                                    CreditsState c = new CreditsState();
                                    GameState.Instance.QueueState(c);
                                    IsFinished = true;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // While help is shown, each fresh A press after the same roughly 100-Update delay
                // advances a pane, and the last press closes help.
                helpActiveTimer += 0.1f;
                if(clickDown == true && MouseDown == false && helpActiveTimer > 10f)
                {
                    RSoundFactory.Instance.PlayEffect(Sounds.SuperCombo, 0.7f, 0f);
                    HideHelp();
                }
            }
            // Stored after all checks so the next Update can tell a new press from a held one.
            MouseDown = clickDown;

            // Unhooking here keeps a finished menu from reacting to later sign-ins.
            if (IsFinished)
            {
                SignedInGamer.SignedIn -= SignedInGamer_SignedIn;
            }
        }

        /// <summary>
        /// Always starts at pane 0, and it restarts the input delay so the click that opened help
        /// does not also advance a pane.
        /// </summary>
        void ShowHelp()
        {
            help = true;
            helpPane = 0;
            helpActiveTimer = 0f;
        }

        /// <summary>
        /// There are three help panes, numbered 0 to 2. Presses on panes 0 and 1 move forward. A
        /// press on pane 2 closes help, clears the message, restarts the background fade and sets
        /// ReEntry so Render2D restores the title and menu at once.
        /// </summary>
        void HideHelp()
        {
            if (helpPane == 2)
            {
                help = false;
                bgalpha = 0f;
                messageTimer = 0f;
                message = "";
                ReEntry = true;
                helpActiveTimer = 0f;
            }
            else
            {
                helpActiveTimer = 0f;
                helpPane++;
            }
        }



        /// <summary>
        /// Renders the main menu
        /// </summary>
        public override void Render2D()
        {
                
            // Fades advance per rendered frame, not per Update. alpha grows by 0.00145 per frame,
            // so it reaches 1 after about 690 frames. During that time the title slides and the
            // menu stays hidden.
            if (help == false)
            {
                // messageTimer also serves as the message's alpha and grows by 0.1 per frame, so a
                // message fades in over about 10 frames after a reset to 0.
                messageTimer += 0.1f;
                bgalpha += 0.1f;
                if (bgalpha > 1f) bgalpha = 1f;
                
                alpha += 0.00145f;
                if (alpha > 1f) alpha = 1f;

                // Jumping alpha to 1 skips the slow title slide, so a returning player sees the
                // menu at once.
                if (ReEntry)
                {                    
                    message = "";
                    if(GameBoard.Instance != null)
                    {
                        GameBoard.Instance.Dispose();
                        GameBoard.Instance = null;
                    }
                    alpha = 1f;
                    timeTitleDisplayed = 60f;
                    ReEntry = false;
                }
            }

            // Once a controller is picked, the value drops by the current alpha each frame.
            if (!checkPlayerIndex)
            {
                timeTitleDisplayed -= alpha;
            }
            TimeSpan span = timer - DateTime.Now;            

            R2DVECTOR dim = Fonts.Title.Measure("Alchemist");
            R2DVECTOR dim2 = Fonts.BravavoFont.Measure(message);

            // These give the top-left of the title when it is centered on the screen, which is
            // where its slide starts.
            int xCenter2 = (int)(GameState.game.Reactor.GetViewport().Width * 0.5) - (int)(dim.X * 0.5);
            int yCenter2 = (int)(GameState.game.Reactor.GetViewport().Height * 0.5) - (int)(dim.Y * 0.5);

            // The background covers the whole viewport and shares the title's fade alpha.
            RScreen2D.Instance.Draw_Texture2D(Textures.Town, 0, 0, GameState.game.Reactor.GetViewport().Width, GameState.game.Reactor.GetViewport().Height, 1, 1, new R4DVECTOR(1, 1, 1, alpha));
            // The version text uses the same fade alpha and is placed relative to the title-safe
            // area's height.
            RScreen2D.Instance.Draw_TextureFont(Fonts.Credits, REngine.Instance.GetViewport().TitleSafeArea.Width / 2 - 400, REngine.Instance.GetViewport().TitleSafeArea.Height - 10, "v1.1\r\nwww.reisergames.example", new R4DVECTOR(1, 1, 1, alpha));

            if (help == false)
            {
                RScreen2D.Instance.Draw_TextureFont(Fonts.BravavoFont, (int)(GameState.game.Reactor.GetViewport().Width*0.5f - dim2.X*0.5f), (int)(GameState.game.Reactor.GetViewport().Height * 0.9f - dim2.Y * 0.5f), message, new R4DVECTOR(1, 1, 1, messageTimer));
            }

            // At alpha 0 the title is vertically centered; at alpha 1 it sits at viewport height /
            // 2 - 250, above the menu column. With a 720-high viewport and a 100-high title, it
            // moves from 310 to 110 and is at 210 when alpha is 0.5. The clamp keeps short
            // viewports on screen: a 400-high viewport would give -50, so it is drawn at 0.
            int yCenter = (int)R2DVECTOR.Lerp(new R2DVECTOR(0f, yCenter2), new R2DVECTOR(0f, GameState.game.Reactor.GetViewport().Height*0.5f-250f), alpha).Y;

            if(yCenter < 0)
            {
                yCenter = 0;
            }
            
            // While the fade runs, only the title is drawn. The backdrop and items appear once
            // alpha reaches 1.
            if (alpha < 1f)
            {
                if (help == false && !checkPlayerIndex)
                {
                    RScreen2D.Instance.Draw_TextureFont(Fonts.Title, xCenter2, yCenter, "Alchemist", new R4DVECTOR(1f, 1f, 1f, alpha), 0f, R2DVECTOR.Zero, new R2DVECTOR(1f, 1f));
                }
            }
            else
            {
                if (help == false && !checkPlayerIndex)
                {
                    if (scores == null) scores = new HighScoreState();
                    
                    if (menuItems.Count > 0)
                    {
                        R2DVECTOR first = menuItems[0].Location;
                        R2DVECTOR last = menuItems[menuItems.Count - 1].Location;
                        // The backdrop is 300 wide and centered. It starts 10 pixels above the
                        // first item and ends 70 pixels below the top of the last one. For items
                        // at y 220 and 460, it spans y 210 to 530.
                        RScreen2D.Instance.Draw_Rect2D((int)(REngine.Instance.GetViewport().Width * 0.5f) - 150, (int)(first.Y) - 10, 300, (int)(last.Y - first.Y) + 80, new R4DVECTOR(0.1f, 0.1f, 0.1f, 0.8f));
                    }
                    
                    RScreen2D.Instance.Draw_TextureFont(Fonts.Title, xCenter2, yCenter, "Alchemist", new R4DVECTOR(1f, 1f, 1f, alpha), 0f, R2DVECTOR.Zero, new R2DVECTOR(1f, 1f));

                    try
                    {

                        
                        // Each item draws itself, presumably using the MouseOver flag that Update
                        // sets; any exception while drawing is swallowed.
                        foreach (MenuItem item in menuItems)
                        {
                            item.Render();
                        }
                    }
                    catch { }
                }
            }

            // Each help pane is drawn at 1280 by 720, centered, and fades in as helpTimer grows by
            // 0.01 per frame, about 100 frames to reach full alpha.
            if (help == true && !checkPlayerIndex)
            {
                helpTimer += 0.01f;
                
                RScreen2D.Instance.Draw_Texture2D(Textures.Help[helpPane], REngine.Instance.GetViewport().Width / 2 - 640, REngine.Instance.GetViewport().Height / 2 - 360, 1280, 720, 1, 1, new R4DVECTOR(1f, 1f, 1f, helpTimer));

            }
            else
            {
                // The start prompt shows the title and "Start" centered, at 80% of the current
                // fade alpha.
                if (checkPlayerIndex)
                {
                    RScreen2D.Instance.Draw_TextureFont(Fonts.Title, xCenter2, yCenter, "Alchemist", new R4DVECTOR(1f, 1f, 1f, alpha), 0f, R2DVECTOR.Zero, new R2DVECTOR(1f, 1f));
                    R2DVECTOR dim3 = Fonts.BravavoFont.Measure("Start");
                    RScreen2D.Instance.Draw_TextureFont(Fonts.BravavoFont, (int)(REngine.Instance.GetViewport().Width * 0.5f - dim3.X*0.5f), (int)(REngine.Instance.GetViewport().Height * 0.5f - dim3.Y * 0.5f), "Start", new R4DVECTOR(1f, 1f, 1f, alpha*0.8f));
                }
            }
            

        }

        /// <summary>
        /// Only IsFinished is cleared; every other field, and the SignedIn hook state, keeps the
        /// value it had.
        /// </summary>
        public override void Reset()
        {
            IsFinished = false;
        }
    }
}
