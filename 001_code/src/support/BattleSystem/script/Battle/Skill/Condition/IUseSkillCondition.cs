/*
 * Declares one yes/no test over a scene, skill id and camp.
 */
namespace BattleSystem
{
    public interface IUseSkillCondition
    {
        bool checkCondition(BattleScene battleScene,string skillId,int camp);
    }
}
