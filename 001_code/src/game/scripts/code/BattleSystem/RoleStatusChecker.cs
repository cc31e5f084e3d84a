/*
 * AI status check that is true when any controlled bit is set in the role's StatusMask.
 */
namespace BattleSystem
{
    /// <summary>
    /// 是否被控制: 死亡, 眩晕, 冰冻, 变形 (硬直不算, AI 可尝试打断)
    /// </summary>
    public class RoleStatusChecker : AI.IStatusChecker
    {
        private const uint ControlledMask = (uint)(BattleRole.eRoleStatus.Death | BattleRole.eRoleStatus.Stun
            | BattleRole.eRoleStatus.Freeze | BattleRole.eRoleStatus.Polymorph);

        private readonly BattleRole role;

        public RoleStatusChecker(BattleRole role)
        {
            this.role = role;
        }

        public bool Check()
        {
            // A single matching bit is enough, so a role that is stunned and also carries other
            // statuses still counts.
            return (role.StatusMask & ControlledMask) != 0;
        }
    }
}
