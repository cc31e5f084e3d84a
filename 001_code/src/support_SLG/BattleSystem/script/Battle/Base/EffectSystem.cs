/*
 * Caster kinds for commands; Role, the only one, is 0.
 */
namespace BattleSystem
{
    public static class EffectSystem
    {
        // 指令施法者类型 (BattleCmdData.casterType)
        public enum eAdapterId
        {
            Role,
        }
    }
}
