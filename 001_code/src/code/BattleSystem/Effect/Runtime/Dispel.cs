/*
 * Reads a dispel mask from an effect script and copies it into each DispelEffect built from this
 * config, assigning the mask rather than merging it.
 */
using System.Collections.Generic;
using System.Security;

namespace BattleSystem
{
    public class Dispel : BattleEffectConfig.EffectConfigs
    {
        /// <summary>
        /// A bit mask stored as one uint. It is zero, with no bits set, until FromScript_mono reads
        /// the matching tag.
        /// </summary>
        public uint DispelMask { get; private set; }

        public Dispel(HashSet<string> assets) : base(assets)
        {
        }

        public override void FromScript_mono(object script, bool passive)
        {
            SecurityElement root = (System.Security.SecurityElement)script;
            SecurityElement parameter = root.SearchForChildByTag("脚本参数");  
            foreach (SecurityElement child in parameter.Children)
            {
                switch (child.Tag)
                {
                case "驱散标记":
                    // ReadIntMask turns the value attribute into mask bits. The passive flag is
                    // not used here, so the mask does not vary by level.
                    DispelMask = Mono.Xml.MonoXmlUtils.ReadIntMask(child, "value");
                    break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            return new DispelEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB)
            {
                DispelMask = DispelMask,
            };
        }
    }
}
