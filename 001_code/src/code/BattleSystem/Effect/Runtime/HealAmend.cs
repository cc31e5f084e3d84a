/*
 * Reads a level-scaled healing factor from an effect script and merges it into each
 * HealAmendEffect it creates.
 */
using System.Collections.Generic;
using System.Security;
using Mono.Xml;

namespace BattleSystem
{
    public class HealAmend : BattleEffectConfig.EffectConfigs
    {
        public LevelVar<double> HealFactor { get; private set; }

        public HealAmend(HashSet<string> assets)
            : base(assets)
        {
            // Unlike the other configs here, the default is a ConstantLevelVar holding 1 rather
            // than zero. When the script lacks the tag, that constant 1 is what CreateInstance
            // passes to Add.
            HealFactor = new ConstantLevelVar<double>(1);
        }

        public override void FromScript_mono(object script, bool passive)
        {
            System.Security.SecurityElement root = (System.Security.SecurityElement)script;
            System.Security.SecurityElement parameter = root.SearchForChildByTag("脚本参数");
            foreach (System.Security.SecurityElement child in parameter.Children)
            {
                switch (child.Tag) {
                case "治疗系数":
                    HealFactor = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(child, "value", passive);
                    break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            HealAmendEffect eff = new HealAmendEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
            // The result of Add replaces the effect's own factor. With the default, this combines
            // the effect's starting value with the constant 1.
            eff.HealFactor = eff.HealFactor.Add(HealFactor);
            return eff;
        }
    }
}
