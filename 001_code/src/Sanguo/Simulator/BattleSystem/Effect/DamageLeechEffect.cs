/*
 * Heals the effective caster by a share of the damage this effect deals, capped at max HP. The
 * heal factor is resolved from the effect's levels before the base damage trigger runs.
 */
using System;

namespace BattleSystem
{
	public class DamageLeechEffect : DamageEffect
	{
		public LevelVar<double> HealFactor = LevelVar<double>.ZERO;

		private double healFactor;

		public DamageLeechEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB)
			: base(id, level, passiveLevel, extraLv, config, skillDB)
		{
		}

		public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
		{
			healFactor = HealFactor.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);

			bool result = base.OnEffectTrigger(target, data);
			// The damage field is read after the base trigger, so 1000 damage at factor 0.2 heals
			// 200.
			double hpAdd = damage * healFactor;

			BattleAvatar attacker = null;
			// Healing from a dummy role goes to its RootCaster instead.
			if (caster is DummyRole)
			{
				attacker = (caster as DummyRole).RootCaster;
			}
			else
			{
				attacker = caster;
			}
			if (!attacker.IsDispose)
			{
				double hp = attacker.Data[BattleRoleDef.eRoleProp.Hp] + hpAdd;
				hp = Math.Min(hp, attacker.Data[BattleRoleDef.eRoleProp.MaxHp]);
				attacker.Data.Set(BattleRoleDef.eRoleProp.Hp, (long)hp);
				// The event reports the uncapped hpAdd, while the stored HP is capped and
				// truncated to long.
				attacker.DispatchEvent(BattleDef.eEvent.RoleRecover, attacker, (int)hpAdd, 0);
			}

			return result;
		}
	}
}
