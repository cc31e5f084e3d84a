/*
 * Buffs the target only when it carries another effect with id TriggerId. At start the target is
 * searched for that effect; if found, each AllPropertys entry is applied. An entry either shifts
 * the BuffFactor slot (MultBuff) or adds a flat amount to NowProps, optionally multiplied by the
 * found count. End reverses the same amounts, but only when start succeeded. With Follow set, the
 * trigger result tracks whether the trigger effect is still present.
 */
namespace BattleSystem
{
	#region Using
	using System;
	using System.Collections.Generic;
	// ReSharper restore RedundantUsingDirective
	#endregion

	public class IdBuffEffect : ConfigurableEffect
	{
		/// <summary>
		/// 触发条件效果ID
		/// </summary>
		public uint TriggerId;

		/// <summary>
		/// Count returned by CheckEffectById at start; end reuses it so the removed amounts match
		/// the added ones.
		/// </summary>
		private int _count;

		/// <summary>
		/// 只列强化
		/// </summary>
		public List<Propertys> AllPropertys = new List<Propertys>();
		/// <summary>
		/// Set only when the trigger effect was found at start; otherwise end skips all reversal.
		/// </summary>
		private bool isHappen = false;

		public bool Follow = false;

		public bool CountAdd = false;

		public IdBuffEffect(UInt32 id, uint level, uint passiveLevel,uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB)
			: base(id, level, passiveLevel, extraLv, config, skillDB)
		{
			SuperSkillPause = true;
		}

		public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
		{
			base.OnEffectStart(target, data);

			if ((target as BattleRole).CheckEffectById(TriggerId, out _count))
			{
				isHappen = true;
				if (AllPropertys.Count != 0)
				{
					for(int i =0;i<AllPropertys.Count;i++)
					{
						Propertys it = AllPropertys[i];
						var value = it.PropertyValue.Get(Level, PassiveLevel, ExtraEffectLevel,caster.Data.FuseSkill);
						if (CountAdd)
						{
							// Example: value 20 with CountAdd and count 3 gives 60.
							value = value * _count;
						}
						// Hp and Xp are not stored as buffs; special changes them directly.
						if (it.Property != BattleRoleDef.eRoleProp.Hp && it.Property != BattleRoleDef.eRoleProp.Xp)
						{
							if (it.MultBuff)
							{
								// BuffFactor holds an offset from the neutral multiplier. Value
								// 1.2 without CountAdd adds 0.2. With CountAdd and count 3 the
								// value becomes 3.6, and 3.6 - 3 = 0.6 is added.
								data.BuffFactor[(int)it.Property] +=  value - (CountAdd ? _count : 1);
							}
							else
							{
								// Flat amounts are truncated to int before being added.
								target.Data.NowProps[(int)it.Property] += (int)( value);
							}
						}
						// Runs for every entry at start. It clamps current Hp or Xp after a MaxHp
						// or MaxXp change, or applies a direct Hp or Xp change.
						special(it, data);

						AllPropertys[i] = it;
					}
				}
			}
			
		}

		public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
		{
			if (Follow)
			{
				var count = 0;
				// Re-queries the target on every trigger; the count is discarded.
				return (target as BattleRole).CheckEffectById(TriggerId, out count);
			}
			else
				return base.OnEffectTrigger(target, data);
		}

		public override void OnEffectEnd(BattleAvatar target, BattleRoleData data)
		{
			if (isHappen)
			{
				if (AllPropertys.Count != 0)
				{
					foreach (var it in AllPropertys)
					{
						// Recomputed with the same levels and stored _count so the subtraction
						// mirrors the start.
						var value = it.PropertyValue.Get(Level, PassiveLevel, ExtraEffectLevel,caster.Data.FuseSkill);
						if (CountAdd)
						{
							value = value * _count;
						}
						if (it.Property != BattleRoleDef.eRoleProp.Hp && it.Property != BattleRoleDef.eRoleProp.Xp)
						{
							if (it.MultBuff)
							{
								data.BuffFactor[(int)it.Property] -= value - (CountAdd ? _count : 1);

							}
							else
							{
								target.Data.NowProps[(int)it.Property] -= (int)value;
							}
							// At end special runs only inside this branch. Hp and Xp entries are
							// therefore not reversed, while MaxHp and MaxXp clamping reruns after
							// the reduction.
							special(it, data);
						}
					}
				}
			}

		}
		/// <summary>
		/// Applies Hp and Xp follow-ups. After a MaxHp or MaxXp change, the current value is capped
		/// at the new max. For an Hp or Xp entry, the current value is multiplied (MultBuff) or
		/// increased by a freshly resolved amount that ignores CountAdd, truncated to int, then
		/// capped at the max. Example: Hp 800, MaxHp 1000 and an additive 300 give 1100, capped to
		/// 1000.
		/// </summary>
		private void special(Propertys prop, BattleRoleData data)
		{
			if (prop.Property == BattleRoleDef.eRoleProp.MaxHp)
			{
				data.Set(BattleRoleDef.eRoleProp.Hp, Math.Min(data[BattleRoleDef.eRoleProp.Hp], data[prop.Property]));
			}
			if (prop.Property == BattleRoleDef.eRoleProp.MaxXp)
			{
				data.Set(BattleRoleDef.eRoleProp.Xp, Math.Min(data[BattleRoleDef.eRoleProp.Xp], data[prop.Property]));
			}
			if (prop.Property == BattleRoleDef.eRoleProp.Hp)
			{
				data.Set(BattleRoleDef.eRoleProp.Hp, prop.MultBuff ? (int)(data[BattleRoleDef.eRoleProp.Hp] * prop.PropertyValue.Get(Level, PassiveLevel, ExtraEffectLevel,caster.Data.FuseSkill)) : (int)(data[BattleRoleDef.eRoleProp.Hp] + prop.PropertyValue.Get(Level, PassiveLevel, ExtraEffectLevel,caster.Data.FuseSkill)));
				data.Set(BattleRoleDef.eRoleProp.Hp, Math.Min(data[BattleRoleDef.eRoleProp.MaxHp], data[prop.Property]));
			}
			if (prop.Property == BattleRoleDef.eRoleProp.Xp)
			{
				data.Set(BattleRoleDef.eRoleProp.Xp, prop.MultBuff ? (int)(data[BattleRoleDef.eRoleProp.Xp] * prop.PropertyValue.Get(Level, PassiveLevel, ExtraEffectLevel,caster.Data.FuseSkill)) : (int)(data[BattleRoleDef.eRoleProp.Xp] + prop.PropertyValue.Get(Level, PassiveLevel, ExtraEffectLevel,caster.Data.FuseSkill)));
				data.Set(BattleRoleDef.eRoleProp.Xp, Math.Min(data[BattleRoleDef.eRoleProp.MaxXp], data[prop.Property]));
			}
		}
		/// <summary>
		/// One configured change: which property, its level-scaled amount, and whether that amount
		/// is a multiplier rather than a flat add.
		/// </summary>
		public struct Propertys
		{
			public BattleRoleDef.eRoleProp Property;
			public LevelVar<double> PropertyValue;
			public bool MultBuff;
		}
	}

}
