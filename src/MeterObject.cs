/*
 * Progress meter made of a frame sprite with a fill sprite as its child, whose X scale is set on
 * every tick to Current divided by Total. BarEdge gives the X where the fill ends.
 */
using System;
using XnaGame;
using XnaGame.Utillities;
using XnaGame.Renderables;
using XnaGame.Actions;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GoAvatarGo
{
	public class MeterObject : SpriteObject
    {
        SpriteObject _progressBar;

        public int Total
        {
            get;
            set;
        }

		private int _current = 0;
		public int Current
		{
			get
			{
				return _current;
			}

			set
			{
				this._current = value;
			}
		}

		private float _currentPercent;
		private float _destinationPercent;
        public float BarEdge
        {
            get
            {
                // Example: Current 5, Total 10 and a fill 200 wide give Position.X + 100. A ratio
                // of zero becomes 0.0001, and anything over 1 is held at 1.
                float percent = (float)_current / (float)Total;
				if( percent == 0 )
				{
					// Avoids a bar that is 0 wide
					percent = 0.0001f;
				}
                if (percent > 1f) { percent = 1f; }
                return Position.X + _progressBar.Width * percent;
            }
        }

		public MeterObject(Texture2D wire, Texture2D fill)
		: base(wire)
        {
			_progressBar = new SpriteObject( fill );
			_progressBar.Position = new Vector3( 1, -1, -5 );
            AddChild(_progressBar);
        }


		protected override void OnTick(TimeSpan dt)
		{
			
			_progressBar.Visible = this.Visible;

            _destinationPercent = (float)_current / (float)Total;
            // Copied straight through, so the fill jumps to the new value with no easing.
            _currentPercent = _destinationPercent;

            if (Visible)
            {
                // A fill at or below zero is hidden rather than scaled to nothing.
                if (_currentPercent <= 0.0f)
                {
                    _progressBar.Visible = false;
                }
                else
                {
                    _progressBar.Visible = true;
                    _progressBar.Scale = new Vector3(_currentPercent, 1, 1);
                }
            }
            base.OnTick(dt);
		}
    }
}
