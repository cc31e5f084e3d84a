/*
 * Tracks a role's summoned units, grouped by the ID of the behavior that was running when they
 * were summoned. Call picks one random summon group from the skill's SummonSkillData and rolls
 * each entry's odds. It then creates Count units offset from the role, registers them with the
 * scene and with the list, and trims the oldest units past MaxCount. Unit stats come from
 * getProps, either from the role's own initial props or from the summed props of its camp without
 * buildings. Remove disposes a unit and drops it from its list, and a unit's own Dispose calls
 * back into it.
 */
using System.Collections.Generic;

namespace BattleSystem
{
    /// <summary>
    /// 召唤系统
    /// </summary>
    public class BattleSummonSys
    {
        public BattleScene Scene;
        public BattleRole Role;
        //召唤物列表
        public Dictionary<uint, List<BattleSummonedUnit>> SummonedUnitDics;
        public BattleSummonSys(BattleRole role)
        {
            Role = role;
            Scene = Role.Scene;
            SummonedUnitDics = new Dictionary<uint, List<BattleSummonedUnit>>();
        }

        /// <summary>
        ///召唤物品
        /// </summary>
        /// <param name="skill"></param>
        public void Call(SummonSkill skill)
        {
            var db = skill.Config as SummonSkillData;
            // One entry of db.Summons is chosen per cast using the scene's random generator.
            var summonUnits = db.Summons[Scene.Random.NextInt(0,db.Summons.Length)];

            // The key is the role's current behavior ID, not the skill object, so casts under the
            // same behavior share one list and one MaxCount cap.
            uint skillID = Role.CurrentBehavior.ID;
            if (!SummonedUnitDics.ContainsKey(skillID))
                SummonedUnitDics.Add(skillID, new List<BattleSummonedUnit>());

            for (int i = 0; i < summonUnits.Length; i++)
            {
                // Odds are rolled per entry, so an entry with odds 0.3 is used only when the roll
                // is at most 0.3.
                if (Scene.Random.NextDouble(0, 1) > summonUnits[i].Odds.Get(skill.Level, skill.PassiveLevel, skill.ExtraEffectLevel,Role.Data.FuseSkill))
                    continue;
                for (int j = 0; j < summonUnits[i].Count.Get(skill.Level, skill.PassiveLevel, skill.ExtraEffectLevel, Role.Data.FuseSkill); j++)
                {
                    var curSummonConfig = Config.get<BattleSummonConfig>(summonUnits[i].Id.ToString());
                    if (curSummonConfig == null)
                    {
                        throw new System.Exception("cannot find summon Config : " + summonUnits[i].Id);
                    }
                    var summonPos = Role.Pos;
                    // Each further unit of an entry is placed one lower in y, so three units stand
                    // at y, y-1 and y-2 before the entry's offset is added.
                    summonPos.y += -j;
                    // The x offset is mirrored for factions other than 0. An offset of 2 puts the
                    // unit at x+2 for faction 0 and at x-2 otherwise.
                    summonPos.x += Role.Faction == 0 ? summonUnits[i].PosOffset.x : -summonUnits[i].PosOffset.x;
                    summonPos.y += summonUnits[i].PosOffset.y;

                    // The index string joins the loop counter and the scene frame, and create uses
                    // it to build the unit's Uid.
                    var summonedUnit = BattleSummonedUnit.create(getProps((SummonSkillData)skill.Config, Role), Role, curSummonConfig, skill, summonPos, (j)+","+ Scene.Frame);
                    // The lifetime comes from the first lifeTime value. The second value decides,
                    // when the lifetime expires, whether the unit is also disposed at once (see
                    // BattleSummonedUnit.Update).
                    summonedUnit.LifeTime = curSummonConfig.lifeTime[0];
                    Scene.AddSummon(summonedUnit);
                    (summonedUnit.AI as BattleAI).SetDestination((Role.AI as BattleAI).Destination);

                    if (summonUnits[i].effect != null)
                    {
                        // The entry's optional effect is created at the skill's levels and
                        // attached to the new unit.
                        var addEffect = summonUnits[i].effect.CreateInstance(skill.Level, skill.PassiveLevel,skill.ExtraEffectLevel,null) as BattleEffect;
                        addEffect.Init(summonedUnit);
                        summonedUnit.AddEffects(addEffect);
                    }
                    SummonedUnitDics[skillID].Add(summonedUnit);
                }
            }

            // Units are removed from the front, the oldest first, until the list fits MaxCount. A
            // MaxCount of 0 or less means no cap, and the loop stops after 5000 passes. With
            // MaxCount 3 and 5 units, the first two are disposed.
            for (int i = 0; i < 5000 && db.MaxCount.Get(skill.Level, skill.PassiveLevel, skill.ExtraEffectLevel, Role.Data.FuseSkill) > 0 && SummonedUnitDics[skillID].Count > db.MaxCount.Get(skill.Level, skill.PassiveLevel, skill.ExtraEffectLevel, Role.Data.FuseSkill); i++)
            {
                Remove(skillID, SummonedUnitDics[skillID][0]);
            }
        }


