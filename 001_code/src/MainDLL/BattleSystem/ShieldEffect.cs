/*
 * Gives the target a shield that lasts while its remaining amount or hit count holds out. Start
 * resolves the fixed amount, the caster-property factor and the count for the current levels. It
 * then registers the shield in the target's shield list and raises ShieldAdd, and end removes it
 * and raises ShieldRemove. RealShield and RealCount hold the remaining amount and count; they are
 * set at start and this class never lowers them.
 */
using System.Collections.Generic;

namespace BattleSystem
{
    //shield effect
    public class ShieldEffect : ConfigurableEffect
    {
        public double sumShield = 0;
        public LevelVar<double> FixShield = LevelVar<double>.ZERO;
        public BattleRoleDef.eRoleProp extraProp = BattleRoleDef.eRoleProp.Null;
        public LevelVar<double> ExtraPropFactor = LevelVar<double>.ZERO;
        public LevelVar<uint> AllCount = LevelVar<uint>.ZERO;

        private double fixShield;
        private double extraPropFactor;
        private uint allCount;


        public uint RealCount = 0;
        public double RealShield = 0;

        public ShieldEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config,
            ConfigurableBehavior skillDB) : base(id,
            level, passiveLevel, extraLv, config, skillDB)
        {
        }

        public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
        {
            base.OnEffectStart(target, data);

            this.fixShield = this.FixShield.Get(this.Level, this.PassiveLevel, this.ExtraEffectLevel, this.caster.Data.FuseSkill);
            this.extraPropFactor = this.ExtraPropFactor.Get(this.Level, this.PassiveLevel, this.ExtraEffectLevel, this.caster.Data.FuseSkill);
            this.allCount = this.AllCount.Get(this.Level, this.PassiveLevel, this.ExtraEffectLevel, this.caster.Data.FuseSkill);

            // The amount is the fixed value plus, when extraProp is set, the caster's property
            // times the factor: fixed 100 plus property 500 at factor 0.2 gives 200. The result is
            // added into sumShield rather than assigned.
            this.sumShield +=
                this.fixShield +
                (this.extraProp != BattleRoleDef.eRoleProp.Null ? this.caster.Data[this.extraProp] * this.extraPropFactor : 0);

            this.RealCount = this.allCount;
            this.RealShield = this.sumShield;

            (target as BattleRole).Shields().Add(this);

            target.DispatchEvent(BattleDef.eEvent.ShieldAdd, target, this);
        }

        public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
        {
            // A count of 0 means only the amount limits the shield, and a total of 0 means only
            // the count does; otherwise both must remain. A Duration of 0 ends the shield in every
            // case.
            if (this.allCount == 0)
                return this.Duration != 0 && this.RealShield > 0;
            else if (this.sumShield == 0)
                return this.Duration != 0 && this.RealCount != 0;
            else
                return this.Duration != 0 && this.RealShield > 0 && this.RealCount != 0;
        }

        public override void OnEffectEnd(BattleAvatar target, BattleRoleData data)
        {
            (target as BattleRole).Shields().Remove(this);
            target.DispatchEvent(BattleDef.eEvent.ShieldRemove, target, this);
        }
    }
}
