/*
 * A summoned role owned by a master role. create builds its BattleRoleData: a Uid from the config
 * role, the index and the master Uid, stats from the per-property formulas in BattleSummonConfig
 * applied to the props dictionary, and a skill list from the config; it then initialises the unit
 * in idle. Update ends the unit when its master's HP ratio falls to MasterHpDeath or its lifetime
 * runs out, and extends the lifetime while a super skill is active. Dispose raises the death
 * event, removes the unit from the master's summon system, and removes it from the scene one frame
 * later.
 */
using System;
using System.Collections.Generic;

namespace BattleSystem
{
    /// <summary>
    /// 召唤物
    /// </summary>
    public class BattleSummonedUnit : BattleRole
    {
        public double LifeTime; //持续时间
        /// <summary>
        /// A fraction of the master's max HP. At 0 the unit dies only when the master's HP reaches
        /// 0, and a negative value turns the check off.
        /// </summary>
        public double MasterHpDeath;//召唤主体血量达到X时消失
        /// <summary>
        /// Scene time at creation; the lifetime is measured from here.
        /// </summary>
        public double StartTime ;    //创建时间
        public BattleSummonConfig DB;
        public BattleRole Master;
        public static BattleSummonedUnit create(Dictionary<string, long> props, BattleRole master, BattleSummonConfig db, SummonSkill skill, Vector2f pos,string index)
        {
            BattleSummonedUnit unit = new BattleSummonedUnit();
            unit.DB = db;
            unit.Master = master;
            unit.StartTime = master.Scene.Time;
            unit.Pos = pos;

            var roleData = new BattleRoleData();
            // For example, role id "101", index "2,340" and master Uid "A" give "S:101,2,340|A".
            roleData.Uid = "S:" + db.roleId + "," + index + "|" + master.Data.Uid;
            roleData.Sid = db.roleId;
            roleData.LV = (int)skill.Level;
            roleData.DB = Config.get<BattleRoleConfig>(db.roleId);
            roleData.Role = unit;
            roleData.cdRatio = master.Data.cdRatio;
            roleData.Morale = master.Data.Morale;

            {
                //priority 1, 2 ,3 
                for (int i = 1; i < (int)BattleRoleDef.eRoleProp.LENGTH; i++)
                {
                    long newProp = 0;
                    // Reads, by reflection, the BattleSummonConfig field named after each
                    // property. Each entry maps a source key to a pair of strings: a start value
                    // and a per-level step.
                    var propFormulas = (Dictionary<string, string[]>)(typeof(BattleSummonConfig).GetField(((BattleRoleDef.eRoleProp)i).ToString()).GetValue(db));
                    foreach (var prop in propFormulas)
                    {
                        try
                        {
                            // "Base" adds a flat value of start + (LV-1)*step, truncated to int.
                            // For example, "100","20" at level 3 gives 140.
                            if (prop.Key == "Base")
                            {
                                newProp += (int)double.Parse( (double.Parse(prop.Value[0]) + (roleData.LV - 1) * double.Parse(prop.Value[1])).ToString());
                            }
                            else
                            {
                                // Any other key scales props[key] by the same level formula. For
                                // example, 500 with "0.5","0.1" at level 3 gives 500*0.7 = 350.
                                newProp += (long)(props[prop.Key] * double.Parse((double.Parse(prop.Value[0]) + (roleData.LV - 1f) * double.Parse(prop.Value[1])).ToString()));
                            }
                        }
                        catch (Exception ex)
                        {
                            // A parse error or a missing key is rethrown with the property, the
                            // key and the config id, so the bad entry can be found.
                            throw new Exception("[" + (BattleRoleDef.eRoleProp)i + " -> " + prop.Key + "___" + db.id + "]" + "\n" + ex);
                        }
                    }
                    roleData.SetInitValue(i, newProp);  
                }
            }
            // The array has at least six slots and one more than the configured skills. A
            // configured skill may add an extra-effect variant in the next slot.
            roleData.Skills = new ScriptConfig[System.Math.Max(db.skills.Length+1,6)];
            roleData.SkillLevels = new uint[roleData.Skills.Length];
            roleData.ExtraEffectLevels = new uint[roleData.Skills.Length];
            for (int i = 0, s = 0; s < db.skills.Length; i++, s++)
            {
                roleData.Skills[i] = ConfigManager.Instance.Get(ConfigManager.eConfigType.SkillBehaviorConfig,uint.Parse( db.skills[s]),0u);
                roleData.SkillLevels[i] = skill.Level;
                // A variant stored under second key 1 takes the next slot and gets the skill's
                // extra effect level. Base skills keep extra level 0.
                var extraSkill = ConfigManager.Instance.Get(ConfigManager.eConfigType.SkillBehaviorConfig, uint.Parse(db.skills[s]), 1u) as SkillBehaviorConfig;
                if (extraSkill != null)
                {
                    i++;
                    roleData.Skills[i] = extraSkill;
                    roleData.SkillLevels[i] = skill.Level;
                    roleData.ExtraEffectLevels[i] = skill.ExtraEffectLevel;
                }
            }

            // The faction comes from the master, so summons fight on its side.
            unit.Init(master.Scene, roleData, master.Faction);
            return unit;
        }

