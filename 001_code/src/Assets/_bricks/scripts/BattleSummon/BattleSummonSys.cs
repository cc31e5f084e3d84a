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
            var db1 = db.Summons[Scene.Random.NextInt(0,db.Summons.Length)];

            uint skillID = Role.CurrentBehavior.ID;
            if (!SummonedUnitDics.ContainsKey(skillID))
                SummonedUnitDics.Add(skillID, new List<BattleSummonedUnit>());

            for (int i = 0; i < db1.Length; i++)
            {
                if (Scene.Random.NextDouble(0, 1) > db1[i].Odds.Get(skill.Level, skill.PassiveLevel, skill.ExtraEffectLevel,Role.Data.FuseSkill))
                    continue;
                for (int i1 = 0; i1 < db1[i].Count.Get(skill.Level, skill.PassiveLevel, skill.ExtraEffectLevel, Role.Data.FuseSkill); i1++)
                {
                    var curSummonConfig = Config.get<BattleSummonConfig>(db1[i].Id.ToString());
                    if (curSummonConfig == null)
                    {
                        throw new System.Exception("cannot find summon Config : " + db1[i].Id);
                    }
                    var tmpPos = Role.Pos;
                    tmpPos.y += -i1;
                    tmpPos.x += Role.Faction == 0 ? db1[i].PosOffset.x : -db1[i].PosOffset.x;
                    tmpPos.y += db1[i].PosOffset.y;

                    var summonedUnit = BattleSummonedUnit.create(getProps((SummonSkillData)skill.Config, Role), Role, curSummonConfig, skill, tmpPos, (i1)+","+ Scene.Frame);
                    summonedUnit.LifeTime = curSummonConfig.lifeTime[0];
                    Scene.AddSummon(summonedUnit);
                    (summonedUnit.AI as BattleAI).SetDestination((Role.AI as BattleAI).Destination);

                    if (db1[i].effect != null)
                    {
                        var addEffect = db1[i].effect.CreateInstance(skill.Level, skill.PassiveLevel,skill.ExtraEffectLevel,null) as BattleEffect;
                        addEffect.Init(summonedUnit);
                        summonedUnit.AddEffects(addEffect);
                    }
                    SummonedUnitDics[skillID].Add(summonedUnit);
                }
            }

            for (int i = 0; i < 5000 && db.MaxCount.Get(skill.Level, skill.PassiveLevel, skill.ExtraEffectLevel, Role.Data.FuseSkill) > 0 && SummonedUnitDics[skillID].Count > db.MaxCount.Get(skill.Level, skill.PassiveLevel, skill.ExtraEffectLevel, Role.Data.FuseSkill); i++)
            {
                Remove(skillID, SummonedUnitDics[skillID][0]);
            }
        }


        private Dictionary<string, long> getProps(SummonSkillData data,BattleRole master)
        {
            Dictionary<string, long> props = new Dictionary<string, long>();
            
            if (data.IsMasterProp)
            {
                for (int i = 1; i < (int)BattleRoleDef.eRoleProp.LENGTH; i++)
                {
                    props.Add(((BattleRoleDef.eRoleProp)i).ToString(), master.Data.InitProps[i]);
                }
            }
            else
            {
                BattleRoleData[][][] camp = master.Faction==0?master.Scene.MyRoles:master.Scene.EnemyRoles;
                for (int i = 1; i < (int)BattleRoleDef.eRoleProp.LENGTH; i++)
                {
                    string prop = ((BattleRoleDef.eRoleProp)i).ToString();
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
            if (!role.IsDispose)
                role.Dispose();
            SummonedUnitDics[skillId].Remove(role);
        }

        public virtual void Dispose()
        {
            SummonedUnitDics.Clear();      
            SummonedUnitDics = null;
        }
    }
}
