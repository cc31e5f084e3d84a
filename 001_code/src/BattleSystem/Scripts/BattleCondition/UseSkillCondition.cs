/*
 * Conditions that gate skill use, built per skill id from SkillConditionConfig. Each row of
 * skillConditions holds a numeric type and a parameter. The factory creates EnemyRoleHP for the
 * enemy-HP type and ignores the others, and returns null when the skill has no config. EnemyRoleHP
 * passes when the HP ratio of one side's roles is at or below a percentage.
 */
using System;
using System.Collections.Generic;

namespace BattleSystem
{
	public abstract class SkillCondition : IUseSkillCondition
    {
        public SkillConditionConfig  config;
        public virtual bool checkCondition(BattleScene battleScene,string skillId,int camp)
        {
            return false;
        }
    }

	public class EnemyRoleHP : SkillCondition
    {
        /// <summary>
        /// Percentage text such as "30%". Only the part before the first '%' is read.
        /// </summary>
        public string condition;
        public override bool checkCondition(BattleScene battleScene,string skillId,int camp)
        {
            float maxHpSum = 0; float hpSum = 0; float hpRatio = 0;
          
            string[] conditions = condition.Split('%');
            // For example, "30%" gives 0.3. Text before '%' that is not an integer makes int.Parse
            // throw.
            float conditionNum = int.Parse (conditions [0])*1.0f/100.0f;
            // The side is chosen by camp. As in the level conditions, only the [0][0] role and
            // bench groups are summed.
            BattleRoleData[] roles = camp.Equals(BattleDef.eAvatarCamp.Self) ? battleScene.EnemyRoles[0][0]: battleScene.MyRoles[0][0];
            for (int i = 0; i < roles.Length; i++)
            {
                maxHpSum += roles[i].Role.Data[BattleRoleDef.eRoleProp.MaxHp];
                hpSum += roles[i].Role.Data[BattleRoleDef.eRoleProp.Hp];
            }

            BattleRoleData[] benchRoles = camp.Equals(BattleDef.eAvatarCamp.Self) ? battleScene.EnemyBenchRoles[0][0]: battleScene.MyBenchRoles[0][0];
            for (int i = 0; i < benchRoles.Length; i++)
            {
                maxHpSum += benchRoles[i].Role.Data[BattleRoleDef.eRoleProp.MaxHp];
                hpSum += benchRoles[i].Role.Data[BattleRoleDef.eRoleProp.Hp];
            }

            // For example, 250 of 1000 is 0.25, which passes a 30% condition.
            hpRatio = hpSum / maxHpSum;
            return hpRatio <= conditionNum;
        }
    }

    public static class SkillConditionFactory
    {
        public static List<SkillCondition> CreateCondition(BattleScene scene, string skillId)
        {
            SkillConditionConfig config = Config.get<SkillConditionConfig>(skillId);
            if (config != null)
            {
                List<SkillCondition> conditions = new List<SkillCondition>();
                for(int i = 0;i < config.skillConditions.Length; i++)
                {
                    // The first column is the condition type as an integer string, and the second
                    // is its parameter.
                    eUseSkillCondtionType conditionType = (eUseSkillCondtionType)int.Parse(config.skillConditions[i][0]);
                    switch (conditionType)
                    {
                        case eUseSkillCondtionType.eEnemyPerHp:
                            conditions.Add(new EnemyRoleHP { config = config, condition = config.skillConditions[i][1]});
                            break;
                        default:
                            break;
                    }
                }

                return conditions;
            }
            else
                return null;
        }
    }
}
