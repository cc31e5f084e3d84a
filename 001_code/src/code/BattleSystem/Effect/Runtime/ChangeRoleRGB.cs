/*
 * Collects an id, a colour and a strength from an effect script and copies them into each
 * ChangeRoleRGBEffect it makes. FromScript_mono fills the properties, then CreateInstance passes
 * them on unchanged, with no level scaling.
 */
using System.Collections.Generic;
using System.Security;

namespace BattleSystem
{
    public class ChangeRoleRGB : BattleEffectConfig.EffectConfigs
    {
        public uint TestingId { get; private set; }
        /// <summary>
        /// These default to zero when their tag is missing, since the constructor does not set
        /// them.
        /// </summary>
        public double R { get; private set; }
        public double G { get; private set; }
        public double B { get; private set; }
        public double Strength { get; private set; }
        public ChangeRoleRGB(HashSet<string> assets) : base(assets)
        {
        }

        /// <summary>
        /// Only plain reads are used here and the passive flag is never consulted, so none of these
        /// values vary by level.
        /// </summary>
        public override void FromScript_mono(object script, bool passive)
        {
            SecurityElement root = (System.Security.SecurityElement)script;
            SecurityElement parameter = root.SearchForChildByTag("脚本参数");
            foreach (SecurityElement child in parameter.Children)
            {
                switch (child.Tag)
                {
                case "指定Id":
                    TestingId = Mono.Xml.MonoXmlUtils.ReadUint(child, "value");
                    break;
                // One element carries all three channels as separate r, g and b attributes rather
                // than a single value attribute.
                case "颜色":
                    R = Mono.Xml.MonoXmlUtils.ReadDouble(child, "r");
                    G = Mono.Xml.MonoXmlUtils.ReadDouble(child, "g");
                    B = Mono.Xml.MonoXmlUtils.ReadDouble(child, "b");
                    break;
                case "强度":
                    Strength = Mono.Xml.MonoXmlUtils.ReadDouble(child, "value");
                    break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            return new ChangeRoleRGBEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB)
            {
                R = R,
                G = G,
                B = B,
                TestingId = TestingId,
                Strength = Strength,
            };
        }
    }
}
