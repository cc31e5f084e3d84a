/*
 * Applies a list of further effect configs when it starts. After the base setup, each config in
 * Effects is instantiated with this effect's levels and SkillDB, initialised with the same caster
 * and added to the target, in list order.
 */
using System.Collections.Generic;

namespace BattleSystem
{
	public class AppointEffect : ConfigurableEffect
	{
		public List<BattleEffectConfig> Effects = new List<BattleEffectConfig>();

		public AppointEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB)
			: base(id, level,passiveLevel,extraLv, config, skillDB)
		{
			
		}

		public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
		{
			base.OnEffectStart(target, data);

			foreach (var effect in Effects)
			{
				var instance = effect.CreateInstance(Level, PassiveLevel, ExtraEffectLevel, SkillDB) as BattleEffect;
				instance.Init(caster);
				target.AddEffects(instance);				
			}
		}

		public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
		{
			return false;
		}
	}
}
