/*
 * Gates a list of configured effects on a mark check made at start. If the target role's effect
 * marks match MarkMask, each config in Effects is instantiated at this effect's levels. Each new
 * effect is initialised with this effect's caster and added to the target. The trigger always
 * returns false.
 */
namespace BattleSystem
{
	#region Using
	// ReSharper disable RedundantUsingDirective
	using System;
	using System.Collections.Generic;
	// ReSharper restore RedundantUsingDirective
	#endregion

	/// <summary>
	/// 检测光效
	/// </summary>
	public class CheckMarkEffect : ConfigurableEffect
	{
		/// <summary>
		/// 检测为真后触发的效果
		/// </summary>
		public List<BattleEffectConfig> Effects = new List<BattleEffectConfig>();

		/// <summary>
		/// 标志位
		/// </summary>
		public uint MarkMask = 0;

		public CheckMarkEffect(UInt32 id, uint level, uint passiveLevel,uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB)
			: base(id, level, passiveLevel, extraLv, config, skillDB)
		{
			
		}

		public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
		{
			base.OnEffectStart(target, data);
			// The target must be a BattleRole; the as-cast yields null for other avatars.
			if ((target as BattleRole).CheckEffectMark(MarkMask))
			{
				foreach (var unit in Effects)
				{
					// Spawned effects inherit this effect's Level, PassiveLevel, ExtraEffectLevel
					// and skill data.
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
