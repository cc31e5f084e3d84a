/*
 * Tints a role while the effect is active. At start it subscribes to the target's
 * effect-count-change event, and at end it removes the same handler. When the counted effect
 * matches TestingId, the configured R, G and B are each scaled by Strength times the count, capped
 * at 1. The result is then dispatched as an RgbChanged event.
 */
namespace BattleSystem
{
	#region Using
	using System;
	#endregion

	/// <summary>
	/// 改变角色色值 
	/// </summary>
	public class ChangeRoleRGBEffect : ConfigurableEffect
	{
		/// <summary>
		/// Effect id to watch; count-change events for any other id are ignored.
		/// </summary>
		public uint TestingId;

		/// <summary>
		/// RGB叠加情况
		/// </summary>
		public double R;
		public double G;
		public double B;
		/// <summary>
		/// 强度
		/// </summary>
		public double Strength;

		public ChangeRoleRGBEffect(UInt32 id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDb)
			: base(id, level, passiveLevel, extraLv, config, skillDb)
		{
		}

		public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
		{
			base.OnEffectStart(target, data);
			target.AddEvent(BattleDef.eBattleAvatarEvent.EffectCountChange, OnEffectCountChange);
		}

		public override void OnEffectEnd(BattleAvatar target, BattleRoleData data)
		{
			base.OnEffectEnd(target, data);
			target.RemoveEvent(BattleDef.eBattleAvatarEvent.EffectCountChange, OnEffectCountChange);
		}

		/// <summary>
		/// Expects args as avatar, effect id, count, in that order; the casts throw if the payload
		/// has other types.
		/// </summary>
		private void OnEffectCountChange(object[] args)
		{
			var id = (UInt32)args[1];
			if (id != TestingId)
			{
				return;
			}
			var role = (BattleAvatar)args[0];
			var count = (int)args[2];
			// Example: Strength 0.25 and count 3 give min(0.75, 1) = 0.75, so R 1.0 becomes 0.75;
			// at count 4 or more the factor stays 1.
			var red = R * Math.Min(Strength * count, 1);
			var green = G * Math.Min(Strength * count, 1);
			var blue = B * Math.Min(Strength * count, 1);

			// Disposed roles get no colour event.
			if (!role.IsDispose)
			{ 
				role.DispatchEvent(BattleDef.eBattleAvatarEvent.RgbChanged, red, green, blue);
			}
		}
	}
}
