/*
 * Holds two back-damage rates for readers of the target role's BackDamages list. The rates are
 * resolved once at start from level-scaled config values. The effect is added to that list at
 * start and removed at end. The trigger reports whether Duration is nonzero.
 */
namespace BattleSystem
{
	#region Using
	// ReSharper disable RedundantUsingDirective
	using System;
	using System.Collections.Generic;
	using BattleSystem;
	// ReSharper restore RedundantUsingDirective
	#endregion
	public class BackDamageEffect : ConfigurableEffect
	{
		public double BackDamageRate;
		public double BearDamageRate;

		/// <summary>
		/// Config-driven sources for the two rates above; both default to
		/// LevelVar&lt;double&gt;.ZERO.
		/// </summary>
		public LevelVar<double> BackDamageRateL = LevelVar<double>.ZERO;
		public LevelVar<double> BearDamageRateL = LevelVar<double>.ZERO;

		public BackDamageEffect(UInt32 id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB)
			: base(id, level, passiveLevel,extraLv, config, skillDB)
		{
		}

		public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
		{
			base.OnEffectStart(target, data);
			// Reads caster.Data, so the effect must have a caster by the time it starts.
			BackDamageRate = BackDamageRateL.Get(Level, PassiveLevel, ExtraEffectLevel,caster.Data.FuseSkill);
			BearDamageRate = BearDamageRateL.Get(Level, PassiveLevel, ExtraEffectLevel,caster.Data.FuseSkill);
			(target as BattleRole).BackDamages().Add(this);
		}

		public override void OnEffectEnd(BattleAvatar target, BattleRoleData data)
		{
			(target as BattleRole).BackDamages().Remove(this);
		}

		public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
		{
			// A Duration of 0 makes the trigger return false; any other value returns true.
			return Duration != 0;
		}
	}
}
