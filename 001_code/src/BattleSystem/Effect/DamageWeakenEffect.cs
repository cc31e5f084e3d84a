/*
 * While active, the effect sits in the target role's AllDamageWeakenEffects list. It is added on
 * start and removed on end, so code reading that list can take each active effect's factor from
 * DamageFactorValue.
 */
namespace BattleSystem
{
	#region Using
	// ReSharper disable RedundantUsingDirective
	using System;
	// ReSharper restore RedundantUsingDirective
	#endregion

	/// <summary>
	/// 所有伤害效果
	/// </summary>
	public class DamageWeakenEffect : ConfigurableEffect
	{
		
		/// <summary>
		/// 减伤系数
		/// </summary>
		public LevelVar<double> DamageFactor = LevelVar<double>.ZERO;

		public DamageWeakenEffect(UInt32 id, uint level, uint passiveLevel,uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB)
			: base(id, level, passiveLevel,extraLv, config, skillDB)
		{
		}

		public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
		{
			base.OnEffectStart(target, data);
			((BattleRole)target).AllDamageWeakenEffects.Add(this);
		}

		public override void OnEffectEnd(BattleAvatar target, BattleRoleData data)
		{
			base.OnEffectEnd(target, data);
			((BattleRole)target).AllDamageWeakenEffects.Remove(this);
		}

		/// <summary>
		/// Resolves the configured factor on every call from this effect's level, passive level and
		/// extra level plus the caster's FuseSkill.
		/// </summary>
		public double DamageFactorValue()
		{
			return DamageFactor.Get(Level, PassiveLevel, ExtraEffectLevel,caster.Data.FuseSkill);
		}
	}
}
