/*
 * Event ids numbered 0 to 3, from SystemLog to RolePropChange.
 */
namespace BattleSystem
{
    public enum BattleEvent
    {
        SystemLog = 0,
        RoleAdd = 1,
        RoleRemove = 2,
        RolePropChange = 3,
    }
}
