/*
 * Parses an r, g, b colour from the 颜色 element and uses it to override the matching channels of
 * each ScreenFlickerEffect it creates.
 */
using System.Collections.Generic;

namespace BattleSystem
{
    class ScreenFlicker : BattleEffectConfig.EffectConfigs
    {
        /// <summary>
        /// All three start at 0 and are set together by one 颜色 element. A later 颜色 element replaces
        /// all three.
        /// </summary>
        private double _r;
        private double _g;
        private double _b;

        public double R { get { return _r; } }
        public double G { get { return _g; } }
        public double B { get { return _b; } }

        public ScreenFlicker(HashSet<string> assets) : base(assets) { }
        public override void FromScript_mono(object script, bool passive)
        {
            System.Security.SecurityElement mono = (System.Security.SecurityElement)script;
            System.Security.SecurityElement argObject = mono.SearchForChildByTag("脚本参数");
            foreach (System.Security.SecurityElement scriptObj in argObject.Children)
            {
                switch (scriptObj.Tag)
                {
                    case "颜色":
                        {
                            _r = Mono.Xml.MonoXmlUtils.ReadDouble(scriptObj, "r");
                            _g = Mono.Xml.MonoXmlUtils.ReadDouble(scriptObj, "g");
                            _b = Mono.Xml.MonoXmlUtils.ReadDouble(scriptObj, "b");

                        }
                        break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            ScreenFlickerEffect newEffect = new ScreenFlickerEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
            // A channel of 0 means "not configured" and keeps the effect's own value. For example,
            // r=0.8, g=0, b=0 changes only r. As a result, the script cannot force a channel to 0.
            newEffect.r = R == 0 ? newEffect.r : R;
            newEffect.g = G == 0 ? newEffect.g : G;
            newEffect.b = B == 0 ? newEffect.b : B;
            return newEffect;
        }

    }
}
