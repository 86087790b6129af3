using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace XnaGame.Engine
{
    /// <summary>
    /// Reads the pads. For player one the keyboard stands in when no pad is connected.
    /// </summary>
    public class InputManager
    {
        /// <summary>
        /// Keys that stand for pad buttons, in pairs of key and button.
        /// </summary>
        public static readonly Tuple<Keys, Buttons>[] KeyMap =
        {
            Tuple.Create(Keys.Enter, Buttons.Start), Tuple.Create(Keys.Escape, Buttons.Back),
            Tuple.Create(Keys.Space, Buttons.A), Tuple.Create(Keys.B, Buttons.B),
            Tuple.Create(Keys.X, Buttons.X), Tuple.Create(Keys.Y, Buttons.Y),
            Tuple.Create(Keys.Up, Buttons.DPadUp), Tuple.Create(Keys.Down, Buttons.DPadDown),
            Tuple.Create(Keys.Left, Buttons.DPadLeft), Tuple.Create(Keys.Right, Buttons.DPadRight),
            Tuple.Create(Keys.Q, Buttons.LeftShoulder), Tuple.Create(Keys.E, Buttons.RightShoulder),
            Tuple.Create(Keys.R, Buttons.RightTrigger),
        };

        public GamePadState GetGamePadState(PlayerIndex player)
        {
            GamePadState pad = GamePad.GetState(player);
            if (pad.IsConnected || player != PlayerIndex.One)
                return pad;
            return FromKeyboard(Keyboard.GetState());
        }

        /// <summary>
        /// The pad that the keyboard stands for: the keys of KeyMap, WASD for the left thumbstick
        /// and IJKL for the right.
        /// </summary>
        public static GamePadState FromKeyboard(KeyboardState keys)
        {
            Buttons buttons = 0;
            foreach (Tuple<Keys, Buttons> pair in KeyMap)
            {
                if (keys.IsKeyDown(pair.Item1))
                    buttons |= pair.Item2;
            }
            Vector2 left = Stick(keys, Keys.A, Keys.D, Keys.S, Keys.W);
            Vector2 right = Stick(keys, Keys.J, Keys.L, Keys.K, Keys.I);
            float trigger = keys.IsKeyDown(Keys.R) ? 1f : 0f;
            return new GamePadState(left, right, 0f, trigger, buttons);
        }

        private static Vector2 Stick(KeyboardState keys, Keys left, Keys right, Keys down, Keys up)
        {
            return new Vector2((keys.IsKeyDown(right) ? 1 : 0) - (keys.IsKeyDown(left) ? 1 : 0), (keys.IsKeyDown(up) ? 1 : 0) - (keys.IsKeyDown(down) ? 1 : 0));
        }
    }
}
