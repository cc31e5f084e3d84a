/*
 * Parses an x, y, z direction from the 方向 element and uses it to override the matching components
 * of each ShakeScreenEffect it creates.
 */
using System.Collections.Generic;

namespace BattleSystem
{
    public class ShakeScreen : BattleEffectConfig.EffectConfigs
    {
        /// <summary>
        /// All three start at 0 and are set together by one 方向 element. A later 方向 element replaces
        /// all three.
        /// </summary>
        private double _x;
        private double _y;
        private double _z;

        public double X { get { return _x; } }
        public double Y { get { return _y; } }
        public double Z { get { return _z; } }

        public ShakeScreen(HashSet<string> assets) : base(assets) { }
        public override void FromScript_mono(object script, bool passive)
        {
            System.Security.SecurityElement mono = (System.Security.SecurityElement)script;
            System.Security.SecurityElement argObject = mono.SearchForChildByTag("脚本参数");
            foreach (System.Security.SecurityElement scriptObj in argObject.Children)
            {
                switch (scriptObj.Tag)
                {
                    case "方向":
                        {
                            _x = Mono.Xml.MonoXmlUtils.ReadDouble(scriptObj, "x");
                            _y = Mono.Xml.MonoXmlUtils.ReadDouble(scriptObj, "y");
                            _z = Mono.Xml.MonoXmlUtils.ReadDouble(scriptObj, "z");

                        }
                        break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            ShakeScreenEffect newEffect = new ShakeScreenEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
            // A component of 0 means "not configured" and keeps the effect's own value. For
            // example, x=0, y=0.3, z=0 changes only y. As a result, the script cannot force a
            // component to 0.
            newEffect.x = X == 0 ? newEffect.x : X;
            newEffect.y = Y == 0 ? newEffect.y : Y;
            newEffect.z = Z == 0 ? newEffect.z : Z;
            return newEffect;
        }

    }
}
