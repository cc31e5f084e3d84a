/*
 * Per-level data for win conditions, loaded through Config.get by the scene DB id. winType lists
 * the condition types to build. The threshold fields are each read by the matching BattleCondition
 * subclass, and needSids filters RoleOverplusHp.
 */
namespace BattleSystem
{
    public class BattleLevelConditionConfig : ConfigData 
    {
        public string id;
        public string levelId;
        public string winDesc;
        public int[] winType;
        public string[] needSids;
        public string[] aliveSids;
        public int maxNum;
        public int[] RolePosNum;
        public int[] RoleAttackNum;
        public int mustNum;
        public string showInFailType;
        public string showContent;
        public int FightEndRoleNum;             //存活角色数量
        public float SurvivalRoleHP;              //存活角色血量比例
        public int PassTime;                        //过关时间
        public float RoleOverplusHp;             //剩余HP成数
        public int UserSkillNum;                  //使用技能次数
        public int UserSuperSkillNum;           //超级技能次数
        public int SurvivalTime;                    //存活时间
    }
}