        /// <summary>
        /// Builds the property dictionary that create feeds into the stat formulas, keyed by
        /// eRoleProp names and skipping index 0.
        /// </summary>
        private Dictionary<string, long> getProps(SummonSkillData data,BattleRole master)
        {
            Dictionary<string, long> props = new Dictionary<string, long>();
            
            if (data.IsMasterProp)
            {
                for (int i = 1; i < (int)BattleRoleDef.eRoleProp.LENGTH; i++)
                {
                    // In master mode, each property is the role's own initial value.
                    props.Add(((BattleRoleDef.eRoleProp)i).ToString(), master.Data.InitProps[i]);
                }
            }
            else
            {
                // Faction 0 sums over MyRoles, and any other faction over EnemyRoles.
                BattleRoleData[][][] camp = master.Faction==0?master.Scene.MyRoles:master.Scene.EnemyRoles;
                for (int i = 1; i < (int)BattleRoleDef.eRoleProp.LENGTH; i++)
                {
                    string prop = ((BattleRoleDef.eRoleProp)i).ToString();
                    // Otherwise the total starts from the role's current value and adds the
                    // initial value of every role in the camp's three-level array, except
                    // buildings and ranged buildings.
                    props.Add(prop, master.Data[i]);
                    for (int k1 = 0; k1 < camp.Length; k1++)
                    {
                        for (int k2 = 0; k2 < camp[k1].Length; k2++)
                        {
                            for (int k3 = 0; k3 < camp[k1][k2].Length; k3++)
                            {
                                if (camp[k1][k2][k3].DB.RoleUnitType == BattleRoleDef.eRoleUnitType.Building || camp[k1][k2][k3].DB.RoleUnitType == BattleRoleDef.eRoleUnitType.RangedBuilding)
                                    continue;
                                props[prop] += camp[k1][k2][k3].InitProps[i];
                            }
                        }
                    }
                }
            }
            return props;
        }



        /// <summary>
        /// Finds the list that contains the unit and removes it from the first match only. A unit
        /// found in no list is ignored.
        /// </summary>
        public void Remove(BattleSummonedUnit role)
        {
            foreach (var kv in SummonedUnitDics)
            {
                if (kv.Value.Contains(role))
                {
                    Remove(kv.Key, role);
                    break;
                }
            }
        }
        public void Remove(uint skillId, BattleSummonedUnit role)
        {
            // Dispose runs only for a unit not yet disposed. A unit's own Dispose also calls back
            // into Remove, so this path is reached both ways.
            if (!role.IsDispose)
                role.Dispose();
            SummonedUnitDics[skillId].Remove(role);
        }

        public virtual void Dispose()
        {
            // The lists are dropped without disposing their units. The dictionary is then null, so
            // Call or Remove must not follow.
            SummonedUnitDics.Clear();      
            SummonedUnitDics = null;
        }
    }
}
