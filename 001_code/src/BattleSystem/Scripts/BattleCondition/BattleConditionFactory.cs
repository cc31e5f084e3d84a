using System.Collections.Generic;

namespace BattleSystem
{
    public static class ConditionFactory
    {
        public static List<BattleCondition>  CreateCondition(BattleScene scene)
        {
            var id = scene.DB.id;
            BattleLevelConditionConfig config = Config.get<BattleLevelConditionConfig>(id);
            if (config != null)
            {
                List<BattleCondition> condtions = new List<BattleCondition>();
                foreach (var it in config.winType)
                {
                    switch ((eBattleLevelCondtionType)it)
                    {
                        case eBattleLevelCondtionType.FightEndRoleNum:
                            condtions.Add( new FightEndRoleNum { config = config });
                            break;
                        case eBattleLevelCondtionType.SurvivalRoleHP:
                            condtions.Add( new SurvivalRoleHP { config = config });
                            break;
                        case eBattleLevelCondtionType.PassTime:
                            condtions.Add(new PassTime { config = config });
                            break;
                        case eBattleLevelCondtionType.RoleOverplusHp:
                            condtions.Add(new RoleOverplusHp { config = config });
                            break;
                        case eBattleLevelCondtionType.SurvivalTime:
                            condtions.Add( new SurvivalTime { config = config });
                            break;
                        case eBattleLevelCondtionType.UserSkillNum:
                            condtions.Add( new UserSkillNum { config = config });
                            break;
                        case eBattleLevelCondtionType.UserSuperSkillNum:
                            condtions.Add( new UsedSuperSkillNum { config = config });
                            break;
                        default:
                            break;
                    }
                }

                return condtions;
            }
            else
            {
                return null;
            }
        }
    }
}
