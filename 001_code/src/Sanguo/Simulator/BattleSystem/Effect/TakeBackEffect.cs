/*
 * When it starts, it gives EnemyEffects to the target, each initialised with the caster, and
 * SelfEffects to the caster itself. A DummyRole caster is resolved to its RootCaster. The trigger
 * does nothing and returns false, so all the work happens at start.
 */
using System.Collections.Generic;

namespace BattleSystem
{
	class TakeBackEffect : ConfigurableEffect
	{
		public List<BattleEffectConfig> EnemyEffects = new List<BattleEffectConfig>();
		public List<BattleEffectConfig> SelfEffects = new List<BattleEffectConfig>();

		public TakeBackEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB)
			: base(id, level, passiveLevel, extraLv, config, skillDB)
		{
		}

		public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
		{
			base.OnEffectStart(target, data);
			foreach (BattleEffectConfig effectConfig in EnemyEffects)
			{
				BattleEffect effect = effectConfig.CreateInstance(Level, PassiveLevel, ExtraEffectLevel, SkillDB) as BattleEffect;
				effect.Init(caster);
				target.AddEffects(effect);
			}
			foreach (BattleEffectConfig effectConfig in SelfEffects)
			{
				BattleEffect effect = effectConfig.CreateInstance(Level, PassiveLevel, ExtraEffectLevel, SkillDB) as BattleEffect;
				// The attacker is resolved inside the loop, so each self effect is initialised
				// with and added to the root caster rather than the dummy.
				BattleAvatar attacker = null;
				if (caster is DummyRole)
				{
					attacker = (caster as DummyRole).RootCaster;
				}
				else
				{
					attacker = caster;
				}
				effect.Init(attacker);
				attacker.AddEffects(effect);
			}
		}

		public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
		{
			return false;
		}
	}
}
