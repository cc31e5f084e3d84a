/*
 * Applies a list of configured effects only to targets of one role unit type. At start the
 * target's database RoleUnitType is compared with RoleType, which defaults to Enemy. On a match,
 * each config in Effects is instantiated at this effect's levels, given the caster and added to
 * the target. The trigger always returns false.
 */
namespace BattleSystem
{
	#region Using
	// ReSharper disable RedundantUsingDirective
	using System;
	using System.Collections.Generic;
	// ReSharper restore RedundantUsingDirective
	#endregion

	public class CheckRoleTypeEffect : ConfigurableEffect
	{
		public List<BattleEffectConfig> Effects = new List<BattleEffectConfig>();
		public BattleRoleDef.eRoleUnitType RoleType = BattleRoleDef.eRoleUnitType.Enemy;
		

		public CheckRoleTypeEffect(UInt32 id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDb)
			: base(id, level, passiveLevel,extraLv, config, skillDb)
		{
		}

		public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
		{
			base.OnEffectStart(target, data);
			if (CheckRoleType(RoleType, target as BattleRole))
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

		/// <summary>
		/// Plain equality on the unit type; target must be a non-null BattleRole because its Data
		/// is read directly.
		/// </summary>
		private bool CheckRoleType(BattleRoleDef.eRoleUnitType roleType,BattleRole target)
		{
			if (target.Data.DB.RoleUnitType == roleType)
				return true;
			return false;
		}

	}
}
