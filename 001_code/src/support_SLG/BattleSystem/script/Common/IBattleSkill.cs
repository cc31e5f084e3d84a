/*
 * Declares one Cast call taking the casting avatar and a ConfigurableBehavior.
 */
namespace BattleSystem
{
    public interface IBattleSkill
    {
        void Cast(BattleAvatar caster, ConfigurableBehavior skillDB);
    }
}
