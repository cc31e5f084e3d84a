/*
 * Each trigger scans every role dictionary in the target's scene for a role of the configured
 * Faction within Range of the target. An optional PosType filter applies to the target. On the
 * first match, each configured effect is added to the Caster, initialised with the target. The
 * Caster's Hp is then set to 0 and the trigger returns false. With no match it defers to the base
 * trigger.
 */
namespace BattleSystem
{
	#region Using
	// ReSharper disable RedundantUsingDirective
	using System;
	// ReSharper restore RedundantUsingDirective
	#endregion

/// <summary>
	/// 范围击杀
	/// </summary>
	public class KillMeEffect : ConfigurableEffect
	{

		/// <summary>
		/// 效果范围
		/// </summary>
		public Vector2f Range;
		/// <summary>
		/// 位置类型，取值 eTargetPos（就是给触发的位置类型过滤）
		/// </summary>
		public uint PosType;
		/// <summary>
		/// 过滤目标
		/// </summary>
		public uint Faction;
		/// <summary>
		/// 持续伤害效果
		/// </summary>
		public BattleEffectConfig[] Effects;

		public KillMeEffect(UInt32 id, uint level, uint passiveLevel, uint extraLv,BattleEffectConfig config, ConfigurableBehavior skillDB)
			: base(id, level, passiveLevel,extraLv, config, skillDB)
		{
		}

		public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
		{
			for (int j = 0; j < target.Scene.RolesDic.Length; j++)
			{
				var roles = target.Scene.RolesDic[j];
				//获取faction并且目标在范围内的角色
				foreach (var role in roles.Values)
				{
					// PosType 0 turns the position filter off; otherwise the target's position
					// type mask must share a bit with it. The mask tested belongs to the target,
					// not to the scanned role.
					if (role.Faction == Faction && (PosType == 0 || (target.Data.DB.PosTypeMask() & PosType) != 0)
						&& BattleUtils.checkDisAtk(ref role.Pos, ref target.Pos, ref this.Range, false))
					{
						for (var i = 0; i < this.Effects.Length; i++)
						{
							var effect = (BattleEffect)this.Effects[i].CreateInstance(Level, PassiveLevel,ExtraEffectLevel, SkillDB);
							// Effects go to Caster but are initialised with target, the reverse of
							// the other effects in this folder.
							effect.Init(target);
							Caster.AddEffects(effect);
						}
						// Hp is zeroed only after all configured effects have been added.
						Caster.Data.Set(BattleRoleDef.eRoleProp.Hp, 0, false);
						// Returns at the first matching role, so each trigger handles at most one
						// match.
						return false;
					}
				}
			}
			return base.OnEffectTrigger(target, data);
		}
	}
}
