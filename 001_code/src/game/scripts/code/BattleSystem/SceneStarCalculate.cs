/*
 * Rates a finished PVE scene from 0 to 3 stars. Get requires a camp-1 win, then looks up condition
 * lists by scene id. Each list counts only when all of its conditions hold. Conditions are checked
 * against the scene's own and bench roles and the web runtime data.
 */
using System.Linq;

namespace BattleSystem
{
    /// <summary>
    /// PVE/守护雅典娜的星级: 战败0星; 胜利1星, star2 的条件全部满足加1星, star3 的条件全部满足再加1星.
    /// 条件表 BattleSceneStarCalculateConfig 按场景id查找, 没有则没有条件
    /// </summary>
    public static class SceneStarCalculate
    {
        public class Info
        {
            public BattleScene scene;
            public WebScene web;
        }

        public static int Get(Info info)
        {
            // Any GameOverDefeatCamp other than 1 counts as a loss.
            if (info.scene.GameOverDefeatCamp != 1)
            {
                return 0;
            }
            var db = Config.get<BattleSceneStarCalculateConfig>(info.scene.DB.id);
            if (db == null)
            {
                return 3;
            }
            // star3 is judged independently, so a scene can earn 2 stars by meeting star3 but not
            // star2.
            return 1 + (Check(info, db.star2, db.star2Args) ? 1 : 0) + (Check(info, db.star3, db.star3Args) ? 1 : 0);
        }

        private static bool Check(Info info, int[] types, string[] args)
        {
            // A null type list passes. args is indexed in parallel and must be at least as long as
            // types.
            for (int k = 0; types != null && k < types.Length; k++)
            {
                if (!Check(info, (eStarConditionType)types[k], args[k]))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool Check(Info info, eStarConditionType type, string arg)
        {
            // 我方全部武将(含替补)
            var roles = info.scene.MyRoles[0][0].Concat(info.scene.MyBenchRoles[0][0]).ToList();
            // The role list is rebuilt for every condition.
            int alive = roles.Count(r => r[BattleRoleDef.eRoleProp.Hp] > 0);
            switch (type)
            {
                case eStarConditionType.SurviveRole:
                    return alive >= int.Parse(arg);
                case eStarConditionType.RoleHpRate: // 剩余血量百分比
                    // A trailing percent sign is trimmed. Example: 600 HP left of 1000 gives 60,
                    // which passes "50%".
                    return 100.0 * roles.Sum(r => r[BattleRoleDef.eRoleProp.Hp]) / roles.Sum(r => r[BattleRoleDef.eRoleProp.MaxHp]) >= double.Parse(arg.TrimEnd('%'));
                case eStarConditionType.HaveRole:
                    return roles.Any(r => r.Sid == arg);
                case eStarConditionType.RoleCount:
                    return roles.Count <= int.Parse(arg);
                case eStarConditionType.BatterCount: // 最大连击
                    // With no runtime roles, the max combo is 0.
                    return info.web.RtData.MyRoles.Values.Select(r => r.MaxBatter).DefaultIfEmpty(0).Max() >= int.Parse(arg);
                case eStarConditionType.PassTime: // 秒
                    return info.scene.Time <= double.Parse(arg);
                case eStarConditionType.NotUsedKillSkill:
                    return !Used(info, BattleRole.eBehaviorType.Skill);
                case eStarConditionType.NotUsedSuperSkill:
                    return !Used(info, BattleRole.eBehaviorType.SuperSkill);
                case eStarConditionType.RoleNotDeath:
                    // All() is true on an empty set, so the condition passes when no role has that
                    // sid.
                    return roles.Where(r => r.Sid == arg).All(r => r[BattleRoleDef.eRoleProp.Hp] > 0);
                case eStarConditionType.DeadNumber:
                    return roles.Count - alive <= int.Parse(arg);
            }
            // Unknown condition types pass.
            return true;
        }

        /// <summary>
        /// 我方是否有角色用过该类技能
        /// </summary>
        private static bool Used(Info info, BattleRole.eBehaviorType type)
        {
            // A skill type counts as used when that role's skill ID appears in its list of used
            // skills.
            return info.web.RtData.MyRoles.Values.Any(r => r.Role.BattleBehaviors.TryGetValue(type, out var skill)
                && skill != null && r.UseSkillListSid.Contains(skill.ID));
        }
    }
}
