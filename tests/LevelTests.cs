using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace GoAvatarGo.Tests
{
    /// <summary>
    /// Every level in LevelData.xml can be finished on the first attempt with its own use of A.
    /// </summary>
    public class LevelTests
    {
        const int TimeLimit = 12;

        /// <summary>
        /// One script per level in StartLevel order (grass, cave, ice), in seconds after the 0.8 s
        /// hold: "t" taps A at t, "a-b" holds A from a to b, "a-b/p" taps A every p seconds from a to b.
        /// </summary>
        static readonly string[] Scripts =
        {
            "2.09",                         // 0 grass Jump (base): jump the gap
            "0.59 2.09 3.39",               // 1 grass Jump: block, gap, ground spikes
            "1.31 3.43",                    // 2 grass Fall: drop, spring back up, drop
            "0-2.4/0.1",                    // 3 grass SpeedPump: pump, coast over the gap, spring over spikes
            "0.5 3.0",                      // 4 grass Duck: crawl under two rows of blocks
            "2.3-4.5/0.1",                  // 5 grass Joust: flap across the wide gap
            "0.75-1.4 2.6-3.25 4.65-5.45",  // 6 cave StopGo: let three drop spikes fall, wall behind
            "2.17 3.3 4.3",                 // 7 cave Spring: bounce over gap, block, ground spikes
            "0.25-0.85 4.1-4.7",            // 8 cave MeterNoRun: jump onto the ferry, ride, jump off
            "0.79 1.76 3.7 4.77",           // 9 cave Jump: two steps up, block, ground spikes
            "1.63-2.58",                    // 10 ice PlatformRider: rise, then sink onto the high ground
            "0.2-0.75 4.37-4.77 7.15-7.65", // 11 ice MeterJump: lift, left ferry back, jump to the flag
            "0.74 3.42",                    // 12 ice Duck: crawl under blocks, wall behind
        };

        public static IEnumerable<object[]> Levels
        {
            get { return Enumerable.Range(0, Scripts.Length).Select(i => new object[] { i }); }
        }

        [Theory]
        [MemberData(nameof(Levels))]
        public void LevelCanBeFinished(int level)
        {
            using (TestGame game = new TestGame())
            {
                game.ToMenu();
                Assert.Equal(Scripts.Length, game.GrassLevels.Count + game.CaveLevels.Count + game.IceLevels.Count);
                game.StartLevel(level);
                while (game.CurrentLevelState == GameConstants.LevelState.Starting)
                    game.Frames(1);

                bool[] held = Held(Scripts[level]);
                bool down = false;
                for (int f = 0; f < held.Length && game.CurrentLevelState == GameConstants.LevelState.Playing; f++)
                {
                    if (held[f] != down)
                    {
                        if (held[f]) game.HoldKey(Keys.Space); else game.ReleaseKey(Keys.Space);
                        down = held[f];
                    }
                    game.Frames(1);
                }
                Assert.True(game.CurrentLevelState == GameConstants.LevelState.Complete,
                    "level " + level + " not finished: " + game.CurrentLevelState + " at " + game.AvatarPosition);
                Assert.Equal(1, game.Field<int>("Attempts"));
            }
        }

        /// <summary>
        /// Whether A is down in each frame of the script; a tap holds it for three frames.
        /// </summary>
        static bool[] Held(string script)
        {
            bool[] held = new bool[TimeLimit * 60];
            Func<string, int> frame = s => (int)Math.Round(double.Parse(s, CultureInfo.InvariantCulture) * 60);
            foreach (string token in script.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] t = token.Split('-', '/');
                int from = frame(t[0]), to = t.Length > 1 ? frame(t[1]) : from + 3, every = t.Length > 2 ? frame(t[2]) : 0;
                for (int f = from; f < to; f++)
                    held[f] = every == 0 || (f - from) % every < 3;
            }
            return held;
        }
    }
}
