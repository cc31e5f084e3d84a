/*
 * Answers whether a role can use one kind of action right now, as an AI status check. Attack,
 * Skill and SuperSkill share one path: the role's configured behavior of that kind must exist and
 * be off cooldown, then a status mask must not forbid it. OpenSkill only checks that no disposable
 * skills are left.
 */
namespace BattleSystem
{
    /// <summary>
    /// 角色的某个行为现在能否使用: 已配置, 不在CD, 未被对应状态禁止; 大招还需怒气已满.
    /// OpenSkill 检查预先(临时)技能是否已用完
    /// </summary>
    public class SkillUsableChecker : AI.IStatusChecker
    {
        public enum eSkillType
        {
            Attack,
            Skill,
            OpenSkill,
            SuperSkill,
        }

        private readonly BattleRole role;
        private readonly eSkillType type;

        public SkillUsableChecker(BattleRole role, eSkillType type)
        {
            this.role = role;
            this.type = type;
        }

        public bool Check()
        {
            if (type == eSkillType.OpenSkill)
            {
                // Empty means the one-off skills are used up; no cooldown or status check applies
                // to this case.
                return role.DisposableSkills.Count == 0;
            }

            var behaviorType = type == eSkillType.Attack ? BattleRole.eBehaviorType.Attack
                : type == eSkillType.Skill ? BattleRole.eBehaviorType.Skill : BattleRole.eBehaviorType.SuperSkill;
            BattleBehavior behavior;
            // A missing or null entry means the role lacks this action; the cooldown is read with
            // the scene's pause state.
            if (!role.BattleBehaviors.TryGetValue(behaviorType, out behavior) || behavior == null
                || role.CdManager.GetCd(behavior.ID, role.Scene.Pause) > 0)
            {
                return false;
            }

            switch (type)
            {
                case eSkillType.Attack:
                    return !role.StatusCheck((uint)BattleEffectDef.eEffectStatusMask.CannotCastAttackSkill);
                case eSkillType.Skill:
                    return !role.StatusCheck((uint)BattleEffectDef.eEffectStatusMask.Mute);
                default:
                    // Needs Xp at or above MaxXp (for example 100 of 100), besides the Mute check
                    // it shares with Skill.
                    return role.Data[BattleRoleDef.eRoleProp.Xp] >= role.Data[BattleRoleDef.eRoleProp.MaxXp]
                        && !role.StatusCheck((uint)BattleEffectDef.eEffectStatusMask.Mute)
                        && !role.StatusCheck((uint)BattleEffectDef.eEffectStatusMask.CannotTriggerSuperSkill);
            }
        }
    }
}
