/*
 * Reads a plain size factor from the config script and sets it as scaleFactor on each ScaleEffect
 * it creates.
 */
using System.Collections.Generic;


namespace BattleSystem
{
    public class Scale : BattleEffectConfig.EffectConfigs
    {
        /// <summary>
        /// Defaults to 1 when no 大小系数 element is present. It is read with ReadDouble, not as a
        /// level variable, so it does not change with skill level or the passive flag. If the
        /// element repeats, the last one wins.
        /// </summary>
        private double factor = 1;
        public double Factor { get { return factor; } }

        public Scale(HashSet<string> assets) : base(assets) { }
        public override void FromScript_mono(object script, bool passive)
        {
            System.Security.SecurityElement mono = (System.Security.SecurityElement)script;
            System.Security.SecurityElement argObject = mono.SearchForChildByTag("脚本参数");
            foreach (System.Security.SecurityElement scriptObj in argObject.Children)
            {
                switch (scriptObj.Tag)
                {
                    case "大小系数":
                        factor = Mono.Xml.MonoXmlUtils.ReadDouble(scriptObj, "value");
                        break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            return new ScaleEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB) { scaleFactor = factor };
        }

    }
}
