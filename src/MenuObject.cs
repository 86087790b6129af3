/*
 * The main menu dialog: menu text art plus a selector sprite whose height follows the current
 * Selection. ButtonPushed steps the selection up or down within Play..Quit and repositions the
 * selector. It returns the selection when A is pressed, and Selection.None otherwise.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using XnaGame.Renderables;
using XnaGame.Utillities;
using GoAvatarGo.Dialogs;

namespace GoAvatarGo
{
	public class MenuObject : Dialog
	{
        
        SpriteObject _select;

        SpriteObject _logo;
        SpriteObject _cloud;
        SpriteObject _menuText;

		SpriteObject _editorText;
        SpriteObject _platform;
        
		/// <summary>
		/// The selector's fixed X, its Y for the first row, and the spacing between rows.
		/// </summary>
		float selectorXPosition = 330;
		float selectorYIncrement = 58;
		float selectorYStartingValue = -579;

        public MenuObject()
        {
            this.Position = new Vector3(0, 0, 0);

			Dictionary<String, Texture2D> textureAssets = XnaGame.XnaGame.GameContext.Textures;            

            _menuText = new SpriteObject(textureAssets["Art/Menu/menu_text"]);
            _menuText.Position = new Vector3(376, -570, 20);
            this.AddChild(_menuText);

			_select = new SpriteObject(textureAssets["Art/Menu/menu_selected"]);
			_select.Position = new Vector3(selectorXPosition, selectorYStartingValue, 40);
			this.AddChild(_select);

			// Starts on Play so the selector begins on the first row.
			selectedState = Dialog.Selection.Play;
			SetSelectorPosition();
        }

        public Dialog.Selection ButtonPushed(Buttons b)
        {
			Trace.Write("pushed button " + b);

			// Stepping uses the enum's underlying values and clamps at Quit and Play. Because of
			// this, these buttons never select Editor, even though SetSelectorPosition has a row
			// for it.
			if (b == Buttons.RightThumbstickDown || b == Buttons.LeftThumbstickDown || b == Buttons.DPadDown)
            {
				selectedState = selectedState + 1;
				if (selectedState >= Selection.Quit) { 
					selectedState = Selection.Quit;
				}
            }
			else if (b == Buttons.LeftThumbstickUp || b == Buttons.RightThumbstickUp || b == Buttons.DPadUp)
            {
				selectedState = selectedState - 1;
				if (selectedState <= Selection.Play)
				{
					selectedState = Selection.Play;
				}
            }
			else if (b == Buttons.A)
            {
				// Returning here skips the repositioning below, which is fine because the
				// selection has not changed.
				return selectedState;
            }
            SetSelectorPosition();

			return Selection.None;
        }

		/// <summary>
		/// Row k sits at Y = -579 - 58 * k. HighScores is row 2, which gives Y = -695.
		/// </summary>
		protected void SetSelectorPosition()
		{
			Vector3 v;
			if (selectedState == Selection.Play)
			{
				v = new Vector3(selectorXPosition, selectorYStartingValue, 40);
			}
			else if (selectedState == Selection.HowToPlay)
			{
				v = new Vector3(selectorXPosition, selectorYStartingValue - selectorYIncrement, 40);
			}
			else if (selectedState == Selection.HighScores)
			{
				v = new Vector3(selectorXPosition, selectorYStartingValue - selectorYIncrement*2, 40);
			}
			else if (selectedState == Selection.GiveAway)
			{
				v = new Vector3(selectorXPosition, selectorYStartingValue - selectorYIncrement * 3, 40);
			}
			else if (selectedState == Selection.Quit)
			{
				v = new Vector3(selectorXPosition, selectorYStartingValue - selectorYIncrement * 4, 40);
			}
			else if (selectedState == Selection.Editor)
			{
				v = new Vector3(selectorXPosition, selectorYStartingValue - selectorYIncrement * 5, 40);
			}
			else
			{
				// Any other value, such as None, falls back to the Play row.
				v = new Vector3(selectorXPosition, selectorYStartingValue, 40);
			}

			_select.Position = v;
		}
	}
}
