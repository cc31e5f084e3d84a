/*
 * Parses the floating force, a level-dependent value, from the config script and applies it to
 * each FloatingEffect it creates.
 */
using System.Collections.Generic;
namespace BattleSystem
{
    public class Floating : BattleEffectConfig.EffectConfigs
    {
        /// <summary>
        /// Starts at LevelVar ZERO, so a script without a 浮空力 element leaves the force at zero. If
        /// the element repeats, the last one wins.
        /// </summary>
        private LevelVar<double> _force = LevelVar<double>.ZERO;
        public LevelVar<double> Force { get { return _force; } }

        public Floating(HashSet<string> assets) : base(assets) { }
        public override void FromScript_mono(object script, bool passive)
        {
            System.Security.SecurityElement mono = (System.Security.SecurityElement)script;
            System.Security.SecurityElement argObject = mono.SearchForChildByTag("脚本参数");
            foreach (System.Security.SecurityElement scriptObj in argObject.Children)
            {
                switch (scriptObj.Tag)
                {
                    case "浮空力":
                        _force = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(scriptObj, "value", passive);
                        break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            FloatingEffect newEffect = new FloatingEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
            // Add returns a combined value that is stored back. The configured force is therefore
            // merged with whatever ForceL the new effect was built with, not put in its place.
            newEffect.ForceL = newEffect.ForceL.Add(Force);
            return newEffect;
        }

    }
}
