/*
 * Holds the settings for an aura effect and turns them into HaloEffect instances. FromScript_mono
 * fills target filters (status, sex, attack type, position, relation, ignored unit types and a
 * role-id set), a level-dependent radius and the list of applied effect configs. CreateInstance
 * copies them to the instance, resolving the radius at creation time. FromScript_mono has to run
 * first, or the constructor defaults are copied.
 */
using System.Collections.Generic;
using System.Security;

namespace BattleSystem
{
    /// <summary>
    /// Halo
    /// 光环（目前适用于战斗开始立刻施加，不能带ModifierMgr的效果）
    /// </summary>
    public class Halo : BattleEffectConfig.EffectConfigs
    {
        /// <summary>
        /// 状态条件
        /// </summary>
        public uint StatusMask { get; protected set; }

        /// <summary>
        /// 性别条件
        /// </summary>
        public uint SexMask { get; protected set; }

        /// <summary>
        /// 攻击类型条件
        /// </summary>
        public uint AtkMask { get; protected set; }


        /// <summary>
        /// 站位条件
        /// </summary>
        public uint PosMask { get; protected set; }

        /// <summary>
        /// 无视掩码
        /// </summary>
        public uint IgnorType { get; protected set; }

        /// <summary>
        /// 光环效果范围
        /// </summary>
        public LevelVar<double> Radius { get; protected set; }

        /// <summary>
        /// 阵营类型
        /// </summary>
        public BattleRoleDef.eRoleRelationType RelationType { get; protected set; }

        /// <summary>
        /// 作用的BE
        /// </summary>
        public List<BattleEffectConfig> Effects { get; protected set; }

        /// <summary>
        /// 作用的角色
        /// </summary>
        public HashSet<int> ConditionRoleId { get; protected set; }

        /// <summary>
        /// Sex, attack-type and position masks start with all bits set, while the status and ignore
        /// masks start at zero and the relation starts at All; these are the values an instance
        /// receives when the script omits an element.
        /// </summary>
        public Halo(HashSet<string> assets) : base(assets)
        {
            StatusMask = 0;
            SexMask = 0xFFFFFFFF;
            AtkMask = 0xFFFFFFFF;
            PosMask = 0xFFFFFFFF;
            Radius = LevelVar<double>.ZERO;
            RelationType = BattleRoleDef.eRoleRelationType.All;
            Effects = new List<BattleEffectConfig>();
            ConditionRoleId = new HashSet<int>();
            IgnorType = 0;
        }

        #region Get

        public override void FromScript_mono(object script, bool passive)
        {
            SecurityElement xml = (SecurityElement)script;
            SecurityElement child = xml.SearchForChildByTag("脚本参数");

            // Later elements overwrite scalar settings; the effect list and the role-id set only
            // grow.
            foreach (SecurityElement item in child.Children)
            {
                switch (item.Tag)
                {
                    // Each child id loads a config, with the element's passive flag ORed with the
                    // caller's.
                    case "光环效果"://光环效果
                        foreach (SecurityElement key in item.Children)
                        {
                            bool passiveLevel, extraLevel;
                            uint id =
                                Mono.Xml.MonoXmlUtils.ReadID(key, "id", out passiveLevel, out extraLevel);
                            Effects.Add(ConfigManager.Instance.Get(ConfigManager.eConfigType.BattleEffectConfig, id,
                                assets, 0, passiveLevel || passive, true) as BattleEffectConfig);
                        }
                        break;
                    // Each child's id is read as an int into a set, so repeated ids collapse to
                    // one entry.
                    case "角色限制": //角色限制
                        foreach (SecurityElement key in item.Children)
                        {
                            int id = Mono.Xml.MonoXmlUtils.ReadInt(key, "id");
                            ConditionRoleId.Add(id);
                        }
                        break;
                    case "指定状态"://指定状态
                        StatusMask = Mono.Xml.MonoXmlUtils.ReadEnumMask(item, "value",
                            typeof(BattleRole.eRoleStatus));
                        break;
                    case "指定性别"://指定性别
                        SexMask = Mono.Xml.MonoXmlUtils.ReadEnumMask(item, "value",
                                        typeof(BattleRoleDef.eRoleSexType));
                        break;
                    case "攻击类型"://攻击类型
                        AtkMask = Mono.Xml.MonoXmlUtils.ReadEnumMask(item, "value",
                            typeof(BattleRoleDef.eRoleAtkType));
                        break;
                    case "站位限定"://站位限定
                        PosMask = Mono.Xml.MonoXmlUtils.ReadEnumMask(item, "value",
                            typeof(BattleRoleDef.eRolePosType));
                        break;
                    case "阵营类型"://阵营类型
                        RelationType =
                            (BattleRoleDef.eRoleRelationType)
                                Mono.Xml.MonoXmlUtils.ReadEnum(item, "value",
                                typeof(BattleRoleDef.eRoleRelationType));
                        break;
                    // The radius is kept per level here and resolved once in CreateInstance.
                    case "影响半径"://影响半径
                        Radius = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(item, "value", passive);
                        break;
                    // Ignore types are a bitmask over role unit types, not a single value.
                    case "无视类型"://无视类型
                        IgnorType = Mono.Xml.MonoXmlUtils.ReadEnumMask(item, "value",
                            typeof(BattleRoleDef.eRoleUnitType));
                        break;
                }
            }
        }

        #endregion

        #region Create

        /// <summary>
        /// 创建演出实例
        /// </summary>
        /// <param name="effect"> 本Effect的Config</param>
        /// <param name="level">等级</param>
        /// <returns> HaloEffect实例, 作为object</returns>
        public override object CreateInstance(
            BattleEffectConfig effect,
            uint level, uint passiveLevel, uint extraLv,
            ConfigurableBehavior skillDB)
        {
            // Radius.Get takes only the skill level, unlike the other effects here, which also
            // pass passive, extra and fuse levels at start.
            HaloEffect halo = new HaloEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB)
            {
                StatusMask = StatusMask,
                RelationType = RelationType,
                SexMask = SexMask,
                PosMask = PosMask,
                AtkMask = AtkMask,
                Radius = Radius.Get(level),
                ConditionRoleId = ConditionRoleId,
            };
            halo.IgnorType = IgnorType;
            // The effect configs are appended to the instance's own list, keeping the script
            // order.
            halo.Effects.AddRange(Effects);
            return halo;
        }

        #endregion
    }
}
