/*
 * A level picker for the editor. The constructor attaches a background and a selector sprite.
 * ListLevels writes one HUD text line for each entry in the game's level collection and records
 * each entry's stage type in order. ButtonPushed then moves the selector or reports the chosen
 * index with its stage type. ListLevels must run before A is pressed, because stageTypeMap is only
 * filled there.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using XnaGame.Renderables;

namespace GoAvatarGo.Dialogs
{
    class EditorLevelSelect : Dialog
    {
        protected static GoAvatarGoGame Game;
        
        /// <summary>
        /// Index of the highlighted entry. It is kept between 0 and levelListSize - 1 by
        /// ButtonPushed.
        /// </summary>
        private int _selectorSpot = 0;
        private SpriteObject _background;
        private SpriteObject _textOptions;
        private SpriteObject _select;
        /// <summary>
        /// Lower bound for the selector, set in ListLevels from the grass, cave and ice level
        /// counts. For example, 3 + 2 + 1 levels let the index go from 0 to 5.
        /// </summary>
        private int levelListSize = 0;

        private float selectorXPosition = 100;
        private float selectorYPosition = -100;
        private float selectorZPosition = 15;
        private int selectorMovementIncrement = 15;

        private SpriteFont DefaultFont;

        /// <summary>
        /// Stage type of each listed entry, in the same order as the text lines, so an index from
        /// _selectorSpot can be looked up directly.
        /// </summary>
        List<GameConstants.StageType> stageTypeMap = new List<GameConstants.StageType>();

		public EditorLevelSelect()
		{
            this.Position = new Vector3(0, 0, 0);

			Dictionary<String, Texture2D> textureAssets = XnaGame.XnaGame.GameContext.Textures;

            _background = new SpriteObject(textureAssets["Art/levels/pause_background"]);
            _background.Position = new Vector3(0, 0, 0);
            this.AddChild(_background);

			_select = new SpriteObject(textureAssets["Art/Menu/menu_selected"]);
			_select.Position = new Vector3(selectorXPosition, selectorYPosition, 40);
			_select.Scale = new Vector3(0.4f, 0.4f, 40);
			_background.AddChild(_select);

            Game = (GoAvatarGoGame)XnaGame.XnaGame.GameContext;
            DefaultFont = Game.DefaultFont;
		}

        public void ListLevels()
        {

            // Calling ListLevels again appends to stageTypeMap and to the HUD a second time,
            // because neither is cleared first.
            levelListSize = (Game.GrassLevels.Count)  +  (Game.CaveLevels.Count)  +  (Game.IceLevels.Count);

            for (int i = 0; i < Game.levelCollection.levels.Count; i++)
            {
                // Entry 0 is shown as the option to create a level. Other entries show their stage
                // type and the one-based number i + 1.
                if (i == 0)
                {
                    
                    TextSprite textSprite = new TextSprite(DefaultFont);
                    textSprite.Text = "Make New Level";
                    // Text sits at x = 135 and y = 100 + 15 * i, so entry 2 lands at y = 130.
                    textSprite.Position = new Vector3(selectorXPosition + 35, (-selectorYPosition) + i * selectorMovementIncrement, 10);
                    XnaGame.XnaGame.RenderManager.HudList.Add(textSprite);
                    
                }
                else
                {
                    TextSprite textSprite = new TextSprite(DefaultFont);
                    textSprite.Text = Game.levelCollection.levels[i].stageType + " Level " + (i + 1);
                    textSprite.Position = new Vector3(selectorXPosition + 35, (-selectorYPosition) + i * selectorMovementIncrement, 10);
                    XnaGame.XnaGame.RenderManager.HudList.Add(textSprite);
                }

                stageTypeMap.Add(Game.levelCollection.levels[i].stageType);
    
            }

            
        }

        /// <summary>
        /// Always returns a one-entry dictionary. After A, the key is the selected index and the
        /// value is its stage type. For any other button, including the moves, the key is -1 and
        /// Grass is only a placeholder value.
        /// </summary>
        public Dictionary<int,GameConstants.StageType> ButtonPushed(Buttons b)
        {
            Dictionary<int, GameConstants.StageType> objects_dictionary = new Dictionary<int, GameConstants.StageType>();

            Trace.Write("ButtonPushed - " + b.ToString() + "\n");

            if (b == Buttons.RightThumbstickDown || b == Buttons.DPadDown || b == Buttons.LeftThumbstickDown)
            {

                // Presses past either end are ignored, so the index and the selector position stay
                // in step.
                if (_selectorSpot < levelListSize - 1)
                {

                    _selectorSpot++;
                    SetSelectorPosition(true);
                }
            }
            else if (b == Buttons.RightThumbstickUp || b == Buttons.DPadUp || b == Buttons.LeftThumbstickUp)
            {
            
                if (_selectorSpot > 0)
                {
                    
                    _selectorSpot--;
                    SetSelectorPosition(false);
                }
            }
            else if (b == Buttons.A)
            {

                objects_dictionary.Add(_selectorSpot, stageTypeMap[_selectorSpot]);
                return objects_dictionary;
            }

            // otherwise send an invalid response
            objects_dictionary.Add(-1, GameConstants.StageType.Grass);
            return objects_dictionary;
        }

		protected void SetSelectorPosition(bool movedDown)
		{
            Vector3 v;

			if (movedDown)
			{
                // Moves the selector by one 15-unit step, down by subtracting from Y and up by
                // adding. Z is reset to selectorZPosition (15) instead of the 40 set in the
                // constructor.
                v = new Vector3(selectorXPosition, _select.Position.Y - selectorMovementIncrement, selectorZPosition);
			}
			else
			{
                v = new Vector3(selectorXPosition, _select.Position.Y + selectorMovementIncrement, selectorZPosition);
			}

            _select.Position = v;
		}
    }
}
