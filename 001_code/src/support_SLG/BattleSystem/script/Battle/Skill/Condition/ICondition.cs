/*
 * Declares one yes/no test that needs only the battle scene.
 */
namespace BattleSystem
{
    public interface ICondition
    {
        bool checkCondition(BattleScene battleScene);
    }
}
