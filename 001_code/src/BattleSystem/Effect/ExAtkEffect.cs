/*
 * While active, sets the target role's ExAtkOdds to the configured Factor resolved at start, and
 * sets it to 0.5 when the effect ends.
 */
namespace BattleSystem
{
	#region Using
	using System;
	// ReSharper restore RedundantUsingDirective
	#endregion

	public class ExAtkEffect : ConfigurableEffect
	{
		private double factor;
		public LevelVar<double> Factor = LevelVar<double>.ZERO;

		public ExAtkEffect(UInt32 id, uint level, uint passiveLevel,uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB)
			: base(id, level, passiveLevel,extraLv, config, skillDB)
		{
			cover = true;
		}

		public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
		{
			base.OnEffectStart(target, data);
			// Resolved once from the levels and the caster's FuseSkill and stored, so the odds
			// assigned below are fixed for this start.
			factor = Factor.Get(Level, PassiveLevel, ExtraEffectLevel,caster.Data.FuseSkill);
			(target as BattleRole).ExAtkOdds = factor;
		}
		public override void OnEffectEnd(BattleAvatar target, BattleRoleData data)
		{
			base.OnEffectEnd(target, data);
			(target as BattleRole).ExAtkOdds = 0.5;
		}
	}
}
