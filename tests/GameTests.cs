using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GoAvatarGo.Levels;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using XnaGame.Renderables;
using Xunit;
using Arche = GoAvatarGo.GameConstants.ArcheType;
using LevelState = GoAvatarGo.GameConstants.LevelState;
using State = XnaGame.XnaGame.PlayState;

namespace GoAvatarGo.Tests
{
    /// <summary>
    /// Steps the tests share.
    /// </summary>
    public static class Steps
    {
        public static List<Level> AllLevels(TestGame game)
        {
            return game.GrassLevels.Concat(game.CaveLevels).Concat(game.IceLevels).ToList();
        }

        /// <summary>
        /// Puts the avatar at the exit flag's foot and runs until the results are up.
        /// </summary>
        public static void Finish(TestGame game)
        {
            SpriteObject exit = (SpriteObject)game.GameObjects["Exit"];
            game.AvatarPosition = new Vector3(exit.Position.X + 1, exit.Position.Y - exit.Height, game.AvatarPosition.Z);
            game.Seconds(3.5);
        }

        /// <summary>
        /// True when the avatar stands at the entrance's bottom centre.
        /// </summary>
        public static bool AtEntrance(TestGame game)
        {
            SpriteObject e = (SpriteObject)game.GameObjects["Entrance"];
            return Vector3.Distance(new Vector3(e.Position.X + e.Width / 2f, e.Position.Y - e.Height, game.AvatarPosition.Z), game.AvatarPosition) < 1;
        }

