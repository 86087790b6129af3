/*
 * Tests the scene graph and the action queue by driving GameObjects with Tick in fixed 0.1 s
 * frames, then checking positions, scales, callbacks, parents and the RenderManager's draw order.
 * Actions queued with RunAction run one after another, each starting from the object's state when
 * it begins. The assembly attribute below makes xUnit run every test class of the assembly one at
 * a time.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using XnaGame.Actions;
using XnaGame.Renderables;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GoAvatarGo.Tests
{
    /// <summary>
    /// The scene graph and action rules that every screen of the game rests on.
    /// </summary>
    public class EngineTests
    {
        /// <summary>
        /// Each Tick advances 0.1 s, so a 0.2 s move takes two ticks and a 0.15 s interval ends
        /// inside the second.
        /// </summary>
        static readonly TimeSpan Frame = TimeSpan.FromSeconds(0.1);

        [Fact]
        public void QueuedActionsRunInTurnEachFromWhereTheObjectIsWhenItBegins()
        {
            GameObject ob = new GameObject();
            ob.RunAction(MoveTo.Create(new Vector3(10, 0, 0), TimeSpan.FromSeconds(0.2)));
            ob.RunAction(MoveTo.Create(new Vector3(10, 20, 0), TimeSpan.FromSeconds(0.2)));
            ob.Tick(Frame);
            // One 0.1 s tick of a 0.2 s move from 0 to 10 covers half the way, giving 5.
            Assert.Equal(new Vector3(5, 0, 0), ob.Position);
            ob.Tick(Frame);
            Assert.Equal(new Vector3(10, 0, 0), ob.Position);
            ob.Tick(Frame);
            // The second move starts from (10, 0), where the first one left it.
            Assert.Equal(new Vector3(10, 10, 0), ob.Position);
            ob.Tick(Frame);
            Assert.True(ob.HasNoActions);
        }

        [Fact]
        public void ZeroLengthActionsEndAtOnceAndTheCallbackFollowsAnInterval()
        {
            GameObject ob = new GameObject();
            int called = 0;
            ob.RunAction(MoveTo.Create(new Vector3(3, 3, 0), TimeSpan.Zero));
            ob.RunAction(IntervalAction.Create(TimeSpan.FromSeconds(0.15)));
            ob.RunAction(CallBackAction.Create(() => called++));
            // The zero-length move ends in this tick, but the 0.15 s interval has had only 0.1 s,
            // so the callback waits until 0.2 s have passed.
            ob.Tick(Frame);
            Assert.Equal(new Vector3(3, 3, 0), ob.Position);
            Assert.Equal(0, called);
            ob.Tick(Frame);
            Assert.Equal(1, called);
        }

        [Fact]
        public void MultiActionEndsWhenItsLongestActionHas()
        {
            GameObject ob = new GameObject();
            bool after = false;
            ob.RunAction(MultiAction.Create(new GameAction[] { MoveTo.Create(new Vector3(10, 0, 0), TimeSpan.FromSeconds(0.1)), ScaleTo.Create(new Vector3(3, 3, 3), TimeSpan.FromSeconds(0.3)) }));
            ob.RunAction(CallBackAction.Create(() => after = true));
            // After two ticks the 0.1 s move is done but the 0.3 s scale is not, so the queued
            // callback still waits; the third tick ends both.
            ob.Tick(Frame);
            ob.Tick(Frame);
            Assert.Equal(new Vector3(10, 0, 0), ob.Position);
            Assert.False(after);
            ob.Tick(Frame);
            Assert.Equal(new Vector3(3, 3, 3), ob.Scale);
            Assert.True(after);
        }

        [Fact]
        public void ClearingChildrenDetachesThemAndKillActionRemovesDuringATick()
        {
            GameObject root = new GameObject();
            GameObject a = new GameObject(), b = new GameObject(), c = new GameObject();
            root.AddChild(a);
            root.AddChild(b);
            root.AddChild(c);
            a.RunAction(KillAction.Create());
            // The KillAction takes a out during root's own Tick, and b and c keep their order.
            root.Tick(Frame);
            Assert.Null(a.Parent);
            Assert.Equal(new[] { b, c }, root.Children.ToArray());
            root.Children.Clear();
            Assert.Null(b.Parent);
            Assert.Null(c.Parent);
            // b is already detached here, and the call must not throw.
            b.RemoveFromParent();
        }

        [Fact]
        public void DrawListRunsBackToFrontByWorldZAndSkipsHiddenBranches()
        {
            RenderManager render = new RenderManager();
            GameObject scene = new GameObject();
            GameObject near = new GameObject { Position = new Vector3(0, 0, 100) };
            SpriteObject front = new SpriteObject(null) { Position = new Vector3(0, 0, -50) };
            SpriteObject back = new SpriteObject(null) { Position = new Vector3(0, 0, -9000) };
            SpriteObject hidden = new SpriteObject(null);
            GameObject hiddenBranch = new GameObject { Visible = false };
            near.AddChild(front);
            scene.AddChild(near);
            scene.AddChild(back);
            hiddenBranch.AddChild(hidden);
            scene.AddChild(hiddenBranch);
            render.AddScene(scene);
            // World Z of front is 100 + (-50) = 50 and of back is -9000, so back comes first; only
            // these two sprites are listed, not the plain GameObjects or the sprite under the
            // hidden branch.
            Assert.Equal(new GameObject[] { back, front }, render.DrawList().Select(p => p.Key).ToArray());
            // Value is the world matrix, and M43 is its Z translation, the 50 traced above.
            Assert.Equal(50, render.DrawList()[1].Value.M43);
        }
    }
}
