using System;
using Microsoft.Xna.Framework;

namespace XnaGame.Renderables
{
    /// <summary>
    /// Fixed orthographic camera: one scene unit is one pixel of the 1920x1080 frame and the scene
    /// origin is its centre. Z only orders the drawing.
    /// </summary>
    public class Camera
    {
        public enum CameraStyle
        {
            XScrollerFixedZAxis
        }

        public CameraStyle Style;
        public Matrix View;
        public Matrix Projection;

        public Camera(CameraStyle style)
        {
            Style = style;
            View = Matrix.CreateLookAt(new Vector3(0, 0, 20000), Vector3.Zero, Vector3.Up);
            Projection = Matrix.CreateOrthographic(RenderManager.FrameWidth, RenderManager.FrameHeight, 1, 40000);
        }
    }
}
