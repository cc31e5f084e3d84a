/*
 * Level win conditions. Each subclass reads one threshold from the shared
 * BattleLevelConditionConfig and checks the scene against it, and the base check returns false.
 * They test the self side's role count, HP ratios over the first group of own and bench roles,
 * elapsed time, and the skill and super-skill counts kept by the scene script.
 */
using System.Collections.Generic;

namespace BattleSystem
{
    public abstract class BattleCondition : ICondition
    {
        /// <summary>
        /// Set by ConditionFactory to the level's config. Each subclass reads only its own
        /// threshold field.
        /// </summary>
        public BattleLevelConditionConfig config;
        public virtual bool checkCondition(BattleScene battleScene)
        {
            return false;
        }
    }

    /// <summary>
    /// 存活角色数量 达到X个
    /// </summary>
    public class FightEndRoleNum : BattleCondition
    {

        public override bool checkCondition(BattleScene battleScene)
        {
            // Passes when at most FightEndRoleNum of the starting roles are gone. For example,
            // with 5 starting roles and a threshold of 1, the dictionary needs at least 4 entries.
            return battleScene.RolesDic[BattleDef.eAvatarCamp.Self].Values.Count >= battleScene.MyRolesCount - config.FightEndRoleNum;
        }
    }

    /// <summary>
    /// 存活角色HP比例    战斗结束血量大于X%
    /// </summary>
    public class  SurvivalRoleHP:BattleCondition
    {
        public override bool checkCondition(BattleScene battleScene)
        {
             float maxHpSum = 0; float hpSum = 0;float hpRatio =0;

            // Only the [0][0] groups of MyRoles and MyBenchRoles are counted.
            BattleRoleData[] roles= battleScene.MyRoles[0][0];
            for (int i = 0; i < roles.Length; i++)
            {
                maxHpSum += roles[i].Role.Data[BattleRoleDef.eRoleProp.MaxHp];
                hpSum += roles[i].Role.Data[BattleRoleDef.eRoleProp.Hp];
            }

            BattleRoleData[] benchRoles = battleScene.MyBenchRoles[0][0]; 
            for (int i = 0; i < benchRoles.Length; i++)
            {
                maxHpSum += benchRoles[i].Role.Data[BattleRoleDef.eRoleProp.MaxHp];
                hpSum += benchRoles[i].Role.Data[BattleRoleDef.eRoleProp.Hp];
            }

            // Summed current HP over summed max HP. For example, 600 of 1000 gives 0.6, which is
            // compared with SurvivalRoleHP.
            hpRatio = hpSum / maxHpSum;

           return hpRatio >= config.SurvivalRoleHP;
        }
    }

    /// <summary>
    /// 过关时间小于X秒
    /// </summary>
    public class PassTime : BattleCondition
    {
        public override bool checkCondition(BattleScene battleScene)
        {
            return battleScene.Time <= config.PassTime;
        }
    }

    /// <summary>
    /// 剩余HP成数  战斗结束时特定角色血量总数/角色数最大血量
    /// </summary>
    public class RoleOverplusHp : BattleCondition
    {
        public override bool checkCondition(BattleScene battleScene)
        {
            float maxHpSum = 0; float hpSum = 0; float hpRatio=0;
            Dictionary<string, BattleRole> roleDic = battleScene.RolesDic[BattleDef.eAvatarCamp.Self];
            foreach (var kv in roleDic)
            {
                // Only roles whose Sid is listed in needSids count. With no needSids the ratio
                // stays 0.
                if (config.needSids.Length > 0)
                {
                    for (int i = 0; i < config.needSids.Length; i++)
                    {
                        if (kv.Value.Data.Sid == config.needSids[i])
                        {
                            maxHpSum += kv.Value.Data[BattleRoleDef.eRoleProp.MaxHp];
                            hpSum += kv.Value.Data[BattleRoleDef.eRoleProp.Hp];

                            // Recomputed after each match, so the final value covers every matched
                            // role.
                            hpRatio = hpSum / maxHpSum;
                        }
                    }
                }

            }

            return hpRatio >= config.RoleOverplusHp;
        }
    }

    /// <summary>
    /// 存活时间   我方角色在战斗中打到生存时间
    /// </summary>
    public class SurvivalTime : BattleCondition
    {
        public override bool checkCondition(BattleScene battleScene)
        {
            // Before SurvivalTime has elapsed, the check passes only if the own HP sum is positive
            // and the enemy HP sum is zero. After that it passes outright.
            if (battleScene.Time < config.SurvivalTime)
            {
                float hpSum = 0;
                Dictionary<string, BattleRole> roleDic = battleScene.RolesDic[BattleDef.eAvatarCamp.Self];
                foreach (var kv in roleDic)
                {
                    hpSum += kv.Value.Data[BattleRoleDef.eRoleProp.Hp];
                }


                float enemyHpSum = 0;
                Dictionary<string, BattleRole> enemyRoleDic = battleScene.RolesDic[BattleDef.eAvatarCamp.Enemy];
                foreach (var kv in enemyRoleDic)
                {
                    enemyHpSum += kv.Value.Data[BattleRoleDef.eRoleProp.Hp];
                }

                if (hpSum > 0 && enemyHpSum == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return battleScene.Time >= config.SurvivalTime;
        }
    }

    /// <summary>
    /// 释放技能次数    使用技能达到X次
    /// </summary>
    public class UserSkillNum : BattleCondition
    {
        public override bool checkCondition(BattleScene battleScene)
        {
            // Count kept by the scene script, compared with UserSkillNum.
            int skillNum = battleScene.SceneScript.SkillNum;
            return skillNum >= config.UserSkillNum;
        }
    }
    //释放 超级技能次数
    public class UsedSuperSkillNum : BattleCondition
    {
        public override bool checkCondition(BattleScene battleScene)
        {
            // Super-skill count from the scene script, compared with the config's
            // UserSuperSkillNum.
            int skillNum = battleScene.SceneScript.SuperSkillNum;
            return skillNum >= config.UserSuperSkillNum;
        }
    }
}
