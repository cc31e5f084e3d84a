/*
 * Checks the target's Hp ratio against a level-scaled threshold at start. If the check passes,
 * each config in Effects is instantiated and added to the caster when ToSelf is set, otherwise to
 * the target. More chooses above rather than below the threshold, and IsEqual makes the bound
 * inclusive. The trigger always returns false.
 */
namespace BattleSystem
{
	#region Using
	using System;
	using System.Collections.Generic;
	#endregion

	public class HpCheckEffect : ConfigurableEffect
	{
		private double hpFactor;
		public bool ToSelf = false;
		public LevelVar<double> HpFactor = LevelVar<double>.ZERO;
		public bool More = false;
		public bool IsEqual = false;

		public List<BattleEffectConfig> Effects = new List<BattleEffectConfig>();

		public HpCheckEffect(UInt32 id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB)
			: base(id, level, passiveLevel,extraLv, config, skillDB)
		{
		}

		public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
		{
			base.OnEffectStart(target, data);

			hpFactor = HpFactor.Get(Level, PassiveLevel, ExtraEffectLevel,caster.Data.FuseSkill);
			double hp = target.Data[BattleRoleDef.eRoleProp.Hp];
			var maxHp = target.Data[BattleRoleDef.eRoleProp.MaxHp];
			// Double division; example: Hp 300 and MaxHp 1000 give 0.3.
			var hpRatio = hp / maxHp;
			if (More)
			{
				// Example with threshold 0.3: a ratio of exactly 0.3 passes only when IsEqual is
				// true, while 0.5 passes whenever More is set.
				if (IsEqual == false && hpRatio > hpFactor || IsEqual == true && hpRatio >= hpFactor)
				{} else
					return ;
			}
			else
			{
				if (IsEqual == false && hpRatio < hpFactor || IsEqual == true && hpRatio <= hpFactor)
				{} else
					return ;
			}

			// A failed check has already returned above, so this loop runs only on a pass.
			foreach (var unit in Effects)
			{
				var effect = unit.CreateInstance(Level, PassiveLevel, ExtraEffectLevel,SkillDB) as BattleEffect;
				effect.Init(caster);
				if (ToSelf)
					caster.AddEffects(effect);
				else
					target.AddEffects(effect);
			}
		}
	
		public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
		{
			return false;
		}
	}
}
