/*
 * Shows the resume, restart and quit pause menu with a highlight sprite that the player moves
 * through the three entries. ButtonPushed steps a clamped selection on up and down input, and
 * SetSelectorPosition then moves the highlight to match. Only A hands the chosen entry back; every
 * other button returns None.
 */
using System.Diagnostics;
using System.Collections.Generic;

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

namespace GoAvatarGo.Dialogs
{
	class PauseDialog : Dialog
	{
		SpriteObject _background;
		SpriteObject _textOptions;
		SpriteObject _select;

		Selection _selectorSpot = Selection.Resume;

		/// <summary>
		/// Highlight layout: each entry sits selectorYIncrement below the previous one, starting at
		/// selectorYStartingValue.
		/// </summary>
		float selectorXPosition = 68;
		float selectorYIncrement = 99;
		float selectorYStartingValue = -83;


		public PauseDialog()
		{
			Position = new Vector3( 0f, 0f, 0f );

			Dictionary<string, Texture2D> textures = XnaGame.XnaGame.GameContext.Textures;

			_textOptions = new SpriteObject( textures[ "Art/levels/resume_restart" ] );
			_textOptions.Position = new Vector3( 0, 0, 0 );
			AddChild( _textOptions );

			_select = new SpriteObject( textures[ "Art/Menu/menu_selected" ] );
			_select.Position = new Vector3( selectorXPosition, selectorYStartingValue, 5 );
			AddChild( _select );
		}

		public Selection ButtonPushed(Buttons b)
		{
			Trace.Write( "ButtonPushed - " + b.ToString() + "\n" );

			if( b == Buttons.RightThumbstickDown || b == Buttons.DPadDown || b == Buttons.LeftThumbstickDown )
			{
				// Relies on the enum values running 1 to 3, so adding one steps to the next entry;
				// pressing down on Quit stays on Quit.
				_selectorSpot = _selectorSpot + 1;
				if( _selectorSpot >= Selection.Quit )
				{
					_selectorSpot = Selection.Quit;
				}
			}
			else if( b == Buttons.RightThumbstickUp || b == Buttons.DPadUp || b == Buttons.LeftThumbstickUp )
			{
				_selectorSpot = _selectorSpot - 1;
				if( _selectorSpot <= Selection.Resume )
				{
					_selectorSpot = Selection.Resume;
				}
			}
			else if( b == Buttons.A )
			{
				// Returns before SetSelectorPosition, which needs no update because the selection
				// did not change.
				return _selectorSpot;
			}

			SetSelectorPosition();

			return Selection.None;
		}

		protected void SetSelectorPosition()
		{
			Vector3 _newPosition;

			// Y counts down from the first entry: Resume at -83, Restart at -83 - 99 = -182, Quit
			// at -83 - 198 = -281. A z of 5 keeps the highlight in front of the text.
			if( _selectorSpot == Selection.Resume )
				_newPosition = new Vector3( selectorXPosition, selectorYStartingValue, 5f );
			else if( _selectorSpot == Selection.Restart )
				_newPosition = new Vector3( selectorXPosition, selectorYStartingValue - selectorYIncrement, 5f );
			else if( _selectorSpot == Selection.Quit )
				_newPosition = new Vector3( selectorXPosition, selectorYStartingValue - ( selectorYIncrement * 2 ), 5f );
			else
				_newPosition = new Vector3( selectorXPosition, selectorYStartingValue, 5f );

			_select.Position = _newPosition;
		}

		public enum Selection
		{
			None = 0,
			Resume = 1,
			Restart = 2,
			Quit = 3
		}

	}
}
