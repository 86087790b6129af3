using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using XnaGame.Renderables;
using Xunit;
using State = XnaGame.XnaGame.PlayState;

namespace GoAvatarGo.Tests
{
    /// <summary>
    /// The test game, noting the button edges and storage answers the engine hands it.
    /// </summary>
    public class ProbeGame : TestGame
    {
        public List<string> Edges = new List<string>();
        public int Selected;

        public override void ButtonPushed(PlayerIndex player, Buttons b) { Edges.Add("+" + b); base.ButtonPushed(player, b); }

        public override void ButtonReleased(PlayerIndex player, Buttons b) { Edges.Add("-" + b); base.ButtonReleased(player, b); }

        public override void OnMemoryUnitSelected() { Selected++; base.OnMemoryUnitSelected(); }
    }

    /// <summary>
    /// The engine rules the game's screens rest on: button edges, the score file, dialog placement.
    /// </summary>
    public class EngineGameTests
    {
        /// <summary>
        /// A key held over many frames pushes once and releases once; D-pad and both thumbsticks
        /// steer the menu and Space is A.
        /// </summary>
        [Fact]
        public void HeldKeysPushOnceReleaseOnceAndSteerTheMenu()
        {
            using (ProbeGame game = new ProbeGame())
            {
                game.ToMenu();
                game.Edges.Clear();
                foreach (Keys key in new[] { Keys.Down, Keys.S, Keys.I, Keys.Space })
                {
                    game.HoldKey(key);
                    game.Frames(10);
                    game.ReleaseKey(key);
                    game.Frames(2);
                }
                Assert.Equal(new[] { "+DPadDown", "-DPadDown", "+LeftThumbstickDown", "-LeftThumbstickDown", "+RightThumbstickUp", "-RightThumbstickUp", "+A", "-A" }, game.Edges);
                Assert.Equal(State.Instructions, game.GameState);
            }
        }

        /// <summary>
        /// The record SaveGameData writes at a level's end is what LoadGameData reads back in the
        /// next session: its High Scores show it above the defaults.
        /// </summary>
        [Fact]
        public void SavedRecordIsReadBackByTheNextSession()
        {
            byte[] saved;
            using (TestGame game = new TestGame())
            {
                game.PlayFirstLevel();
                Steps.Finish(game);
                saved = File.ReadAllBytes(Path.Combine(game.SaveFolder, "GoAvatarGo", "GoAvatarGov7"));
            }
            using (TestGame game = new TestGame())
            {
                string folder = Directory.CreateDirectory(Path.Combine(game.SaveFolder, "GoAvatarGo")).FullName;
                File.WriteAllBytes(Path.Combine(folder, "GoAvatarGov7"), saved);
                game.ToMenu();
                game.Press(Buttons.DPadDown);
                game.Press(Buttons.DPadDown);
                game.Press(Buttons.A);
                game.Seconds(0.5);
                string tag = SignedInGamer.SignedInGamers[PlayerIndex.One].Gamertag;
                // Rows read score, name, balls, level.
                Assert.Equal(new[] { "1", tag.Substring(0, Math.Min(14, tag.Length)), "0", "1", "50", "Guest", "0", "2" }, game.HudTexts.Take(8));
            }
        }

        /// <summary>
        /// Each dialog's box centre lands on its Position once its pivot is applied; the main menu's
        /// top-left corner does.
        /// </summary>
        [Fact]
        public void DialogsAreCentredOnTheirPositionAndTheMenuHangsFromItsCorner()
        {
            using (TestGame game = new TestGame())
            {
                // The editor's level list is drawn from its corner at the scene's origin by design.
                foreach (KeyValuePair<string, GameObject> pair in game.GameObjects.Where(p => p.Value is Dialog && p.Key != "EditorLevelSelect"))
                {
                    BoundingBox box = pair.Value.WorldBoundingBox;
                    Vector3 anchor = pair.Key == "MainMenu" ? new Vector3(box.Min.X, box.Max.Y, 0) : (box.Min + box.Max) / 2;
                    Vector3 placed = Vector3.Transform(anchor, pair.Value.LocalTransform);
                    Vector3 position = pair.Value.Position;
                    Assert.True(Math.Abs(placed.X - position.X) < 0.5f && Math.Abs(placed.Y - position.Y) < 0.5f, pair.Key + " lands at " + placed + ", not its Position " + position);
                }
            }
        }
    }
}