        public static T Get<T>(object ob, string field)
        {
            return (T)ob.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ob);
        }
    }

    /// <summary>
    /// The game's jobs, played through its own buttons and frames.
    /// </summary>
    public class GameTests
    {
        /// <summary>
        /// Start signs player one in and makes her avatar; Start again scrolls to the main menu with her in it.
        /// </summary>
        [Fact]
        public void TitleSignsInThenOpensTheMainMenuWithTheAvatar()
        {
            using (TestGame game = new TestGame())
            {
                game.Press(Buttons.Start);
                Assert.NotNull(SignedInGamer.SignedInGamers[PlayerIndex.One]);
                GoAvatar avatar = game.Field<GoAvatar[]>("_goAvatars")[0];
                Assert.NotNull(avatar);
                Assert.Equal(State.PressStart, game.GameState);
                game.Press(Buttons.Start);
                game.Seconds(2.5);
                Assert.Equal(State.BasicMenu, game.GameState);
                GameObject scene = game.Field<GameObject>("SceneRoot");
                Assert.Same(scene, avatar.Parent);
                Assert.Same(scene, game.GameObjects["MainMenu"].Parent);
            }
        }

        /// <summary>
        /// The selector steps 58 units an entry on D-pad and thumbsticks and stops at Play and Quit;
        /// How to Play opens and a face button closes it.
        /// </summary>
        [Fact]
        public void MenuSelectorMovesAndClampsAndHowToPlayOpensAndCloses()
        {
            using (TestGame game = new TestGame())
            {
                game.ToMenu();
                SpriteObject selector = Steps.Get<SpriteObject>(game.GameObjects["MainMenu"], "_select");
                float play = selector.Position.Y;
                game.Press(Buttons.LeftThumbstickUp);
                game.Press(Buttons.DPadDown);
                Assert.Equal(play - 58, selector.Position.Y);
                foreach (Buttons b in new[] { Buttons.LeftThumbstickDown, Buttons.RightThumbstickDown, Buttons.DPadDown, Buttons.DPadDown })
                    game.Press(b);
                Assert.Equal(play - 4 * 58, selector.Position.Y);
                foreach (Buttons b in new[] { Buttons.RightThumbstickUp, Buttons.DPadUp, Buttons.LeftThumbstickUp })
                    game.Press(b);
                Assert.Equal(play - 58, selector.Position.Y);
                game.Press(Buttons.A);
                Assert.Equal(State.Instructions, game.GameState);
                game.Seconds(0.5);
                game.Press(Buttons.Y);
                Assert.Equal(State.BasicMenu, game.GameState);
                Assert.NotNull(game.GameObjects["MainMenu"].Parent);
            }
        }

        /// <summary>
        /// High Scores asks for the storage device once, shows the default table and turns its page
        /// after 4 s, then every 5 s.
        /// </summary>
        [Fact]
        public void HighScoresAskForStorageShowDefaultsAndTurnPages()
        {
            using (ProbeGame game = new ProbeGame())
            {
                game.ToMenu();
                game.Press(Buttons.DPadDown);
                game.Press(Buttons.DPadDown);
                Assert.False(XnaGame.XnaGame.StorageManager.MemoryUnitValid);
                game.Press(Buttons.A);
                game.Seconds(0.5);
                Assert.True(XnaGame.XnaGame.StorageManager.MemoryUnitValid);
                Assert.Equal(State.HighScore, game.GameState);
                Assert.Equal(10, game.HudTexts.Count(t => t == "Guest"));
                Assert.Contains("50", game.HudTexts);
                game.Seconds(4);
                Assert.Contains("10", game.HudTexts);
                game.Seconds(0.5);
                Assert.Contains("11", game.HudTexts);
                Assert.DoesNotContain("10", game.HudTexts);
                game.Seconds(4.5);
                Assert.Contains("20", game.HudTexts);
                game.Seconds(1);
                Assert.Contains("30", game.HudTexts);
                Assert.DoesNotContain("20", game.HudTexts);
                Assert.Equal(1, game.Selected);
            }
        }

        /// <summary>
        /// Give Away opens over the menu and a face button goes back to it.
        /// </summary>
        [Fact]
        public void GiveAwayOpensAndAFaceButtonReturnsToTheMenu()
        {
            using (TestGame game = new TestGame())
            {
                game.ToMenu();
                for (int i = 0; i < 3; i++)
                    game.Press(Buttons.DPadDown);
                game.Press(Buttons.A);
                Assert.Equal(State.AskForGiveAway, game.GameState);
                Assert.NotNull(game.GameObjects["GiveAway"].Parent);
                game.Seconds(0.5);
                game.Press(Buttons.X);
                Assert.Equal(State.BasicMenu, game.GameState);
                Assert.NotNull(game.GameObjects["MainMenu"].Parent);
            }
        }

        /// <summary>
        /// Quit calls Exit: the next frame of MonoGame's own loop raises Exiting.
        /// </summary>
        [Fact]
        public void QuitEndsTheGame()
        {
            using (TestGame game = new TestGame())
            {
                int exiting = 0;
                game.Exiting += (sender, args) => exiting++;
                game.ToMenu();
                game.RunOneFrame();
                Assert.Equal(0, exiting);
                for (int i = 0; i < 4; i++)
                    game.Press(Buttons.DPadDown);
                game.Press(Buttons.A);
                game.RunOneFrame();
                Assert.Equal(1, exiting);
            }
        }

        /// <summary>
        /// Play holds level 1 in Starting for 0.8 s with the avatar still, then she runs; the HUD
        /// shows the level and the attempts.
        /// </summary>
        [Fact]
        public void PlayHoldsTheFirstLevelThenTheAvatarRuns()
        {
            using (TestGame game = new TestGame())
            {
                game.ToMenu();
                game.Press(Buttons.A);
                Vector3 start = game.AvatarPosition;
                game.Seconds(0.7);
                Assert.Equal(LevelState.Starting, game.CurrentLevelState);
                Assert.Equal(start, game.AvatarPosition);
                game.Seconds(0.15);
                Assert.Equal(LevelState.Playing, game.CurrentLevelState);
                game.Seconds(0.2);
                Assert.True(game.AvatarPosition.X > start.X + 50);
                Assert.Contains("Level: 1", game.HudTexts);
                Assert.Contains("Attempts: 1", game.HudTexts);
            }
        }

        /// <summary>
        /// On the first level of each archetype the button does its thing: the measure noted for it is
        /// above zero with the button and not above it from the same start without.
        /// </summary>
        [Fact]
        public void EachArchetypesButtonDoesItsThing()
        {
            var effects = new Dictionary<Arche, Func<TestGame, bool, float>>
            {
                // Upward speed.
                [Arche.Jump] = (g, a) => { if (a) g.Push(Buttons.A); g.Frames(2); return g.AvatarVelocity.Y; },
                // Distance run from standing.
                [Arche.SpeedPump] = (g, a) => { float x = g.AvatarPosition.X; for (int i = 0; a && i < 3; i++) g.Press(Buttons.A); g.Frames(30); return g.AvatarPosition.X - x; },
                // Drop through the platform underfoot.
                [Arche.Fall] = (g, a) => { float y = g.AvatarPosition.Y; if (a) g.Push(Buttons.A); g.Frames(10); return y - g.AvatarPosition.Y; },
                // Slowing to a crawl.
                [Arche.Duck] = (g, a) => { float v = g.AvatarVelocity.X; if (a) g.Push(Buttons.A); g.Frames(2); return v - g.AvatarVelocity.X; },
                // Once riding, gaining upward speed.
                [Arche.PlatformRider] = (g, a) =>
                {
                    for (int i = 0; i < 600 && (g.CurrentlyRiding == null || g.CurrentlyRiding.RidingState != RidablePlatform.RideState.Started); i++)
                        g.Frames(1);
                    float v = g.AvatarVelocity.Y;
                    if (a) g.Push(Buttons.A);
                    g.Frames(15);
                    return g.AvatarVelocity.Y - v;
                },
                // Once falling, a flap slowing the fall.
                [Arche.Joust] = (g, a) =>
                {
                    for (int i = 0; i < 600 && g.AvatarVelocity.Y > -100; i++)
                        g.Frames(1);
                    float v = g.AvatarVelocity.Y;
                    if (a) g.Push(Buttons.A);
                    g.Frames(1);
                    return g.AvatarVelocity.Y - v;
                },
                // The best bounce, pressing every frame, over the 300 moving platforms stay under.
                [Arche.Spring] = (g, a) =>
                {
                    float top = 0;
                    for (int i = 0; i < 480 && top < 300; i++, top = Math.Max(top, g.AvatarVelocity.Y))
                        if (a) g.Press(Buttons.A); else g.Frames(1);
                    return top - 300;
                },
                // Holding the key: stopping.
                [Arche.StopGo] = (g, a) => { float v = g.AvatarVelocity.X; if (a) g.HoldKey(Keys.Space); g.Frames(10); g.ReleaseKey(Keys.Space); return v - g.AvatarVelocity.X; },
                // A held and released meter: a launch forward.
                [Arche.MeterNoRun] = (g, a) => { float x = g.AvatarPosition.X; if (a) g.Push(Buttons.A); g.Frames(15); if (a) g.Release(Buttons.A); g.Frames(10); return g.AvatarPosition.X - x; },
                // A held and released meter: a jump.
                [Arche.MeterJump] = (g, a) => { if (a) g.Push(Buttons.A); g.Frames(15); if (a) g.Release(Buttons.A); g.Frames(1); return g.AvatarVelocity.Y; },
            };
            using (TestGame game = new TestGame())
            {
                game.ToMenu();
                List<Level> levels = Steps.AllLevels(game);
                // StartLevel only moves forward through the stages, so levels go in index order.
                foreach (var effect in effects.OrderBy(e => levels.FindIndex(l => l.ArcheType == e.Key)))
                {
                    int index = levels.FindIndex(l => l.ArcheType == effect.Key);
                    Assert.True(index >= 0, "no level of " + effect.Key);
                    float[] seen = new float[2];
                    for (int pressed = 0; pressed < 2; pressed++)
                    {
                        game.StartLevel(index);
                        game.Seconds(1);
                        seen[pressed] = effect.Value(game, pressed == 1);
                    }
                    Assert.True(seen[1] > 0 && seen[0] <= 0, effect.Key + " (level " + index + "): " + seen[1] + " with the button, " + seen[0] + " without");
                }
            }
        }

        /// <summary>
        /// Running level 1 without the button ends in a death that costs an attempt; after the delay
        /// she is back at the entrance and runs again.
        /// </summary>
        [Fact]
        public void ADeathCostsAnAttemptAndRespawnsAtTheEntranceAfterTheDelay()
        {
            using (TestGame game = new TestGame())
            {
                game.PlayFirstLevel();
                for (int i = 0; i < 1800 && game.CurrentLevelState == LevelState.Playing; i++)
                    game.Frames(1);
                Assert.Equal(LevelState.Dead, game.CurrentLevelState);
                Assert.Contains("Attempts: 1", game.HudTexts);
                game.Seconds(0.35);
                Assert.Contains("Attempts: 2", game.HudTexts);
                Assert.True(Steps.AtEntrance(game));
                game.Seconds(1.5);
                Assert.Equal(LevelState.Playing, game.CurrentLevelState);
            }
        }

        /// <summary>
        /// Touching a bonus ball over several frames counts it once; the results show one ball.
        /// </summary>
        [Fact]
        public void ABonusBallIsCollectedOnceAndCounted()
        {
            using (TestGame game = new TestGame())
            {
                game.ToMenu();
                List<Level> levels = Steps.AllLevels(game);
                int index = 1;
                for (game.StartLevel(index); levels[index].ActiveBonusBalls.Count == 0; game.StartLevel(index))
                    Assert.True(++index < levels.Count, "no level has a bonus ball");
                game.Seconds(1);
                SpriteObject ball = levels[index].ActiveBonusBalls[0];
                game.AvatarPosition = new Vector3(ball.Position.X + 25, ball.Position.Y - 100, game.AvatarPosition.Z);
                game.Frames(5);
                Assert.False(ball.Visible);
                Steps.Finish(game);
                Assert.Equal(new[] { "1", "1" }, game.HudTexts);
            }
        }

        /// <summary>
        /// The results show attempts and balls; a record is saved (asking for the device once; what is
        /// saved: EngineGameTests) with the badge up; A starts the next level, after the last the menu;
        /// no badge when the record stands.
        /// </summary>
        [Fact]
        public void LevelCompleteShowsResultsSavesTheRecordAndMovesOn()
        {
            using (ProbeGame game = new ProbeGame())
            {
                game.PlayFirstLevel();
                Steps.Finish(game);
                Assert.Equal(new[] { "1", "0" }, game.HudTexts);
                GameObject dialog = game.GameObjects["LevelComplete"];
                Assert.True(Steps.Get<SpriteObject>(dialog, "_newScores").Visible);
                Assert.True(Steps.Get<bool>(dialog, "HasNewScore"));
                Assert.True(File.Exists(Path.Combine(game.SaveFolder, "GoAvatarGo", "GoAvatarGov7")));

                game.Press(Buttons.A);
                int count = Steps.AllLevels(game).Count;
                if (count > 2)
                    Assert.Contains("Level: 2", game.HudTexts);
                else
                    Assert.Equal(State.BasicMenu, game.GameState);

                game.StartLevel(count - 1);
                game.Seconds(1);
                Steps.Finish(game);
                game.Press(Buttons.A);
                Assert.Equal(State.BasicMenu, game.GameState);

                game.Seconds(0.5);
                game.Press(Buttons.A);
                game.Seconds(1);
                Steps.Finish(game);
                Assert.False(Steps.Get<SpriteObject>(dialog, "_newScores").Visible);
                Assert.Equal(1, game.Selected);
            }
        }

        /// <summary>
        /// On a cave level, Start pauses and freezes it; Resume runs on, Restart costs an attempt and
        /// respawns, Quit goes to the menu, whose Play then starts at grass level 1.
        /// </summary>
        [Fact]
        public void PauseMenuResumesRestartsAndQuits()
        {
            using (TestGame game = new TestGame())
            {
                game.ToMenu();
                game.StartLevel(game.GrassLevels.Count);
                game.Seconds(1);
                game.Press(Buttons.Start);
                Assert.Equal(LevelState.Paused, game.CurrentLevelState);
                Assert.NotNull(game.GameObjects["PauseMenu"].Parent);
                float x = game.AvatarPosition.X;
                game.Seconds(0.5);
                Assert.Equal(x, game.AvatarPosition.X);
                game.Press(Buttons.A);
                game.Frames(5);
                Assert.True(game.AvatarPosition.X > x);

                game.Press(Buttons.Start);
                game.Press(Buttons.DPadDown);
                game.Press(Buttons.A);
                game.Seconds(0.35);
                Assert.Contains("Attempts: 2", game.HudTexts);
                Assert.True(Steps.AtEntrance(game));

                game.Seconds(1.5);
                game.Press(Buttons.Start);
                game.Press(Buttons.DPadDown);
                game.Press(Buttons.DPadDown);
                game.Press(Buttons.A);
                Assert.Equal(State.BasicMenu, game.GameState);
                // Play from the menu starts at grass level 1 again.
                game.Seconds(0.5);
                game.Press(Buttons.A);
                Assert.Same(game.GrassLevels[1], game.Field<Level>("ActiveLevel"));
            }
        }

        /// <summary>
        /// Unpaid, the barrier on grass level testLevelId 3 opens the upsell; A shows the marketplace
        /// and the game stays unpaid and asking; B plays on past the barrier.
        /// </summary>
        [Fact]
        public void TrialBarrierAsksToBuyAndBGoesOn()
        {
            using (TestGame game = new TestGame())
            {
                int index = game.GrassLevels.FindIndex(l => l.TestLevelId == 3);
                Assert.True(index >= 0, "no grass level with testLevelId 3");
                Guide.IsTrialMode = true;
                try
                {
                    game.ToMenu();
                    game.StartLevel(index);
                    game.Seconds(1);
                    game.AvatarPosition = new Vector3(2001, game.AvatarPosition.Y, game.AvatarPosition.Z);
                    game.Frames(2);
                    Assert.Equal(State.AskForUpsell, game.GameState);
                    game.Seconds(0.5);
                    int shown = Guide.MarketplaceShown;
                    game.Press(Buttons.A);
                    Assert.Equal(shown + 1, Guide.MarketplaceShown);
                    Assert.Equal(State.AskForUpsell, game.GameState);
                    float x = game.AvatarPosition.X;
                    game.Press(Buttons.B);
                    game.Seconds(0.5);
                    Assert.Equal(State.Playing, game.GameState);
                    Assert.True(game.AvatarPosition.X > x);
                }
                finally
                {
                    Guide.IsTrialMode = false;
                }
            }
        }

        /// <summary>
        /// Signing out in the middle of a level, through the guide as on the console, goes back to a
        /// clean title: its pictures up, no level HUD.
        /// </summary>
        [Fact]
        public void SigningOutReturnsToTheTitle()
        {
            using (TestGame game = new TestGame())
            {
                game.PlayFirstLevel();
                game.LoseFocus();
                Guide.SignOut(PlayerIndex.One);
                game.RegainFocus();
                Assert.Equal(State.PressStart, game.GameState);
                Assert.NotNull(game.GameObjects["PressStart"].Parent);
                Assert.Empty(game.HudTexts);
            }
        }

        /// <summary>
        /// Losing the window's focus pauses a running level behind the pause menu, and it stays
        /// paused when the focus comes back; the start hold, like a death, runs on unpaused.
        /// </summary>
        [Fact]
        public void LosingFocusPausesALevel()
        {
            using (TestGame game = new TestGame())
            {
                game.ToMenu();
                game.Press(Buttons.A);
                game.LoseFocus();
                game.RegainFocus();
                game.Seconds(1);
                Assert.Null(game.GameObjects["PauseMenu"].Parent);
                game.LoseFocus();
                Assert.Equal(LevelState.Paused, game.CurrentLevelState);
                Assert.NotNull(game.GameObjects["PauseMenu"].Parent);
                float x = game.AvatarPosition.X;
                game.RegainFocus();
                game.Seconds(1);
                Assert.Equal(LevelState.Paused, game.CurrentLevelState);
                Assert.Equal(x, game.AvatarPosition.X);
            }
        }
    }
}
