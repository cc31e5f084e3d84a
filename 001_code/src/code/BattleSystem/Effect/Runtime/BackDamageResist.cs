/*
 * Loads two level-scaled rates from an effect script and passes them to each
 * BackDamageResistEffect it creates. Both start as LevelVar<double>.ZERO in the constructor.
 * FromScript_mono replaces whichever ones the script names, and CreateInstance merges them into
 * the new effect.
 */
using System.Collections.Generic;
using System.Security;


namespace BattleSystem
{
    public class BackDamageResist : BattleEffectConfig.EffectConfigs
    {
        public LevelVar<double> HpRate { get; private set; }
        public LevelVar<double> ResistRate { get; private set; }

        public BackDamageResist(HashSet<string> assets) : base(assets)
        {
            HpRate = LevelVar<double>.ZERO;
            ResistRate = LevelVar<double>.ZERO;
        }

        /// <summary>
        /// Each matching child's value attribute is read with the passive flag. Unrecognised tags
        /// are skipped, and a later duplicate tag replaces an earlier one.
        /// </summary>
        public override void FromScript_mono(object script, bool passive)
        {
            SecurityElement root = (System.Security.SecurityElement)script;
            SecurityElement parameter = root.SearchForChildByTag("脚本参数");
            foreach (SecurityElement child in parameter.Children)
            {
                switch (child.Tag)
                {
                case "生命值百分比":
                    HpRate = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(child, "value", passive);
                    break;
                case "反伤抵抗":
                    ResistRate = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(child, "value", passive);
                    break;
                }
            }
        }


        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            BackDamageResistEffect eff = new BackDamageResistEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
            // Add merges each configured rate with the effect's own starting value, and the
            // returned object is stored back on the effect.
            eff.HpRateL = eff.HpRateL.Add(HpRate);
            eff.ResistRateL = eff.ResistRateL.Add(ResistRate);

            return eff;
        }
    }
}
