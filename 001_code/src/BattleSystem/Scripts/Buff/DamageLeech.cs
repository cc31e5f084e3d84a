/*
 * Extends the damage config with a heal factor for a leech variant. FromScript_mono lets the base
 * parse everything first, then walks the same "脚本参数" children a second time, picking out only
 * "治疗系数". CreateInstance builds a DamageLeechEffect and adds the heal factor to it.
 */
using System.Collections.Generic;
using System.Security;
namespace BattleSystem
{
    public class DamageLeech : Damage
    {
        /// <summary>
        /// Constant 0 until "治疗系数" supplies its factor attribute.
        /// </summary>
        private LevelVar<double> _healFactor = new ConstantLevelVar<double>(0);

        public DamageLeech(HashSet<string> assets)
            : base(assets)
        {

        }

        public override void FromScript_mono(System.Object script, bool passive)
        {
            base.FromScript_mono(script, passive);
            SecurityElement element = (SecurityElement)script;
            SecurityElement parmElement = element.SearchForChildByTag("脚本参数");
            foreach (SecurityElement type in parmElement.Children)
            {
                switch (type.Tag)
                {
                    case "治疗系数":
                        {
                            _healFactor = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(type, "factor", passive);
                        }
                        break;
                }
            }

        }

        /// <summary>
        /// Copies only a subset of the base fields. RageFactor, DamageAddFactor, DamagePosFactor,
        /// the "人数加成" values and MoreCritFactor, though parsed by the base, are not carried onto
        /// this instance.
        /// </summary>
        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            var inst = new DamageLeechEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);

            inst.AtkType = this.AtkType;
            inst.AtkFactor = inst.AtkFactor.Add(this.AtkFactor);
            inst.FixDamage = inst.FixDamage.Add(this.FixDamage);
            inst.TargetArmorRate = inst.TargetArmorRate.Add(this.TargetArmorRate);

            inst.ExtraProp = this.ExtraProp;
            inst.ExtraPropFactor = inst.ExtraPropFactor.Add(this.ExtraPropFactor);
            inst.IgnorMask = this.IgnorMask;
            inst.IgnoreDef = this.IgnoreDef;

            inst.Pros.AddRange(Extra);
            inst.BlockEffects.AddRange(BlockEffects);
            inst.CritEffects.AddRange(CritEffects);
            inst.ForceCrit = ForceCrit;
            inst.MaxHpFactor = inst.MaxHpFactor.Add(this.MaxHpFactor);

            inst.HealFactor = inst.HealFactor.Add(_healFactor);
            inst.RageLess = this.RageLess;

            return inst;
        }
    }
}
