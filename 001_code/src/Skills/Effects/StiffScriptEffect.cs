/*
 * Reads two interrupt flags from a script XML element and copies them onto new StiffEffect
 * instances. Unless a tag overrides them, ForceInterrupt stays false and BeenInterrupted stays
 * true.
 */
using System.Collections.Generic;

namespace BattleSystem
{
    public class Stiff : BattleEffectConfig.EffectConfigs
    {
        private bool forceInterrupt = false;
        private bool beenInterrupted = true;
        public Stiff(HashSet<string> assets) : base(assets) { }
        public bool ForceInterrupt { get { return forceInterrupt; } }
        public bool BeenInterrupted { get { return beenInterrupted; } }
        public override void FromScript_mono(object script, bool passive)
        {
            System.Security.SecurityElement mono = (System.Security.SecurityElement)script;
            System.Security.SecurityElement argObject = mono.SearchForChildByTag("脚本参数");
            foreach (System.Security.SecurityElement scriptObj in argObject.Children)
            {
                switch (scriptObj.Tag)
                {
                    case "强制中断":
                        // Only the exact, case-sensitive text true sets a flag. A value such as
                        // True or 1 yields false rather than an error.
                        forceInterrupt = Mono.Xml.MonoXmlUtils.ReadString(scriptObj, "value") == "true" ? true : false;
                        break;
                    case "硬直取消":
                        beenInterrupted = Mono.Xml.MonoXmlUtils.ReadString(scriptObj, "value") == "true" ? true : false;
                        break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            // Both flags are assigned in the initializer after the constructor runs, so they
            // override whatever StiffEffect sets for itself.
            return new StiffEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB)
            {
                BeenInterrupted = BeenInterrupted,
                ForceInterrupt = ForceInterrupt
            };
        }
    }
}
