/*
 * When the effect starts, checks whether a role holds an effect with TriggerId. If it does, each
 * configured follow-up effect is built at this effect's levels, initialized with the caster and
 * added to the target. CheckTarget chooses whether the caster or the target is the role checked.
 */
using System.Collections.Generic;

namespace BattleSystem
{
	public class CheckIdEffect : ConfigurableEffect
	{
		public uint TriggerId;

		public bool CheckTarget = false;
		
		public List<BattleEffectConfig> Effects = new List<BattleEffectConfig>();

		private int _count;

		public CheckIdEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB)
			: base(id, level, passiveLevel, extraLv, config, skillDB)
		{
			SuperSkillPause = true;
		}

		public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
		{
			base.OnEffectStart(target, data);

			bool hasEffect;
			if (CheckTarget)
			{
				// With CheckTarget set, the caster is the role inspected.
				hasEffect = (caster as BattleRole).CheckEffectById(TriggerId, out _count);
			}
			else
			{
				hasEffect = (target as BattleRole).CheckEffectById(TriggerId, out _count);
			}

			if (hasEffect)
			{
				foreach (var effect in Effects)
				{
					// Follow-up effects inherit this effect's level, passive level, extra level
					// and skill data.
					var instance = effect.CreateInstance(Level, PassiveLevel, ExtraEffectLevel, SkillDB) as BattleEffect;
					instance.Init(caster);
					target.AddEffects(instance);
				}
			}
		}

		public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
		{
			return Duration != 0;
		}
	}
}
