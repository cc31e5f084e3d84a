/*
 * Registers itself in the target's back-damage resist list while active and unregisters when it
 * ends. It holds an HP rate and a resist rate, both resolved once at start from their level-based
 * values.
 */
namespace BattleSystem
{
    public class BackDamageResistEffect : ConfigurableEffect
    {
        public LevelVar<double> HpRateL = LevelVar<double>.ZERO;

        public LevelVar<double> ResistRateL = LevelVar<double>.ZERO;
        
        public double HpRate;
        
        public double ResistRate;
        
        public BackDamageResistEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB) : base(id, level,passiveLevel,extraLv, config, skillDB)
        {
            
        }

        public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
        {
            // The base resolves Duration first; the two rates then use the same three levels and
            // the caster's FuseSkill.
            base.OnEffectStart(target, data);
            
            HpRate = HpRateL.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
            
            ResistRate = ResistRateL.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
            (target as BattleRole).BackDamageResists().Add(this);
        }

        public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
        {
            return Duration != 0;
        }

        /// <summary>
        /// Removes this instance from the same list it joined at start, so the target must be a
        /// BattleRole at both points.
        /// </summary>
        public override void OnEffectEnd(BattleAvatar target, BattleRoleData data)
        {
            (target as BattleRole).BackDamageResists().Remove(this);
        }
    }
}
