/*
 * Loads one level-scaled factor from an effect script and merges it into each ExAtkEffect it
 * builds. It follows the same order as the other effect configs here: load first, then create
 * instances.
 */
using System.Collections.Generic;
using System.Security;

namespace BattleSystem
{
    public class ExAtk : BattleEffectConfig.EffectConfigs
    {
        public LevelVar<double> Factor { get; private set; }

        public ExAtk(HashSet<string> assets) : base(assets)
        {
            // Starts at zero so CreateInstance has a value to merge even when the script never
            // sets the factor.
            Factor = LevelVar<double>.ZERO;
        }

        public override void FromScript_mono(object script, bool passive)
        {
            SecurityElement root = (System.Security.SecurityElement)script;
            SecurityElement parameter = root.SearchForChildByTag("脚本参数");
            foreach (SecurityElement child in parameter.Children)
            {
                switch (child.Tag)
                {
                case "修改系数":
                    Factor = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(child, "value", passive);
                    break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            ExAtkEffect eff = new ExAtkEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
            // The effect's constructor-supplied factor is combined with the loaded one through
            // Add, and the returned value replaces it.
            eff.Factor = eff.Factor.Add(Factor);
            return eff;
        }
    }
}
