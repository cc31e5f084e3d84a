/*
 * Runs the base configurable cast and then has the caster's summon system spawn units for this
 * skill, so the caster must be a BattleRole with a Summon system.
 */
namespace BattleSystem
{
    /// <summary>
    /// 召唤技能
    /// </summary>
    public class SummonSkill : ConfigurableSkill
    {
        public SummonSkill(uint level, uint passiveLevel, uint extraLv,ISkillData config)
            : base(level, passiveLevel, extraLv, config)
        {
        }
        
        public override void Cast(BattleAvatar caster, ConfigurableBehavior skillDB)
        {
            base.Cast(caster, skillDB);
            var casterRole = caster as BattleRole;
            var casterSummonSys = casterRole.Summon;
                casterSummonSys.Call(this);
        }
    }
}
