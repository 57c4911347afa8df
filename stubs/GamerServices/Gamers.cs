// Stand-in for XNA's signed-in gamers (Microsoft.Xna.Framework.GamerServices), which MonoGame lacks.
// There is no Xbox LIVE here: a local gamer, "Player N", signs in on a pad when the pad script first
// connects it (RInput), counts as signed in to Live and may buy (the marketplace answers unpaid).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum GamerPresenceMode
    {
        InTrialGameplay
    }

    public class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent
        {
            get { return true; }
        }
    }

    public class Gamer
    {
        public string Gamertag { get; protected set; }

        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
    }

    public class SignedInGamer : Gamer
    {
        public static event EventHandler<SignedInEventArgs> SignedIn;

        private SignedInGamer(PlayerIndex Index)
        {
            PlayerIndex = Index;
            Gamertag = "Player " + ((int)Index + 1);
            Presence = new GamerPresence();
            Privileges = new GamerPrivileges();
        }

        public PlayerIndex PlayerIndex { get; private set; }
        public GamerPresence Presence { get; private set; }
        public GamerPrivileges Privileges { get; private set; }

        public bool IsSignedInToLive
        {
            get { return true; }
        }

        /// <summary>
        /// A gamer signs in on the pad, unless one is signed in there already.
        /// </summary>
        internal static void SignIn(PlayerIndex Index)
        {
            if (SignedInGamers[Index] == null)
            {
                SignedInGamer gamer = new SignedInGamer(Index);
                SignedInGamers.Pads[(int)Index] = gamer;
                if (SignedIn != null)
                {
                    SignedIn(null, new SignedInEventArgs(gamer));
                }
            }
        }

        /// <summary>
        /// A new set of pads: no gamer is signed in yet, and nobody listens yet.
        /// </summary>
        internal static void Reset()
        {
            Array.Clear(SignedInGamers.Pads, 0, SignedInGamers.Pads.Length);
            SignedIn = null;
        }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer Gamer)
        {
            this.Gamer = Gamer;
        }

        public SignedInGamer Gamer { get; private set; }
    }

    public class SignedInGamerCollection : IEnumerable<SignedInGamer>
    {
        internal readonly SignedInGamer[] Pads = new SignedInGamer[4];

        /// <summary>
        /// The gamer on that pad, or null.
        /// </summary>
        public SignedInGamer this[PlayerIndex Index]
        {
            get { return Pads[(int)Index]; }
        }

        /// <summary>
        /// The gamer at that position; past the end it throws.
        /// </summary>
        public SignedInGamer this[int Index]
        {
            get { return this.ElementAt(Index); }
        }

        public IEnumerator<SignedInGamer> GetEnumerator()
        {
            return Pads.Where(gamer => gamer != null).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
