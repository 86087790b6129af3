/*
 * Shows the storage device selector and keeps the device the player picks. The selector callback
 * only records the choice, and Update passes it on to the game on the game's own update. After
 * that, OpenStorageContainer opens the container once and FilePath joins the container's path with
 * the game's data file name.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace XnaGame.Engine
{
    /// <summary>
    /// Asks for a storage device and hands the game its save file's path. The game hears of the
    /// chosen device through OnMemoryUnitSelected, on the next Update.
    /// </summary>
    public class StorageManager
    {
        private StorageDevice _device;
        private StorageContainer _container;
        private bool _requested;
        private bool _selected;

        public bool MemoryUnitValid
        {
            get { return _device != null && _device.IsConnected; }
        }

        public void RequestMemoryUnit()
        {
            // While a selector is open, further requests do nothing until the callback clears the
            // flag.
            if (_requested)
                return;
            _requested = true;
            Guide.BeginShowStorageDeviceSelector(DeviceChosen, null);
        }

        private void DeviceChosen(IAsyncResult result)
        {
            _device = Guide.EndShowStorageDeviceSelector(result);
            _requested = false;
            // A null device leaves _selected false, so the game is not notified.
            _selected = _device != null;
        }

        public void OpenStorageContainer()
        {
            if (_container == null)
                _container = _device.OpenContainer("GoAvatarGo");
        }

        public string FilePath
        {
            get { return Path.Combine(_container.Path, XnaGame.DataFileName); }
        }

        public void Update(TimeSpan dt, XnaGame game)
        {
            if (_selected)
            {
                _selected = false;
                game.OnMemoryUnitSelected();
            }
        }
    }
}
