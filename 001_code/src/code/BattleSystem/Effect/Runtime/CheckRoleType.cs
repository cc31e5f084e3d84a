/*
 * Reads a role unit type and a list of effect configs from a script element and copies them onto
 * each CheckRoleTypeEffect that CreateInstance makes. The parsed values stay on this object, so
 * one parse serves every instance created afterwards.
 */
using System.Collections.Generic;
using System.Security;

namespace BattleSystem
{
    public class CheckRoleType : BattleEffectConfig.EffectConfigs
    {
        public BattleRoleDef.eRoleUnitType RoleType { get; private set; }
        public List<BattleEffectConfig> Effects
        {
            get { return _effects; }
        }
        private readonly List<BattleEffectConfig> _effects = new List<BattleEffectConfig>();

        public CheckRoleType(HashSet<string> assets) : base(assets)
        {
            // Enemy is the role type used when the script has no 角色类型 tag.
            RoleType = BattleRoleDef.eRoleUnitType.Enemy;
        }

        public override void FromScript_mono(object script, bool passive)
        {
            SecurityElement root = (System.Security.SecurityElement)script;
            SecurityElement parameter = root.SearchForChildByTag("脚本参数");
            // The root must contain a 脚本参数 child. Its children may come in any order, and tags
            // other than 指定ID and 角色类型 are skipped.
            foreach (SecurityElement child in parameter.Children)
            {
                switch (child.Tag)
                {
                case "指定ID":
                    foreach (SecurityElement idNode in child.Children) {
                        bool passiveLevel;
                        bool extraLevel;
                        uint id = Mono.Xml.MonoXmlUtils.ReadID(idNode, "id", out passiveLevel, out extraLevel);
                        // Configs are requested at level 0, with the passive flag set when either
                        // the node or the caller says passive. Nodes from several 指定ID tags are
                        // appended in the order met.
                        Effects.Add(ConfigManager.Instance.Get(ConfigManager.eConfigType.BattleEffectConfig, id, assets, 0, (passiveLevel || passive), true) as BattleEffectConfig);
                    }
                    break;
                case "角色类型":
                    // If 角色类型 appears more than once, the last tag read decides the role type.
                    RoleType = (BattleRoleDef.eRoleUnitType)Mono.Xml.MonoXmlUtils.ReadEnum(child, "value", typeof(BattleRoleDef.eRoleUnitType));
                    break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            CheckRoleTypeEffect instance = new CheckRoleTypeEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
            // Configs are shared by reference with the new instance.
            instance.Effects.AddRange(Effects);
            instance.RoleType = RoleType;
            return instance;
        }
    }
}
