// Stand-in for the Reactor engine's pads (RInput): the four pads follow a pad script, read from
// standard input (or, in tests, from a string), one command a line:
//   FRAMES PAD [WORD ...]
// FRAMES is how many frames the line lasts (0 is allowed), PAD the pad's index (0 to 3). Each WORD is
// an XNA Buttons name held for those frames, X,Y for the left stick, or off, which unplugs the pad
// until a later line names it. A pad is connected from the first line that names it on, and its gamer
// signs in then. Blank lines and lines that start with # are skipped.
using System;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace Reactor
{
    public class RInput
    {
        public static RInput Instance { get; private set; }

        private readonly GamePadState[] pads = new GamePadState[4];
        private TextReader script = Console.In;
        private int linePad = -1;
        private int framesLeft;

        public RInput()
        {
            Instance = this;
            SignedInGamer.Reset();
        }

        public GamePadState GetControllerState(int Index)
        {
            return pads[Index];
        }

        /// <summary>
        /// The pads follow this script text from now on.
        /// </summary>
        public void Feed(string Script)
        {
            script = new StringReader(Script);
        }

        /// <summary>
        /// Steps the pads to the next frame, reading the next line when the current one has run out.
        /// Returns false at the end of the script.
        /// </summary>
        internal bool NextFrame()
        {
            if (--framesLeft > 0)
            {
                return true;
            }
            LetGo();
            string line;
            while ((line = script.ReadLine()) != null)
            {
                string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith("#"))
                {
                    continue;
                }
                framesLeft = int.Parse(words[0]);
                linePad = int.Parse(words[1]);
                Buttons buttons = 0;
                Vector2 stick = Vector2.Zero;
                bool connected = true;
                for (int i = 2; i < words.Length; i++)
                {
                    string[] axes = words[i].Split(',');
                    if (words[i] == "off")
                    {
                        connected = false;
                    }
                    else if (axes.Length == 2)
                    {
                        stick = new Vector2(float.Parse(axes[0], CultureInfo.InvariantCulture), float.Parse(axes[1], CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        buttons |= Enum.Parse<Buttons>(words[i]);
                    }
                }
                pads[linePad] = connected ? Pad(stick, buttons) : new GamePadState();
                if (connected)
                {
                    SignedInGamer.SignIn((PlayerIndex)linePad);
                }
                if (framesLeft > 0)
                {
                    return true;
                }
                LetGo();
            }
            return false;
        }

        private void LetGo()
        {
            if (linePad >= 0 && pads[linePad].IsConnected)
            {
                pads[linePad] = Pad(Vector2.Zero, 0);
            }
        }

        private static GamePadState Pad(Vector2 Stick, Buttons Held)
        {
            return new GamePadState(new GamePadThumbSticks(Stick, Vector2.Zero), new GamePadTriggers(), new GamePadButtons(Held), new GamePadDPad());
        }
    }
}
