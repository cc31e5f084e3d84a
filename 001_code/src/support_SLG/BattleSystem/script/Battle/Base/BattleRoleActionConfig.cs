/*
 * Action IDs kept equal to BattleRole behavior IDs so the two compare directly.
 */
namespace BattleSystem
{
    public class BattleRoleActionConfig
    {
        // 角色动作, 与行为ID比较 (StiffEffect: 站立时强制进入硬直)
        public enum ActionID : uint
        {
            STAND = (uint)BattleRole.eBehaviorType.Idle,
        }
    }
}
