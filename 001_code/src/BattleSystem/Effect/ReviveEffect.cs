/*
 * On start, sums the HpFactor and XpFactor lists into two multipliers and subscribes to the
 * target's Revive event. When that event fires, the role's Hp and Xp are set from its initial
 * MaxHp and MaxXp scaled by those sums. It then runs the role's death behavior with true, and
 * clears this effect by ID and the role's death effects.
 */
#region Using
namespace BattleSystem
{
	// ReSharper disable RedundantUsingDirective
	using System;
	using System.Collections.Generic;
	// ReSharper restore RedundantUsingDirective
	#endregion

public class ReviveEffect : ConfigurableEffect
	{
		private double _hpFactor;

		/// <summary>
		/// 如果填写单通道，则为旧系统，倍效果回复奥义值，不填写则为按通道分别回复，头像为通道1，天空为2
		/// </summary>
		public bool UseOldXp = false;
		/// <summary>
		/// 复活血量加成百分比
		/// </summary>
		public List<LevelVar<double>> HpFactor = new List<LevelVar<double>>();
		/// <summary>
		/// 复活奥义气量百分比
		/// </summary>
		public List<LevelVar<double>> XpFactor = new List<LevelVar<double>>();
		private double _xpFactor;

		bool _end = false;

		public ReviveEffect(UInt32 id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB)
			: base(id, level, passiveLevel,extraLv, config, skillDB)
		{
			effectStatusMask |= (uint)BattleDef.eEffectStatus.ANGRY;
		}

		public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
		{
			base.OnEffectStart(target, data);
			for (var i = 0; i < HpFactor.Count;i++ )
			{
				// Example: entries resolving to 0.3 and 0.2 sum to 0.5, so a role with initial
				// MaxHp 1000 gets 500 Hp.
				_hpFactor += HpFactor[i].Get(Level, PassiveLevel, ExtraEffectLevel,caster.Data.FuseSkill);
			}

			for (var i = 0; i < XpFactor.Count; i++)
			{
				_xpFactor += XpFactor[i].Get(Level, PassiveLevel, ExtraEffectLevel,caster.Data.FuseSkill);
			}
			target.AddEvent(BattleDef.eEvent.Revive, Revive);
		}

		private void Revive(object[] args)
		{
			var role = (args[0] as BattleAvatar);
			var xp = (long)args[1];
			var hp = (long)(role.Data.GetInitValue(BattleRoleDef.eRoleProp.MaxHp) * _hpFactor);
			var addxp = (long)(role.Data.GetInitValue(BattleRoleDef.eRoleProp.MaxXp) * _xpFactor);
			if (UseOldXp)
			{
				// With UseOldXp, the Xp value carried in the event arguments replaces the scaled
				// amount.
				addxp = xp;
			}
			
			//微调修正，保留旧逻辑
			role.Data.Set(BattleRoleDef.eRoleProp.Xp, addxp);
			role.Data.Set(BattleRoleDef.eRoleProp.Hp, hp);
			role.DoBehavior(((BattleRole)role).BattleBehaviors[BattleRole.eBehaviorType.Death], true);
			(role as BattleRole).ClearEffect(ID);
			(role as BattleRole).ClearDeathEffect();
		}

		public override void OnEffectEnd(BattleAvatar target, BattleRoleData data)
		{
			base.OnEffectEnd(target, data);
			target.RemoveEvent(BattleDef.eEvent.Revive);
		}
	}
}
