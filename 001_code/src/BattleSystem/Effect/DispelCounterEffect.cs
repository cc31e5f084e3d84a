/*
 * Fires follow-up effects when this effect ends with the inherited Disperse flag set. Each config
 * in Effects is then instantiated at this effect's levels and added to the target with the
 * original caster.
 */
#region Using
namespace BattleSystem
{
	// ReSharper disable RedundantUsingDirective
	using System;
	using System.Collections.Generic;
	// ReSharper restore RedundantUsingDirective
	#endregion

public class DispelCounterEffect : ConfigurableEffect
	{
		/// <summary>
		/// 成功驱散后的被触发效果
		/// </summary>
		public List<BattleEffectConfig> Effects = new List<BattleEffectConfig>();

		public DispelCounterEffect(UInt32 id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB)
			: base(id, level, passiveLevel,extraLv, config, skillDB)
		{
		}

		public override void OnEffectEnd(BattleAvatar target, BattleRoleData data)
		{
			// Base end runs first, so the follow-up effects are added after this effect's own
			// cleanup.
			base.OnEffectEnd(target, data);
			if (Disperse)
			{
				foreach (var unit in Effects)
				{
					var effect = unit.CreateInstance(Level, PassiveLevel, ExtraEffectLevel,SkillDB) as BattleEffect;
					effect.Init(caster);
					target.AddEffects(effect);
				}
			}
		}
	}
}
