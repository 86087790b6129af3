/*
 * Ticks the scene roots and draws them by walking each tree. The walk builds world matrices, keeps
 * the visible sprites and avatars, and sorts them by world Z. Sprites go through one SpriteBatch
 * whose matrix fits the 1920x1080 frame to the window. Each avatar interrupts the batch, draws in
 * a viewport the size of the frame, and the batch then restarts. HUD text goes last, so it lies
 * over the scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XnaGame.Renderables
{
    /// <summary>
    /// Ticks and draws the scenes: every visible object back to front by world Z, then the HUD
    /// text on top, with the 1920x1080 frame fitted to the window.
    /// </summary>
    public class RenderManager
    {
        public const int FrameWidth = 1920;
        public const int FrameHeight = 1080;

        public List<GameObject> Scenes = new List<GameObject>();
        public List<TextSprite> HudList = new List<TextSprite>();
        public Camera Camera = new Camera(Camera.CameraStyle.XScrollerFixedZAxis);
        /// <summary>
        /// Share of the window the frame fills, for screens that cut its edges off.
        /// </summary>
        public float GlobalScale = 1f;

        private GraphicsDevice _device;
        private SpriteBatch _batch;

        public void AddScene(GameObject scene)
        {
            Scenes.Add(scene);
        }

        public void LoadContent(GraphicsDevice device)
        {
            _device = device;
            _batch = new SpriteBatch(device);
        }

        public void Tick(TimeSpan dt)
        {
            // Ticks a copy of the list, so a scene added or removed during a tick does not break
            // the loop.
            foreach (GameObject scene in new List<GameObject>(Scenes))
                scene.Tick(dt);
        }

        /// <summary>
        /// The visible sprites and avatars with their world transforms, back to front by world Z
        /// (tree order among equals).
        /// </summary>
        public List<KeyValuePair<GameObject, Matrix>> DrawList()
        {
            List<KeyValuePair<GameObject, Matrix>> found = new List<KeyValuePair<GameObject, Matrix>>();
            foreach (GameObject scene in Scenes)
                Collect(scene, Matrix.Identity, found);
            // M43 is the Z of the world translation. Ascending order draws the lowest Z first,
            // which is the farthest from the camera at Z 20000.
            return found.OrderBy(pair => pair.Value.M43).ToList();
        }

        private void Collect(GameObject ob, Matrix parent, List<KeyValuePair<GameObject, Matrix>> found)
        {
            // Returning here also hides every child below this object.
            if (!ob.Visible)
                return;
            // The local transform comes before the parent's, so a child follows its parent's
            // movement, scale and rotation.
            Matrix world = ob.LocalTransform * parent;
            // Other nodes are not drawn, but their transforms still pass down to their children.
            if (ob is SpriteObject || ob is AvatarObject)
                found.Add(new KeyValuePair<GameObject, Matrix>(ob, world));
            foreach (GameObject child in ob.Children)
                Collect(child, world, found);
        }

        public void Draw()
        {
            Viewport window = _device.Viewport;
            // Example: a 1280x720 window gives a scale of 2/3. With a GlobalScale of 0.9 the scale
            // is 0.6, so the frame is 1152x648 at (64,36).
            float scale = Math.Min(window.Width / (float)FrameWidth, window.Height / (float)FrameHeight) * GlobalScale;
            Viewport frame = new Viewport((int)((window.Width - FrameWidth * scale) / 2), (int)((window.Height - FrameHeight * scale) / 2), (int)(FrameWidth * scale), (int)(FrameHeight * scale));
            Matrix toWindow = Matrix.CreateScale(scale, scale, 1) * Matrix.CreateTranslation(frame.X, frame.Y, 0);

            // Kept as a lambda so the batch can restart with the same settings after each avatar.
            Action begin = () => _batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone, null, toWindow);
            begin();
            foreach (KeyValuePair<GameObject, Matrix> pair in DrawList())
            {
                Matrix m = pair.Value;
                SpriteObject sprite = pair.Key as SpriteObject;
                if (sprite != null)
                {
                    // Scene Y grows upward from the frame's centre; the screen's grows downward from its corner.
                    Vector2 corner = new Vector2(m.M41 + FrameWidth / 2, FrameHeight / 2 - m.M42);
                    // Reads the angle and the X and Y scale from the matrix's first two rows. The
                    // scale is applied to the texture's pixel size.
                    float rotation = (float)Math.Atan2(-m.M12, m.M11);
                    Vector2 size = new Vector2(new Vector2(m.M11, m.M12).Length(), new Vector2(m.M21, m.M22).Length());
                    _batch.Draw(sprite.Texture, corner, null, sprite.Color, rotation, Vector2.Zero, size, SpriteEffects.None, 0);
                }
                else
                {
                    // The batch must end before the avatar renderer takes the device. The frame
                    // viewport makes the camera's projection cover the same area the sprites use.
                    // Restoring the viewport and restarting the batch keep the Z order.
                    _batch.End();
                    _device.Viewport = frame;
                    ((AvatarObject)pair.Key).Draw(_device, m, Camera);
                    _device.Viewport = window;
                    begin();
                }
            }
            foreach (TextSprite text in HudList)
            {
                // Positions are frame pixels that go through toWindow, so the HUD scales with
                // GlobalScale like the sprites.
                if (text.Visible && !string.IsNullOrEmpty(text.Text))
                    _batch.DrawString(text.Font, text.Text, new Vector2(text.Position.X, text.Position.Y), text.Color, 0, Vector2.Zero, new Vector2(text.Scale.X, text.Scale.Y), SpriteEffects.None, 0);
            }
            _batch.End();
        }
    }
}
