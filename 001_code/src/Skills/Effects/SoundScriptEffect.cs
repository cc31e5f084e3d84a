/*
 * Reads a delay and a sound path from a script XML element and builds SoundEffect instances that
 * carry them. FromScript_mono must run before CreateInstance, otherwise the effect gets a zero
 * delay and a null path.
 */
using System.Collections.Generic;

namespace BattleSystem
{
    public class Sound : BattleEffectConfig.EffectConfigs
    {
        private double _delayTime = 0;
        private string _soundPath;

        public double DelayTime { get { return _delayTime; } }
        public string SoundPath { get { return _soundPath; } }

        public Sound(HashSet<string> assets) : base(assets) { }
        public override void FromScript_mono(object script, bool passive)
        {
            System.Security.SecurityElement mono = (System.Security.SecurityElement)script;
            System.Security.SecurityElement argObject = mono.SearchForChildByTag("脚本参数");
            foreach (System.Security.SecurityElement scriptObj in argObject.Children)
            {
                // Only the two known tags are read and others are ignored. A repeated tag keeps
                // its last value.
                switch (scriptObj.Tag)
                {
                    case "延迟时间":
                        _delayTime = Mono.Xml.MonoXmlUtils.ReadDouble(scriptObj, "value");
                        break;
                    case "声音路径":
                        _soundPath = Mono.Xml.MonoXmlUtils.ReadString(scriptObj, "value");
                        break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            // The delay is handed over as the effect's Duration, set in the initializer after the
            // constructor runs.
            return new SoundEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB) { Duration = DelayTime, SoundPath = SoundPath };
        }

    }
}
