/*
 * Sets aside a fraction of the target's current Hp at start. The amount, Hp times HpFactor, is
 * subtracted from the target's Hp and stored in data.ConsecrationHp. The trigger always returns
 * false.
 */
namespace BattleSystem
{
	#region Using
	// ReSharper disable RedundantUsingDirective
	using System;
	// ReSharper restore RedundantUsingDirective
	#endregion

	public class ConsecrationEffect : ConfigurableEffect
	{
		private double hpFactor;
		public LevelVar<double> HpFactor = LevelVar<double>.ZERO;
		private double consecrationHp = 0;

		public ConsecrationEffect(UInt32 id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB)
			: base(id, level, passiveLevel,extraLv, config, skillDB)
		{
		}

		public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
		{
			// The factor is resolved from the levels and the caster's FuseSkill before the base
			// start runs.
			hpFactor = HpFactor.Get(Level, PassiveLevel, ExtraEffectLevel,caster.Data.FuseSkill);
			base.OnEffectStart(target, data);
			// Example: Hp 1000 and factor 0.3 give consecrationHp 300 and remaining Hp 700; the
			// long cast drops any fractional remainder.
			consecrationHp = target.Data[BattleRoleDef.eRoleProp.Hp] * hpFactor;
			var remainingHp = target.Data[BattleRoleDef.eRoleProp.Hp] - consecrationHp;
			target.Data.Set(BattleRoleDef.eRoleProp.Hp, (long)remainingHp);
			// Stored as a double on the passed role data, so it keeps any fraction that the Hp
			// truncation dropped.
			data.ConsecrationHp = consecrationHp;
		}

		public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
		{
			return false;
		}
	}
}
