// Stand-in for XNA's storage device (Microsoft.Xna.Framework.Storage), which MonoGame lacks:
// a container is a real folder, named after it, under the user's local application data folder.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        public bool IsConnected
        {
            get { return true; }
        }

        public StorageContainer OpenContainer(string Name)
        {
            return new StorageContainer(Name);
        }
    }

    public class StorageContainer : IDisposable
    {
        internal StorageContainer(string Name)
        {
            Path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), Name);
            Directory.CreateDirectory(Path);
        }

        public string Path { get; private set; }

        public void Dispose()
        {
        }
    }
}
