/*
 * Shows a full-screen give-away image as a dialog; ButtonPushed returns 1 when A, B, X, Y or Start
 * is pressed and -1 for any other button, letting the caller tell a dismissing press from an
 * ignored one.
 */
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
	class GiveAwayDialog : Dialog
	{
		protected SpriteObject background;

		public GiveAwayDialog()
		{

			GoAvatarGoGame game = (GoAvatarGoGame)XnaGame.XnaGame.GameContext;

			// The key must already be in the game's texture dictionary, since a missing key makes
			// the indexer throw.
			background = new SpriteObject( game.Textures[ "Art/menu/giveaway" ] );
			background.Position = new Vector3( 0, 0, 0 );
			AddChild( background );
		}

		public int ButtonPushed( Buttons b )
		{
			int val = -1;

			if( (b == Buttons.A) ||
				(b == Buttons.B) ||
				(b == Buttons.X) ||
				(b == Buttons.Y) ||
				(b == Buttons.Start) )
			{
				val = 1;
			}

			return val;
		}
	}
}
