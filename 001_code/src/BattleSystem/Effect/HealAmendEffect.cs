/*
 * When started, resolves HealFactor from the effect's levels and the caster's FuseSkill and writes
 * the result to the target role's HealFactor.
 */
#region Using
namespace BattleSystem
{
	// ReSharper disable RedundantUsingDirective
	using System;
	// ReSharper restore RedundantUsingDirective
	#endregion

/// <summary>
	/// 治疗修正
	/// </summary>
	public class HealAmendEffect : ConfigurableEffect
	{
		public LevelVar<double> HealFactor = LevelVar<double>.ZERO;
		/// <summary>
		/// Starts at 1 and is replaced by the resolved value on each start.
		/// </summary>
		private double healFactor = 1;

		public HealAmendEffect(UInt32 id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB)
			: base(id, level, passiveLevel, extraLv, config, skillDB)
		{
		}

		public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
		{
			base.OnEffectStart(target, data);
			healFactor = HealFactor.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
			(target as BattleRole).HealFactor =healFactor;
		}
	}
}