        /// <summary>
        /// Sets data, faction and scene before base.Init runs with an idle behavior, then raises
        /// the birth event.
        /// </summary>
        public virtual BattleRole Init(BattleScene scene, BattleRoleData roleData, int faction)
        {
            Data = roleData;
            Faction = faction;
            Scene = scene;

            base.Init(new IdleBehavior());
            DispatchEvent(BattleDef.eEvent.SummonedBirth);

            return this;
        }

        public override void Update()
        {
            if (IsDispose) 
                return;

            base.Update();

            // While a super skill is active, a timed unit's lifetime grows by one frame per frame,
            // so time spent in it does not count. The other checks are skipped.
            if (LifeTime>0 && Scene.SuperSkillActive)
            {
                LifeTime += BattleDef.SecondsPerFrame;
                return;
            }

            if (IsDispose || Data[BattleRoleDef.eRoleProp.Hp] <= 0) //被击死的单位最后一个Update会重新给自己上血
                return;

            // For example, master HP 300 of 1000 is 0.3, so with MasterHpDeath 0.3 the unit's HP
            // is set to 0.
            if (MasterHpDeath >= 0 && Master != null && Master.Data[BattleRoleDef.eRoleProp.Hp] / (double)Master.Data[BattleRoleDef.eRoleProp.MaxHp] <= MasterHpDeath)  
            {
                Data.Set(BattleRoleDef.eRoleProp.Hp, 0, false);
            }
            else if (LifeTime>0 && Scene.Time - StartTime >= LifeTime)
            {
                // A lifeTime[1] of 0 only zeroes HP and leaves the unit undisposed here. Any other
                // value also disposes it at once.
                if (DB.lifeTime[1] == 0)
                    Data.Set(BattleRoleDef.eRoleProp.Hp, 0, false);
                else
                {
                    Data.Set(BattleRoleDef.eRoleProp.Hp, 0, false);
                    Dispose();
                }
            }
        }

        public override void Dispose()
        {
            if (IsDispose)
                return;

            // HP is zeroed before the death event is raised.
            Data.Set(BattleRoleDef.eRoleProp.Hp, 0, false);

            DispatchEvent(BattleDef.eEvent.SummonedDeath);
            base.Dispose();

            Master.Summon.Remove(this);
            // Removal from the scene waits one frame. By then the master's summon list has already
            // dropped the unit.
            Scene.DelayFrameRun.Add(1, () => {
                Scene.RemoveRoleByUid(data.Uid);
            });

            DB = null;
        }
    }
}
