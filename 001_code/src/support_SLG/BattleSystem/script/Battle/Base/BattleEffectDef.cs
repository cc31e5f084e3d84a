/*
 * Enum values for battle effects. The status mask entries copy BattleRole.eRoleStatus bits, so
 * they can be tested against the same role masks.
 */
namespace BattleSystem
{
    public static class BattleEffectDef
    {
        // 角色特效 (BattleEffectConfig ID)
        public enum eRoleBattleEffectType : uint
        {
            BigBoss = 1, // BOSS 超技蓄力特效
        }

        // 代码创建的效果ID
        public enum eEffectType : uint
        {
            Stillness = 2,
        }

        // 角色状态位, 与 BattleRole.eRoleStatus 同值
        public enum eEffectStatusMask : uint
        {
            Revive = (uint)BattleRole.eRoleStatus.Revive,
            Stun = (uint)BattleRole.eRoleStatus.Stun,
            Air = (uint)BattleRole.eRoleStatus.Stillness,                // StillnessEffect: 不能移动
            StopSkill = (uint)BattleRole.eRoleStatus.Stiff,              // 不能使用技能和移动
            Mute = (uint)BattleRole.eRoleStatus.Silence,
            CannotCastAttackSkill = (uint)BattleRole.eRoleStatus.Disarm,
            // eRoleStatus 中没有的: 用空闲的位, 排在 BattleDef.eEffectStatus 用过的之后
            Garner = 0x08000000U,
            Chaos = 0x10000000U,
            CannotTriggerSuperSkill = 0x20000000U,
        }
    }
}
