using System;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace GoAvatarGo.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void TitleToLevelOne()
        {
            using (TestGame game = new TestGame())
            {
                game.PlayFirstLevel();
                Assert.Equal(XnaGame.XnaGame.PlayState.Playing, game.GameState);
                Assert.Contains("Level: 1", game.HudTexts);
                Assert.Contains("Attempts: 1", game.HudTexts);
                float x = game.AvatarPosition.X;
                game.Seconds(0.5);
                Assert.True(game.AvatarPosition.X > x + 150);
                game.HoldKey(Keys.Space);
                game.Frames(2);
                Assert.True(game.AvatarVelocity.Y > 0);
            }
        }
    }
}
