namespace BattleSystem
{
    public interface ISkillData
    {
        IBattleSkill GetInstance(uint level, uint passiveLevel,uint extraLv);
    }
}
