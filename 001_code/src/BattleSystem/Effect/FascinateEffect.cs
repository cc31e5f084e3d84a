/*
 * Adds the FASCINATE status bit to the effect. A RoleFascinate event is dispatched for the target
 * both when the effect starts and when it ends, so listeners get one call at each edge.
 */
namespace BattleSystem
{
	#region Using
	// ReSharper disable RedundantUsingDirective
	using System;
	// ReSharper restore RedundantUsingDirective
	#endregion

/// <summary>
	/// 魅惑效果：改变目标的阵营，对其造成控制
	/// </summary>
	public class FascinateEffect : ConfigurableEffect
	{
		
		public FascinateEffect(UInt32 id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB)
			: base(id, level, passiveLevel,extraLv, config, skillDB)
		{
			effectStatusMask |= (uint)BattleDef.eEffectStatus.FASCINATE;
		}

		public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
		{
			base.OnEffectStart(target, data);
			target.DispatchEvent(BattleDef.eEvent.RoleFascinate, target);
		}

		public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
		{
			// Reports true while Duration is nonzero and false once it is zero.
			return Duration != 0;
		}

		public override void OnEffectEnd(BattleAvatar target, BattleRoleData data)
		{
			base.OnEffectEnd(target, data);
			target.DispatchEvent(BattleDef.eEvent.RoleFascinate, target);
		}
	}
}
