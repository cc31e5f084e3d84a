/*
 * Applies a level-scaled amount to a battle role's attack-speed factor or skill cooldown factor
 * while the effect lasts, and takes the same amount back when it ends. OnEffectStart computes the
 * amount and keeps it in cdFactor. OnEffectEnd subtracts that kept value, so the two calls must
 * run as a pair on the same target.
 */
namespace BattleSystem
{
    public class AlterCdEffect : ConfigurableEffect
    {
        public LevelVar<double> CDFactor = LevelVar<double>.ZERO;

        public bool AttackCd = false;
        
        /// <summary>
        /// Amount actually added at start. Keeping it lets OnEffectEnd remove exactly what was
        /// added, whatever CDFactor would evaluate to later.
        /// </summary>
        private double cdFactor;

        public AlterCdEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB) : base(id, level,passiveLevel,extraLv, config, skillDB)
        {
            
        }

        public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
        {
            base.OnEffectStart(target, data);
            cdFactor = CDFactor.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
            // AttackCd chooses the attack-speed factor; otherwise the role's skill cooldown factor
            // is changed.
            if (AttackCd)
            {
                (target as BattleRole).AtkSpeedFactor += cdFactor;
            }
            else
            {
                if ((target as BattleRole).BattleBehaviors[BattleRole.eBehaviorType.Skill] != null)
                {
                    (target as BattleRole).CdFactor += cdFactor;
                }
                else
                {
                    // A role with no Skill behavior gets no change. Zeroing the amount turns the
                    // unconditional subtraction in OnEffectEnd into a no-op.
                    cdFactor = 0;
                }
            }
        }

        public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
        {
            return Duration != 0;
        }

        public override void OnEffectEnd(BattleAvatar target, BattleRoleData data)
        {
            base.OnEffectEnd(target, data);
            if (AttackCd)
            {
                (target as BattleRole).AtkSpeedFactor -= cdFactor;
            }
            else
            {
                (target as BattleRole).CdFactor -= cdFactor;
            }
        }
    }
}
