/*
 * Holds a list of effect configs and, when this effect ends, creates each one and adds it to the
 * target, so the delay time acts as this effect's duration.
 */
using System.Collections.Generic;
namespace BattleSystem {
	class DelayEffect : ConfigurableEffect {
		public List<BattleEffectConfig> Effects = new List<BattleEffectConfig>();
		public LevelVar<double> DelayTime = LevelVar<double>.ZERO;

		public DelayEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB)
			: base(id, level, passiveLevel, extraLv, config, skillDB)
		{

		}

		public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
		{
			base.OnEffectStart(target, data);

			// Duration is taken from DelayTime at this effect's levels and the caster's FuseSkill.
			Duration = DelayTime.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
		}

		public override void OnEffectEnd(BattleAvatar target, BattleRoleData data)
		{
			base.OnEffectEnd(target, data);

			foreach(BattleEffectConfig effectConfig in Effects)
			{
				// Each config yields a new instance built with this effect's levels and SkillDB,
				// then initialized with the same caster.
				BattleEffect effect = effectConfig.CreateInstance(Level, PassiveLevel, ExtraEffectLevel,  SkillDB) as BattleEffect;
				effect.Init(caster);
				target.AddEffects(effect);
			}
		}
	
		public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
		{
			// Reports a trigger only when the computed Duration is nonzero.
			return Duration == 0? false : true;
		}
	}
}
