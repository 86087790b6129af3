// Stand-in for the console's Storage (storage devices and save containers), which MonoGame does not have.
// There is one storage device; its containers are folders on disk under a save root:
// the value of the environment variable GOAVATARGO_SAVE_DIR when it is set and not empty,
// else <LocalApplicationData>/GoAvatarGo. Tests and tries set GOAVATARGO_SAVE_DIR to use a folder of their own.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>A save container: a folder on disk.</summary>
    public class StorageContainer : IDisposable
    {
        internal StorageContainer(string path)
        {
            Path = path;
        }

        /// <summary>The folder the game runs from.</summary>
        public static string TitleLocation
        {
            get { return AppContext.BaseDirectory; }
        }

        /// <summary>The container's folder.</summary>
        public string Path { get; private set; }

        /// <summary>Closes the container; nothing to release.</summary>
        public void Dispose()
        {
        }
    }

    /// <summary>The one storage device.</summary>
    public class StorageDevice
    {
        internal StorageDevice()
        {
        }

        /// <summary>Always true.</summary>
        public bool IsConnected
        {
            get { return true; }
        }

        /// <summary>Opens (creating if needed) the container folder &lt;root&gt;/&lt;titleName&gt;.</summary>
        public StorageContainer OpenContainer(string titleName)
        {
            string root = Environment.GetEnvironmentVariable("GOAVATARGO_SAVE_DIR");
            if (string.IsNullOrEmpty(root))
                root = System.IO.Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GoAvatarGo");

            string path = System.IO.Path.Combine(root, titleName);
            Directory.CreateDirectory(path);
            return new StorageContainer(path);
        }
    }
}
