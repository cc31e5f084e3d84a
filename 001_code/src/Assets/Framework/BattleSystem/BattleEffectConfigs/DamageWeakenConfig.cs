/*
 * Reads a damage-reduction factor from the "减伤系数" child of the "脚本参数" element and adds it to each
 * new DamageWeakenEffect. The factor is a LevelVar<double>, so the instance gets one value per
 * skill level.
 */
using System.Collections.Generic;
using System.Security;
using Mono.Xml;


namespace BattleSystem
{
    public class DamageWeaken : BattleEffectConfig.EffectConfigs
    {

        /// <summary>
        /// 减伤系数
        /// </summary>
        public LevelVar<double> DamageFactor
        {
            get { return _damageFactor; }
        }

        /// <summary>
        /// Stays ZERO when the script has no "减伤系数" element.
        /// </summary>
        private LevelVar<double> _damageFactor = LevelVar<double>.ZERO;

        public DamageWeaken(HashSet<string> assets)
            : base(assets)
        {
        }

        public override void FromScript_mono(object script, bool passive)
        {
            var se = (SecurityElement)script;
            var parameter = se.SearchForChildByTag("脚本参数");
            foreach (SecurityElement ele in parameter.Children)
            {
                switch (ele.Tag)
                {
                    case "减伤系数":
                        // passive is passed through to the level reader. If there are several
                        // "减伤系数" elements, the last one wins.
                        _damageFactor = MonoXmlUtils.ReadDoubleLevel(ele, "value", passive);
                        break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            var inst = new DamageWeakenEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
            // The configured factor is added to the instance's starting factor rather than
            // replacing it, and the sum is assigned back.
            inst.DamageFactor = inst.DamageFactor.Add(DamageFactor);
            return inst;
        }
    }	
}
