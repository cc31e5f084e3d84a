/*
 * Compares one property between caster and target at start. When the result goes the way Bigger
 * asks, each config in Effects is instantiated at this effect's levels. Each new effect is added
 * to the target with the original caster. The trigger always returns false.
 */
namespace BattleSystem
{
	#region Using
	// ReSharper disable RedundantUsingDirective
	using System;
	using System.Collections.Generic;
	// ReSharper restore RedundantUsingDirective
	#endregion

	public class ContrastEffect : ConfigurableEffect
	{
		public List<BattleEffectConfig> Effects = new List<BattleEffectConfig>();
		/// <summary>
		/// 两种情况，一种施放者比目标大
		/// 一种目标比施放者大，如果设置为真，则施放者比目标大才添加对应效果，否则目标比施放者大才添加对应效果
		/// </summary>
		public bool Bigger = false;
		public BattleRoleDef.eRoleProp Prop = BattleRoleDef.eRoleProp.Null;

		public ContrastEffect(UInt32 id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB)
			: base(id, level, passiveLevel,extraLv, config, skillDB)
		{

		}

		public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
		{
			base.OnEffectStart(target, data);
			// && binds tighter than ||, so this reads (caster greater and Bigger) or (caster
			// smaller and not Bigger); equal values never pass. Example: caster 50 and target 40
			// pass with Bigger true and fail with Bigger false.
			if (caster.Data[Prop] > target.Data[Prop] && Bigger || caster.Data[Prop] < target.Data[Prop] && !Bigger)
			{
				foreach (var unit in Effects)
				{
					var effect = unit.CreateInstance(Level, PassiveLevel, ExtraEffectLevel,SkillDB) as BattleEffect;
					effect.Init(caster);
					target.AddEffects(effect);
				}
			}
		}
		public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
		{
			return false;
		}
	}
}
