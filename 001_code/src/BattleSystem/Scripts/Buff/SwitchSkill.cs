/*
 * Loads up to four replacement skill behavior configs and a level-inheritance flag from the
 * script's parameter element, then passes them to each SwitchSkillEffect it creates. Slots are
 * fixed by tag: 0 and 1 from "普通攻击", 2 from "技能攻击", 3 from "觉醒攻击". A tag the script omits leaves
 * its slot null. The same array object is handed to every instance, so all instances and this
 * config share the slots rather than copies.
 */
using System.Collections.Generic;
using System.Security;
using BattleSystem;
using Mono.Xml;

namespace BattleSystem
{
    public class SwitchSkill : BattleEffectConfig.EffectConfigs 
    {
        /// <summary>
        /// Slot 1 holds the same id as slot 0 fetched one level higher, or a copy of slot 0 when
        /// that lookup throws.
        /// </summary>
        private SkillBehaviorConfig[] newSkills = new SkillBehaviorConfig[4];
        private bool _useOriginalLevel = true;

        public bool UseOriginalLevel
        {
            get
            {
                return _useOriginalLevel;
            }
        }

        public SkillBehaviorConfig[] NewSkills
        {
            get
            {
                return newSkills;
            }
        }

        public SwitchSkill(HashSet<string> assets)
            : base(assets)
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
                    case "普通攻击":
                    {
                        // ex is passed as the level argument of ConfigManager.Get. With ex = 2,
                        // slot 0 is fetched at level 2 and slot 1 at level 3.
                        uint exId = child.ReadID("Id", out var otherAsset, out _);
                        uint exLv = child.ReadUint("ex");
                        NewSkills[0] = ConfigManager.Instance.Get(ConfigManager.eConfigType.SkillBehaviorConfig, exId,
                            assets, exLv, otherAsset ? true : passive, true) as SkillBehaviorConfig;
                        // Any exception from the next-level lookup is swallowed, and slot 1 falls
                        // back to the slot 0 config, so a skill without a higher level still fills
                        // both slots.
                        try
                        {
                            this.NewSkills[1] = ConfigManager.Instance.Get(ConfigManager.eConfigType.SkillBehaviorConfig, 
                                exId, assets, exLv + 1, otherAsset ? true : passive, true) as SkillBehaviorConfig;
                        }
                        // 兼容上，以防万一falshback不成功，就还是上一级
                        catch
                        {
                            // Assigning slot 0 here means slots 0 and 1 reference the same config
                            // object.
                            this.NewSkills[1] = NewSkills[0];
                        }
                        break;
                    }
                    case "技能攻击":
                    {
                        uint exId = child.ReadID("Id", out var otherAsset, out _);
                        uint exLv = child.ReadUint("ex");
                        NewSkills[2] = ConfigManager.Instance.Get(ConfigManager.eConfigType.SkillBehaviorConfig, exId, assets, exLv, otherAsset?true:passive,true) as SkillBehaviorConfig;
                        break;
                    }
                    case "觉醒攻击":
                    {
                        uint exId = child.ReadID("Id", out var otherAsset, out _);
                        uint exLv = child.ReadUint("ex");
                        NewSkills[3] = ConfigManager.Instance.Get(ConfigManager.eConfigType.SkillBehaviorConfig, exId, assets, exLv, otherAsset ? true : passive, true) as SkillBehaviorConfig;
                        break;
                    }
                    // Stays true when the tag is absent.
                    case "等级继承":
                        _useOriginalLevel = child.ReadBool("value");
                        break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv,
            ConfigurableBehavior skillDB)
        {
            return new SwitchSkillEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB)
            {
                NewSkills = NewSkills,
                UseOriginalLevel = _useOriginalLevel
            };
        }
    }
}
