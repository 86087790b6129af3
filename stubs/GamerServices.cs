// Stand-in for the console's GamerServices (sign-in, Guide, trial mode, marketplace,
// storage device selector and avatars), which MonoGame does not have.
// One local profile, named after the machine's user, can sign in as PlayerIndex.One;
// the game always runs in trial mode unless a test sets Guide.IsTrialMode to false;
// avatars are drawn as a plain box.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>A signed-in local profile.</summary>
    public class SignedInGamer
    {
        private static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        internal SignedInGamer(string gamertag, PlayerIndex playerIndex, AvatarDescription avatar)
        {
            Gamertag = gamertag;
            PlayerIndex = playerIndex;
            Avatar = avatar;
        }

        /// <summary>The profile's name.</summary>
        public string Gamertag { get; private set; }

        /// <summary>The controller the profile is signed in on.</summary>
        public PlayerIndex PlayerIndex { get; private set; }

        /// <summary>The profile's avatar.</summary>
        public AvatarDescription Avatar { get; private set; }

        /// <summary>The gamers currently signed in, by player index.</summary>
        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }

        /// <summary>Raised after a gamer signs in.</summary>
        public static event EventHandler<SignedInEventArgs> SignedIn;

        /// <summary>Raised after a gamer signs out.</summary>
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        internal static void RaiseSignedIn(SignedInGamer gamer)
        {
            EventHandler<SignedInEventArgs> handler = SignedIn;
            if (handler != null)
                handler(null, new SignedInEventArgs(gamer));
        }

        internal static void RaiseSignedOut(SignedInGamer gamer)
        {
            EventHandler<SignedOutEventArgs> handler = SignedOut;
            if (handler != null)
                handler(null, new SignedOutEventArgs(gamer));
        }
    }

    /// <summary>The signed-in gamers, one slot per player index.</summary>
    public class SignedInGamerCollection
    {
        private readonly SignedInGamer[] gamers = new SignedInGamer[4];

        internal SignedInGamerCollection()
        {
        }

        /// <summary>The gamer signed in at the index, or null when nobody is.</summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                int i = (int)index;
                if (i < 0 || i >= gamers.Length)
                    return null;
                return gamers[i];
            }
        }

        internal void Set(PlayerIndex index, SignedInGamer gamer)
        {
            gamers[(int)index] = gamer;
        }
    }

    /// <summary>Data for the SignedIn event.</summary>
    public class SignedInEventArgs : EventArgs
    {
        internal SignedInEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        /// <summary>The gamer who signed in.</summary>
        public SignedInGamer Gamer { get; private set; }
    }

    /// <summary>Data for the SignedOut event.</summary>
    public class SignedOutEventArgs : EventArgs
    {
        internal SignedOutEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        /// <summary>The gamer who signed out.</summary>
        public SignedInGamer Gamer { get; private set; }
    }

    /// <summary>The system guide: sign-in, trial mode, marketplace and device selector.</summary>
    public static class Guide
    {
        private static readonly StorageDevice storageDevice = new StorageDevice();

        /// <summary>True while the game is unpaid. Starts true; only a test should set it false.</summary>
        public static bool IsTrialMode { get; set; } = true;

        /// <summary>How many times the marketplace stand-in was opened.</summary>
        public static int MarketplaceShown { get; private set; }

        /// <summary>Signs in a local profile named after the machine's user as PlayerIndex.One.</summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            if (SignedInGamer.SignedInGamers[PlayerIndex.One] != null)
                return;

            SignedInGamer gamer = new SignedInGamer(Environment.UserName, PlayerIndex.One, new AvatarDescription());
            SignedInGamer.SignedInGamers.Set(PlayerIndex.One, gamer);
            SignedInGamer.RaiseSignedIn(gamer);
        }

        /// <summary>Signs out the gamer at the index, if any, and raises SignedOut.</summary>
        public static void SignOut(PlayerIndex index)
        {
            SignedInGamer gamer = SignedInGamer.SignedInGamers[index];
            if (gamer == null)
                return;

            SignedInGamer.SignedInGamers.Set(index, null);
            SignedInGamer.RaiseSignedOut(gamer);
        }

        /// <summary>Opens the marketplace stand-in; it buys nothing.</summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            MarketplaceShown++;
        }

        /// <summary>Picks the one storage device at once and calls the callback before returning.</summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            StorageSelectorResult result = new StorageSelectorResult(storageDevice, state);
            if (callback != null)
                callback(result);
            return result;
        }

        /// <summary>Returns the device picked by BeginShowStorageDeviceSelector.</summary>
        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return ((StorageSelectorResult)result).Device;
        }

        /// <summary>An already completed device selection.</summary>
        private sealed class StorageSelectorResult : IAsyncResult
        {
            private WaitHandle waitHandle;

            public StorageSelectorResult(StorageDevice device, object state)
            {
                Device = device;
                AsyncState = state;
            }

            public StorageDevice Device { get; private set; }

            public object AsyncState { get; private set; }

            public WaitHandle AsyncWaitHandle
            {
                get
                {
                    if (waitHandle == null)
                        waitHandle = new ManualResetEvent(true);
                    return waitHandle;
                }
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

    /// <summary>A gamer's avatar look; the stand-in has none.</summary>
    public class AvatarDescription
    {
        /// <summary>Creates a blank avatar description.</summary>
        public AvatarDescription()
        {
        }
    }

    /// <summary>The bones of the stand-in avatar skeleton.</summary>
    public enum AvatarBone
    {
        Root = 0,
        BackLower,
        BackUpper,
        Neck,
        Head,
        ShoulderLeft,
        ElbowLeft,
        WristLeft,
        ShoulderRight,
        ElbowRight,
        WristRight,
        HipLeft,
        KneeLeft,
        AnkleLeft,
        HipRight,
        KneeRight,
        AnkleRight,
    }

    /// <summary>Draws an avatar; the stand-in draws a plain box one unit tall.</summary>
    public class AvatarRenderer
    {
        /// <summary>The number of bones in the skeleton (see AvatarBone).</summary>
        public const int BoneCount = 17;

        private static readonly ReadOnlyCollection<int> parentBones = new ReadOnlyCollection<int>(new int[]
        {
            -1,                            // Root
            (int)AvatarBone.Root,          // BackLower
            (int)AvatarBone.BackLower,     // BackUpper
            (int)AvatarBone.BackUpper,     // Neck
            (int)AvatarBone.Neck,          // Head
            (int)AvatarBone.BackUpper,     // ShoulderLeft
            (int)AvatarBone.ShoulderLeft,  // ElbowLeft
            (int)AvatarBone.ElbowLeft,     // WristLeft
            (int)AvatarBone.BackUpper,     // ShoulderRight
            (int)AvatarBone.ShoulderRight, // ElbowRight
            (int)AvatarBone.ElbowRight,    // WristRight
            (int)AvatarBone.Root,          // HipLeft
            (int)AvatarBone.HipLeft,       // KneeLeft
            (int)AvatarBone.KneeLeft,      // AnkleLeft
            (int)AvatarBone.Root,          // HipRight
            (int)AvatarBone.HipRight,      // KneeRight
            (int)AvatarBone.KneeRight,     // AnkleRight
        });

        private static readonly VertexPositionColor[] boxVertices = CreateBoxVertices(Color.LightGray);

        private static readonly short[] boxIndices = new short[]
        {
            0, 1, 2, 0, 2, 3, // back (z = -0.2)
            4, 6, 5, 4, 7, 6, // front (z = 0.2)
            0, 4, 5, 0, 5, 1, // bottom (y = 0)
            3, 2, 6, 3, 6, 7, // top (y = 1)
            0, 3, 7, 0, 7, 4, // left (x = -0.3)
            1, 5, 6, 1, 6, 2, // right (x = 0.3)
        };

        private BasicEffect effect;

        /// <summary>Creates a renderer for the avatar.</summary>
        public AvatarRenderer(AvatarDescription description)
        {
            World = Matrix.Identity;
            View = Matrix.Identity;
            Projection = Matrix.Identity;
        }

        /// <summary>The parent index of each bone; -1 for Root.</summary>
        public ReadOnlyCollection<int> ParentBones
        {
            get { return parentBones; }
        }

        /// <summary>The avatar's world transform.</summary>
        public Matrix World { get; set; }

        /// <summary>The camera's view transform.</summary>
        public Matrix View { get; set; }

        /// <summary>The camera's projection transform.</summary>
        public Matrix Projection { get; set; }

        /// <summary>Draws the placeholder box where the avatar stands; the bones are ignored.</summary>
        public void Draw(GraphicsDevice device, IList<Matrix> bones)
        {
            if (effect == null || effect.GraphicsDevice != device)
            {
                effect = new BasicEffect(device);
                effect.VertexColorEnabled = true;
                effect.LightingEnabled = false;
                effect.TextureEnabled = false;
            }

            effect.World = World;
            effect.View = View;
            effect.Projection = Projection;

            RasterizerState oldRasterizerState = device.RasterizerState;
            DepthStencilState oldDepthStencilState = device.DepthStencilState;
            device.RasterizerState = RasterizerState.CullNone;
            device.DepthStencilState = DepthStencilState.None;

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList,
                    boxVertices, 0, boxVertices.Length, boxIndices, 0, boxIndices.Length / 3);
            }

            device.RasterizerState = oldRasterizerState;
            device.DepthStencilState = oldDepthStencilState;
        }

        private static VertexPositionColor[] CreateBoxVertices(Color color)
        {
            const float x = 0.3f;
            const float z = 0.2f;
            return new VertexPositionColor[]
            {
                new VertexPositionColor(new Vector3(-x, 0, -z), color), // 0
                new VertexPositionColor(new Vector3(x, 0, -z), color),  // 1
                new VertexPositionColor(new Vector3(x, 1, -z), color),  // 2
                new VertexPositionColor(new Vector3(-x, 1, -z), color), // 3
                new VertexPositionColor(new Vector3(-x, 0, z), color),  // 4
                new VertexPositionColor(new Vector3(x, 0, z), color),   // 5
                new VertexPositionColor(new Vector3(x, 1, z), color),   // 6
                new VertexPositionColor(new Vector3(-x, 1, z), color),  // 7
            };
        }
    }

    /// <summary>The built-in avatar animations.</summary>
    public enum AvatarAnimationPreset
    {
        Idle,
        Cheer1,
        Cheer0,
        Idle0,
        IdleSway0,
        Annoyed0,
    }

    /// <summary>A built-in avatar animation; the stand-in holds the rest pose.</summary>
    public class AvatarAnimation
    {
        private static readonly TimeSpan length = TimeSpan.FromSeconds(2);

        private readonly ReadOnlyCollection<Matrix> boneTransforms;

        /// <summary>Creates the animation for the preset.</summary>
        public AvatarAnimation(AvatarAnimationPreset preset)
        {
            Matrix[] transforms = new Matrix[AvatarRenderer.BoneCount];
            for (int i = 0; i < transforms.Length; i++)
                transforms[i] = Matrix.Identity;
            boneTransforms = new ReadOnlyCollection<Matrix>(transforms);
        }

        /// <summary>The animation's length.</summary>
        public TimeSpan Length
        {
            get { return length; }
        }

        /// <summary>The current time in the animation.</summary>
        public TimeSpan CurrentPosition { get; private set; }

        /// <summary>The bone transforms of the current pose (all identity).</summary>
        public ReadOnlyCollection<Matrix> BoneTransforms
        {
            get { return boneTransforms; }
        }

        /// <summary>Advances the animation, wrapping when looping and clamping otherwise.</summary>
        public void Update(TimeSpan elapsed, bool loop)
        {
            long ticks = CurrentPosition.Ticks + elapsed.Ticks;
            if (ticks >= length.Ticks)
                ticks = loop ? ticks % length.Ticks : length.Ticks;
            CurrentPosition = TimeSpan.FromTicks(ticks);
        }
    }
}
