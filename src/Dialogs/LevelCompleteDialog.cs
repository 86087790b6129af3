/*
 * Builds the level-complete panel with a hidden new-high-score banner, and turns controller
 * buttons into a selection for the caller. NewScore reveals the banner with star bursts, and PopIn
 * hides it again, so each showing starts without the banner until NewScore is called.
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
	class LevelCompleteDialog : Dialog
	{
		SpriteObject _background;
		SpriteObject _text;
		public SpriteObject _newScores;

		Selection _selectorSpot = Selection.NextLevel;
		public bool HasNewScore = false;

		public LevelCompleteDialog()
		{
			Position = new Vector3( 0, 0, 0 ); 

			Dictionary<string, Texture2D> textures = XnaGame.XnaGame.GameContext.Textures;

			_text = new SpriteObject( textures[ "Art/Menu/level_complete" ] );
			_text.Position = new Vector3( 0, 0, -20 );
			AddChild( _text );

            // Sits in front of the title text (z -10 against -20) and starts hidden.
            _newScores = new SpriteObject(textures["Art/menu/new_high_score"]);
			_newScores.Position = new Vector3( 40, -254, -10 );
            AddChild(_newScores);
            _newScores.Visible = false;
		}

		public void NewScore()
		{
			GoAvatarGoGame goGame = (GoAvatarGoGame)XnaGame.XnaGame.GameContext;

			// The four bursts are spread 50 and 100 units to either side of the dialog's X, all 20
			// units off its Y.
			goGame.SpawnStarBurst( Position.X - 50, Position.Y + 20 );
			goGame.SpawnStarBurst( Position.X + 50, Position.Y + 20 );
			goGame.SpawnStarBurst( Position.X + 100, Position.Y + 20 );
			goGame.SpawnStarBurst( Position.X - 100, Position.Y + 20 );

			_newScores.Visible = true;
		}

        public override void PopIn(GameObject ob)
        {
            // Cleared before the base pop-in so a banner shown for an earlier level does not carry
            // over.
            _newScores.Visible = false;
            base.PopIn(ob);
        }

        public Selection ButtonPushed(Buttons b)
		{
			Trace.Write( "ButtonPushed - " + b.ToString() + "\n" );

			// B, Back, A and Start all confirm the current selection, which nothing in this class
			// moves off NextLevel; other buttons give None.
			if( b == Buttons.B || b == Buttons.Back )
			{
				return _selectorSpot;
			}
			else if( b == Buttons.A || b == Buttons.Start )
			{
				return _selectorSpot;
			}

			return Selection.None;
		}

		public enum Selection
		{
			None = 0,
			NextLevel = 1,
		}

	}
}
