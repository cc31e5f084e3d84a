/*
 * Builds a scene's win conditions from the BattleLevelConditionConfig found under the scene DB id.
 * It makes one condition object per entry in winType, and all of them share the same config. It
 * returns null when no config exists, which callers must tell apart from an empty list.
 */
using System.Collections.Generic;

namespace BattleSystem
{
    public static class ConditionFactory
    {
        public static List<BattleCondition>  CreateCondition(BattleScene scene)
        {
            BattleLevelConditionConfig config = Config.get<BattleLevelConditionConfig>(scene.DB.id);
            if (config != null)
            {
                List<BattleCondition> conditions = new List<BattleCondition>();
                // Duplicate winType entries give duplicate condition objects, and unknown values
                // are skipped.
                foreach (var it in config.winType)
                {
                    switch ((eBattleLevelCondtionType)it)
                    {
                        case eBattleLevelCondtionType.FightEndRoleNum:
                            conditions.Add( new FightEndRoleNum { config = config });
                            break;
                        case eBattleLevelCondtionType.SurvivalRoleHP:
                            conditions.Add( new SurvivalRoleHP { config = config });
                            break;
                        case eBattleLevelCondtionType.PassTime:
                            conditions.Add(new PassTime { config = config });
                            break;
                        case eBattleLevelCondtionType.RoleOverplusHp:
                            conditions.Add(new RoleOverplusHp { config = config });
                            break;
                        case eBattleLevelCondtionType.SurvivalTime:
                            conditions.Add( new SurvivalTime { config = config });
                            break;
                        case eBattleLevelCondtionType.UserSkillNum:
                            conditions.Add( new UserSkillNum { config = config });
                            break;
                        // UserSuperSkillNum maps to the UsedSuperSkillNum class, which reads the
                        // config's UserSuperSkillNum threshold.
                        case eBattleLevelCondtionType.UserSuperSkillNum:
                            conditions.Add( new UsedSuperSkillNum { config = config });
                            break;
                        default:
                            break;
                    }
                }

                return conditions;
            }
            else
            {
                return null;
            }
        }
    }
}
