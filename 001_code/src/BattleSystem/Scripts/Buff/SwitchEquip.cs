/*
 * Reads one equipment id string from the script's parameter element and puts it on each
 * SwitchEquipEffect it creates. If the script has no matching tag, EquipId stays null; if the tag
 * appears several times, the last one wins.
 */
using System.Collections.Generic;
using BattleSystem;
using Mono.Xml;
using System.Security;

namespace BattleSystem
{
    /// <summary>
    /// 替换当前装备
    /// </summary>
    public class SwitchEquip : BattleEffectConfig.EffectConfigs
    {
        public string EquipId { get; private set; }

        public SwitchEquip(HashSet<string> assets) : base(assets)
        {
        }

        public override void FromScript_mono(object script, bool passive)
        {
            var securityElement = (SecurityElement) script;
            var se = securityElement.SearchForChildByTag("脚本参数");

            foreach (SecurityElement child in se.Children)
            {
                switch (child.Tag)
                {
                    case "装备Id":
                        EquipId = child.ReadString("value");
                        break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv,
            ConfigurableBehavior skillDB)
        {
            // The id is taken at creation time, so later reassignment of this config's EquipId
            // does not reach effects already built.
            return new SwitchEquipEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB)
            {
                EquipId = EquipId
            };
        }
    }
}
