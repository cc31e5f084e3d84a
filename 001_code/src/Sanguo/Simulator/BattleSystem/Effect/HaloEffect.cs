/*
 * Periodically gives a configured set of child effects to roles around its holder that pass the
 * filters in targetCheck. With Interval zero it acts as an aura: about every 0.3 seconds of frame
 * time it rescans, gives the effects once to each newly qualifying role and records them under the
 * role's Uid. It marks them Disperse when the role stops qualifying and disperses them all when
 * the halo ends. With a nonzero Interval every trigger adds fresh copies to each qualifying role
 * without tracking them. roleCache is refilled at the start of each trigger and emptied at its
 * end.
 */
using System.Collections.Generic;

namespace BattleSystem
{
	public class HaloEffect : ConfigurableEffect
	{
		protected double radiusSquared;
		/// <summary>
		/// Only the square is kept, so targetCheck compares it against DistanceSquared; a radius of
		/// zero turns off the distance filter.
		/// </summary>
		public double Radius
		{
			set { radiusSquared = value * value; }
		}
		public uint StatusMask = 0;
		public uint SexMask = uint.MaxValue;
		public uint AtkMask = uint.MaxValue;
		public uint PosMask = uint.MaxValue;
		public BattleRoleDef.eRoleRelationType RelationType = BattleRoleDef.eRoleRelationType.All;
		public uint IgnorType = 0;

		public List<BattleEffectConfig> Effects = new List<BattleEffectConfig>();
		public HashSet<int> ConditionRoleId = new HashSet<int>();

		protected List<BattleAvatar> roleCache = new List<BattleAvatar>();
		protected Dictionary<string, List<BattleEffect>> effectDic = new Dictionary<string, List<BattleEffect>>();
		private double _timeSinceCheck = 0;

		public HaloEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB)
			: base(id, level, passiveLevel, extraLv, config, skillDB)
		{
			cover = true;
			DurationL = LevelVar<double>.ZERO;
		}

		public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
		{
			(target as BattleRole).GetInteractiveAvatars(RelationType, roleCache, IgnorType);
			if (Interval == 0)
			{
				// Frame time builds up until it reaches 0.3, and only then does the next trigger
				// rescan and reset the counter, so the first scan is also delayed.
				if (_timeSinceCheck < 0.3)
				{
					_timeSinceCheck += BattleDef.SecondsPerFrame;
				}
				else
				{
					_timeSinceCheck = 0;
					foreach (BattleAvatar item in roleCache)
					{
						BattleRole role = (BattleRole)item;
						if (targetCheck(target as BattleRole, role))
						{
							// The Uid key stops a role that already has this halo's effects from
							// receiving another set.
							if (!effectDic.ContainsKey(role.Data.Uid))
							{
								List<BattleEffect> effectList = new List<BattleEffect>();
								effectDic.Add(role.Data.Uid, effectList);

								foreach (BattleEffectConfig effectConfig in Effects)
								{
									BattleEffect effect = effectConfig.CreateInstance(Level, PassiveLevel, ExtraEffectLevel, SkillDB) as BattleEffect;
									effect.Init(caster);
									role.AddEffects(effect);
									effectList.Add(effect);
								}
							}
						}
						else
						{
							List<BattleEffect> effects = null;
							if (effectDic.TryGetValue(role.Data.Uid, out effects))
							{
								foreach (BattleEffect e in effects)
								{
									e.Disperse = true;
								}
								effectDic.Remove(role.Data.Uid);
							}
						}
					}
				}
			}
			else
			{
				foreach (BattleAvatar item in roleCache)
				{
					BattleRole role = (BattleRole)item;
					if (targetCheck(target as BattleRole, role))
					{
						foreach (BattleEffectConfig effectConfig in Effects)
						{
							BattleEffect effect = effectConfig.CreateInstance(Level, PassiveLevel, ExtraEffectLevel, SkillDB) as BattleEffect;
							effect.Init(caster);
							role.AddEffects(effect);
						}
					}
				}
			}
			// Emptied so the next trigger works from a fresh list of roles.
			roleCache.Clear();
			return base.OnEffectTrigger(target, data);
		}

		public override void OnEffectEnd(BattleAvatar target, BattleRoleData data)
		{
			foreach (List<BattleEffect> effects in effectDic.Values)
			{
				foreach (BattleEffect e in effects)
				{
					e.Disperse = true;
				}
			}
			effectDic.Clear();
			base.OnEffectEnd(target, data);
		}

		/// <summary>
		/// A role passes only if every filter holds. An empty ConditionRoleId, a zero radius or a
		/// zero StatusMask skips that filter, and each remaining mask must share a bit with the
		/// role's value.
		/// </summary>
		protected bool targetCheck(BattleRole holder, BattleRole target)
		{
			if (ConditionRoleId.Count > 0 && !ConditionRoleId.Contains(target.Data.Sid.ToInt()))
			{
				return false;
			}
			if (radiusSquared != 0 && holder.Pos.DistanceSquared(target.Pos) > radiusSquared)
			{
				return false;
			}
			if (StatusMask != 0 && (StatusMask & target.StatusMask) == 0)
			{
				return false;
			}
			// With the default all-bits masks, any nonzero sex, attack or position value passes.
			if ((SexMask & (uint)target.Data.DB.RoleSexType) == 0)
			{
				return false;
			}
			if ((AtkMask & (uint)target.Data.DB.RoleAtkType) == 0)
			{
				return false;
			}
			if ((PosMask & target.Data.DB.PosTypeMask()) == 0)
			{
				return false;
			}
			return true;
		}
	}
}
