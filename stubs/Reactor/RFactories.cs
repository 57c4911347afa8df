// Stand-in for the Reactor engine's texture and sound factories and its scene: no art or audio file
// is read and no sound device is used. A texture keeps the name it was loaded under, for RScreen2D.
using System.Collections.Generic;

namespace Reactor
{
    public enum CONST_RTEXTURE_TYPE
    {
        CONST_RTEXTURE_TYPE_2D
    }

    public class RScene
    {
    }

    public class RTextureFactory
    {
        public static RTextureFactory Instance { get; private set; }

        private readonly List<string> names = new List<string>();

        public RTextureFactory()
        {
            Instance = this;
        }

        public int LoadTexture(string Path, string Name, CONST_RTEXTURE_TYPE Type)
        {
            lock (names)
            {
                names.Add(Name);
                return names.Count;
            }
        }

        /// <summary>
        /// There are no gamer pictures here.
        /// </summary>
        public int GetGamerProfileTextureID(int Index)
        {
            return -1;
        }

        internal string GetName(int TextureID)
        {
            lock (names)
            {
                return TextureID > 0 && TextureID <= names.Count ? names[TextureID - 1] : TextureID.ToString();
            }
        }
    }

    public class RSoundFactory
    {
        public static RSoundFactory Instance { get; private set; }

        private int effects;

        public RSoundFactory()
        {
            Instance = this;
        }

        public void Initialize()
        {
        }

        public int CreateSoundEffect(string Name, string Path)
        {
            return ++effects;
        }

        // Taken, and nothing is played.
        public void PlayEffect(int Effect, float Volume, float Pitch = 0f)
        {
        }

        public void PlaySong(string Path, float Volume)
        {
        }

        public void SetMediaLibraryRepeat(bool Repeat)
        {
        }
    }
}

// The engine's sound namespace, which MainMenuState names: its classes stand in namespace Reactor here.
namespace Reactor.RSound
{
}
