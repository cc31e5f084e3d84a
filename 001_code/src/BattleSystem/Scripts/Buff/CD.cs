/*
 * Reads a cooldown factor and an in-cooldown flag from the script's parameter element and copies
 * them onto each CDEffect it creates. FromScript_mono must run before CreateInstance, or the
 * factor stays at LevelVar ZERO and the flag stays false.
 */
using System.Collections.Generic;
using System.Security;
using BattleSystem;
using Mono.Xml;

namespace BattleSystem
{
    public class CD : BattleEffectConfig.EffectConfigs
    {
        private LevelVar<double> _cdFactor = LevelVar<double>.ZERO;
        private bool _inCd = false;

        public LevelVar<double> CdFactor
        {
            get
            {
                return _cdFactor;
            }
        }

        public bool InCD
        {
            get
            {
                return _inCd;
            }
        }

        public CD(HashSet<string> assets)
            : base(assets)
        {
            
        }

        public override void FromScript_mono(object script, bool passive)
        {
            var securityElement = (SecurityElement) script;
            // Only children of this parameter element are read. Unknown tags are ignored, and a
            // repeated tag overwrites the earlier value.
            var se = securityElement.SearchForChildByTag("脚本参数");

            foreach (SecurityElement child in se.Children)
            {
                switch (child.Tag)
                {
                    case "增减系数":
                        // The passive flag is forwarded so the factor is read as a level-dependent
                        // value.
                        _cdFactor = child.ReadDoubleLevel("value", passive);
                        break;
                    case "是否超过冷却":
                        _inCd = child.ReadBool("value");
                        break;

                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv,
            ConfigurableBehavior skillDB)
        {
            var instance = new CDEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);


                // The configured factor is added to whatever CDFactor the new effect starts with
                // instead of replacing it, while InCD is simply overwritten.
                instance.CDFactor = instance.CDFactor.Add(CdFactor);
                instance.InCD = InCD;
            return instance;
        }
    }
}
