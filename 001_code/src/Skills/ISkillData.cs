/*
 * Declares how static skill data yields a skill instance for given levels.
 */
namespace BattleSystem
{
    /// <summary>
    /// 描述技能的静态数据
    /// </summary>
    public interface ISkillData
    {
        IBattleSkill GetInstance(uint level, uint passiveLevel, uint extraLv);
    }
}
