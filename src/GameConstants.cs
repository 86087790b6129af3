/*
 * Holds the enums shared across the game for stage themes, level archetypes, placeable object
 * kinds and level play state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GoAvatarGo
{
	public static class GameConstants
	{
		public enum StageType
		{
			Grass = 0,
			Cave = 1,
			Ice = 2
		}

		/// <summary>
		/// Values count up from Default = 0 in declaration order, so inserting a member renumbers
		/// every one after it.
		/// </summary>
		public enum ArcheType
		{
			Default = 0,
			Slide,
			Jump,
			Joust,
			Fall,
			SpeedPump,
			MeterJump,
			StopGo,
			SwimUp,
			SwimDown,
			Duck,
			PlatformRider,
			Spring,
			MeterNoRun
		}

		public enum LevelObjects
		{
			/// <summary>
			/// Numbered explicitly, so a new member needs an unused value rather than shifting
			/// existing ones.
			/// </summary>
			Block = 0,
			PlatformLarge = 1,
			PlatformMedium = 2,
			PlatformSmall = 3,
			Exit = 4,
			Entrance = 5,
			BonusBall = 6,
			EditorCursor = 7,
			Tracer = 8,
			DropSpikeShort = 9,
			DropSpikeMedium = 10,
			DropSpikeLong = 11,
			SpringBoard = 12,
			GroundSpikes = 13,
			RidablePlatform = 14,
			CyclingPlatform = 15,
			RiseFallPlatform = 16,
			WallOfDeath = 17,
			CyclingPlatformLeft = 18
		}

		public enum LevelState
		{
			Playing = 0,
			Paused = 1,
			Dead = 2,
			Starting = 3,
            Complete = 4
		}
	}
}
