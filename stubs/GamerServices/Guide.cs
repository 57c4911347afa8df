// Stand-in for XNA's Guide (Microsoft.Xna.Framework.GamerServices), which MonoGame lacks: the trial
// status, the marketplace (billing), the on-screen keyboard and the storage device selector.
// No purchase is made here: the game is an unpaid trial, and only a test's own call sets it otherwise.
using System;
using System.Threading;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        public static bool IsTrialMode { get; set; } = true;

        /// <summary>
        /// No Guide overlay shows here.
        /// </summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        public static void ShowMarketplace(PlayerIndex Player)
        {
            Console.Error.WriteLine("Marketplace for " + Player + ": no purchase is made here, the game stays a trial.");
        }

        /// <summary>
        /// The player takes the offered text.
        /// </summary>
        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex Player, string Title, string Description, string DefaultText,
            AsyncCallback Callback, object State)
        {
            return Complete(new GuideResult(State, DefaultText), Callback);
        }

        public static string EndShowKeyboardInput(IAsyncResult Result)
        {
            return ((GuideResult)Result).Text;
        }

        /// <summary>
        /// There is one storage device, and it is picked.
        /// </summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback Callback, object State)
        {
            return Complete(new GuideResult(State, null), Callback);
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult Result)
        {
            return new StorageDevice();
        }

        private static IAsyncResult Complete(GuideResult Result, AsyncCallback Callback)
        {
            if (Callback != null)
            {
                Callback(Result);
            }
            return Result;
        }

        private class GuideResult : IAsyncResult
        {
            public GuideResult(object State, string Text)
            {
                AsyncState = State;
                this.Text = Text;
            }

            public string Text { get; private set; }
            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle
            {
                get { return new ManualResetEvent(true); }
            }
            public bool CompletedSynchronously
            {
                get { return true; }
            }
            public bool IsCompleted
            {
                get { return true; }
            }
        }
    }
}
