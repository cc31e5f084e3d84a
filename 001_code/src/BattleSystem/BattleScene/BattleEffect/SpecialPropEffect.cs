/*
 * Raises one special property of the carrier by a fixed amount and a factor for the effect's
 * lifetime, and takes both back when the effect ends. On end it may also set a factor value for
 * that property.
 */
namespace BattleSystem
{

    public class SpecialPropEffect : ConfigurableEffect
    {
        public LevelVar<double> SpecialFixed = LevelVar<double>.ZERO;
        public LevelVar<double> SpecialFactor = LevelVar<double>.ZERO;
        public BattleRoleDef.SpecialProp Prop = BattleRoleDef.SpecialProp.None;
        public LevelVar<double> SpecialFactorValue = LevelVar<double>.ZERO;

        /// <summary>
        /// Values resolved at start are kept so that OnEffectEnd subtracts exactly what was added,
        /// even if levels change in the meantime.
        /// </summary>
        private double specialFixed;
        private double specialFactor;
        private double specialFactorValue;

        public SpecialPropEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB)
            : base(id, level, passiveLevel, extraLv, config, skillDB)
        {

        }

        public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
        {
            base.OnEffectStart(target, data);
            this.specialFixed = this.SpecialFixed.Get(this.Level, this.PassiveLevel, this.ExtraEffectLevel, caster.Data.FuseSkill);
            this.specialFactor = this.SpecialFactor.Get(this.Level, this.PassiveLevel, this.ExtraEffectLevel, caster.Data.FuseSkill);
            this.specialFactorValue = this.SpecialFactorValue.Get(this.Level, this.PassiveLevel, this.ExtraEffectLevel, caster.Data.FuseSkill);
            target.Data.ModifySpecialProps((int)this.Prop, this.specialFixed);
            // The second call passes true, which keeps the factor amount apart from the fixed one.
            // For example, fixed 50 and factor 0.1 are added here and removed as -50 and -0.1 at
            // end.
            target.Data.ModifySpecialProps((int)this.Prop, this.specialFactor, true);
        }

        public override void OnEffectEnd(BattleAvatar target, BattleRoleData data)
        {
            base.OnEffectEnd(target, data);
            target.Data.ModifySpecialProps((int)this.Prop, -this.specialFixed);
            target.Data.ModifySpecialProps((int)this.Prop, -this.specialFactor, true);
            // SpecialFactorValue is applied only when the effect ends, and only if it is non-zero;
            // nothing here reverses it.
            if (specialFactorValue != 0)
            {
                target.Data.SetSpecialPropsFactor((int)this.Prop, this.specialFactorValue);
            }
        }
    }
}
