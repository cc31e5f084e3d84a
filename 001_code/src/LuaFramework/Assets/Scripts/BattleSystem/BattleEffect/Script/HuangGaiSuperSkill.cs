/*
 * Holds the numbers for one damage skill and copies them into a HuangGaiSuperSkillEffect.
 * FromScript_mono reads the attack type, attack and fixed-damage factors, a property-based bonus,
 * a bitmask of skipped hit checks, an HP-to-attack factor and a target armor rate. CreateInstance
 * copies the plain values and adds the LevelVar values onto the instance's own starting values.
 * Without a script, the skill stays physical, with zero factors, an armor rate of 1 and only dodge
 * ignored.
 */
using System.Collections.Generic;
using System.Security;

namespace BattleSystem
{
    /// <summary>
    /// HuangGaiSuperSkill
    /// 魅?必杀
    /// </summary>
    internal class HuangGaiSuperSkill : BattleEffectConfig.EffectConfigs
    {
        /// <summary>
        /// 私有，在数值计算的时候有用的参考：伤害转换系数（把生命转化为加的攻击力，也可以减掉最大生命恢复）
        /// </summary>
        private LevelVar<double> _hpToAtk = LevelVar<double>.ZERO;

        /// <summary>
        /// 私有，在数值计算的时候有用的参考：伤害转换系数（把生命转化为加的攻击力，也可以减掉最大生命恢复）
        /// </summary>
        public LevelVar<double> HpToAtk
        {
            get
            {
                return _hpToAtk;
            }
        }

        /// <summary>
        /// 私有，在数值计算的时候有用的参考：物理伤害还是魔法伤害
        /// </summary>
        private BattleRoleDef.eRoleAtkType _atkType = BattleRoleDef.eRoleAtkType.Physical;

        /// <summary>
        /// 公有，在数值计算的时候有用的参考：物理伤害还是魔法伤害
        /// </summary>
        public BattleRoleDef.eRoleAtkType AtkType
        {
            get { return _atkType; }
        }

        /// <summary>
        /// 私有，在数值计算的时候有用的参考：物攻系数（或者魔攻系数，用伤害类型判断物理魔法），HP降低系数、锐气、加速
        /// </summary>
        private LevelVar<double> _atkFactor = LevelVar<double>.ZERO;

        /// <summary>
        /// 公有，在数值计算的时候有用的参考：物攻系数（或者魔攻系数，用伤害类型判断物理魔法），HP降低系数、锐气、加速
        /// </summary>
        public LevelVar<double> AtkFactor
        {
            get
            {
                return _atkFactor;
            }
        }

        /// <summary>
        /// 私有，在数值计算的时候有用的参考：固定HP降低数值，固定锐气增减，固定加速
        /// </summary>
        private LevelVar<double> _fixDamage = LevelVar<double>.ZERO;

        /// <summary>
        /// 公有，在数值计算的时候有用的参考：固定HP降低数值，固定锐气增减，固定加速
        /// </summary>
        public LevelVar<double> FixDamage
        {
            get
            {
                return _fixDamage;
            }
        }

        /// <summary>
        /// 私有，在数值计算的时候有用的参考：目标护甲穿透系数，小于1的系数，如果小于0，视为0，如果大于1视为1
        /// </summary>
        private LevelVar<double> _targetArmorRate = new ConstantLevelVar<double>(1f);

        /// <summary>
        /// 公有，在数值计算的时候有用的参考：目标护甲穿透系数
        /// </summary>
        public LevelVar<double> TargetArmorRate
        {
            get
            {
                return _targetArmorRate;
            }
        }

        /// <summary>
        /// 私有，在数值计算的时候有用的参考：属性加成比例，技能伤害等于攻击者属性的加成系数（属性需要用属性类型枚举。需要注意的是具体属性类型影响不同的角色属性）
        /// </summary>
        private BattleRoleDef.eRoleProp _extraProp = BattleRoleDef.eRoleProp.Null;

        /// <summary>
        /// 公有，在数值计算的时候有用的参考：属性加成比例，技能伤害等于攻击者属性的加成系数（属性需要用属性类型枚举。需要注意的是具体属性类型影响不同的角色属性）
        /// </summary>
        public BattleRoleDef.eRoleProp ExtraProp
        {
            get
            {
                return _extraProp;
            }
        }
        /// <summary>
        /// 属性加成比例，技能伤害等于攻击者属性的加成系数（属性需要用属性类型枚举。需要注意的是具体属性类型影响不同的角色属性）
        /// </summary>
        private LevelVar<double> _extraPropFactor = LevelVar<double>.ZERO;

        /// <summary>
        /// 属性加成比例，技能伤害等于攻击者属性的加成系数（属性需要用属性类型枚举。需要注意的是具体属性类型影响不同的角色属性）
        /// </summary>
        public LevelVar<double> ExtraPropFactor
        {
            get
            {
                return _extraPropFactor;
            }
        }

        /// <summary>
        /// 私有，在数值计算的时候有用的参考：是否忽略伤害判定，一个mask，0x01为忽略闪避，0x02是忽略暴击，0x04是忽略格挡，0x8000是忽略防御，忽略的置1，非忽略的置0
        /// </summary>
        private uint _ignorMask = (uint)IgnorMasks.Dodge;

        /// <summary>
        /// 公有，在数值计算的时候有用的参考：是否忽略伤害判定，一个mask，0x01为忽略闪避，0x02是忽略暴击，0x04是忽略格挡，0x8000是忽略防御，忽略的置1，非忽略的置0
        /// </summary>
        public uint IgnorMask
        {
            get { return _ignorMask; }
        }

        /// <summary>
        /// 是否忽略防御
        /// </summary>
        private bool _ignoreDef = false;

        /// <summary>
        /// 是否忽略防御
        /// </summary>
        public bool IgnoreDef
        {
            get { return _ignoreDef; }
        }

        /// <summary>
        /// All defaults come from the field initializers, so the constructor only forwards the
        /// asset set.
        /// </summary>
        public HuangGaiSuperSkill(HashSet<string> assets) : base(assets) { }

        /// <summary>
        /// 从配置读取数据，该方法是里氏替换，不应该被直接调用。
        /// </summary>
        /// <param name="script"></param>
        /// <param name="passive"></param>
        public override void FromScript_mono(object script, bool passive)
        {
            SecurityElement xml = (SecurityElement)script;
            SecurityElement child = xml.SearchForChildByTag("脚本参数");

            foreach (SecurityElement item in child.Children)
            {
                switch (item.Tag)
                {
                    case "伤害类型"://伤害类型
                        // Only the exact string "Physical" gives physical damage; any other value,
                        // including different casing, gives Magic.
                        _atkType = Mono.Xml.MonoXmlUtils.ReadString(item, "value") ==
                                   "Physical"
                            ? BattleRoleDef.eRoleAtkType.Physical
                            : BattleRoleDef.eRoleAtkType.Magic;
                        break;
                    case "攻击倍率": //攻击倍率
                        _atkFactor = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(item, "value", passive);
                        break;
                    case "固定伤害": //固定伤害
                        _fixDamage = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(item, "value", passive);
                        break;
                    // The property type and its factor come from the same element, so a bonus is
                    // always configured as a pair.
                    case "加成属性": //加成属性
                        _extraProp =
                            (BattleRoleDef.eRoleProp)
                                Mono.Xml.MonoXmlUtils.ReadEnum(item, "type", typeof(BattleRoleDef.eRoleProp));
                        _extraPropFactor =
                            Mono.Xml.MonoXmlUtils.ReadDoubleLevel(item, "factor", passive);
                        break;
                    // Reading this element replaces the whole default mask, so a mask without bit
                    // 1 stops ignoring dodge. IgnoreDef is taken from bit 15; for example, 0x8001
                    // ignores dodge and defence.
                    case "判定忽略": //判定忽略
                        _ignorMask = Mono.Xml.MonoXmlUtils.ReadEnumMask(item, "value",
                            typeof(IgnorMasks));
                        _ignoreDef = (_ignorMask & ((uint)IgnorMasks.Def)) == ((uint)IgnorMasks.Def);
                        break;
                    case "生命攻击"://生命攻击
                        _hpToAtk = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(item, "value", passive);
                        break;
                    // Replaces the constant default of 1 with a level-dependent value.
                    case "目标防御率": //目标防御率
                        _targetArmorRate =
                            Mono.Xml.MonoXmlUtils.ReadDoubleLevel(item, "value", passive);
                        break;

                }
            }
        }
        /// <summary>
        /// Flag values for the script mask, matching the bits in the field comment: 0x01, 0x02,
        /// 0x04 and 0x8000.
        /// </summary>
        private enum IgnorMasks : uint
        {
            Dodge = 1,
            Crit = 2,
            Block = 4,
            Def = 1 << 15,
        }

        /// <summary>
        /// 创建演出实例
        /// </summary>
        /// <param name="effect"> 本Effect的Config</param>
        /// <param name="level">等级</param>
        /// <returns> HuangGaiSuperSkillEffect实例, 作为object</returns>
        public override object CreateInstance(BattleEffectConfig effect,
            uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            var hgSuperSkill = new HuangGaiSuperSkillEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
            hgSuperSkill.AtkType = AtkType;
            // Each LevelVar is added onto the instance's current value, while the plain fields are
            // assigned directly.
            hgSuperSkill.AtkFactor = hgSuperSkill.AtkFactor.Add(AtkFactor);
            hgSuperSkill.FixDamage = hgSuperSkill.FixDamage.Add(FixDamage);
            hgSuperSkill.TargetArmorRate = hgSuperSkill.TargetArmorRate.Add(TargetArmorRate);
            hgSuperSkill.ExtraProp = ExtraProp;
            hgSuperSkill.ExtraPropFactor = hgSuperSkill.ExtraPropFactor.Add(ExtraPropFactor);
            hgSuperSkill.IgnorMask = IgnorMask;
            hgSuperSkill.IgnoreDef = IgnoreDef;
            hgSuperSkill.HpToAtk = hgSuperSkill.HpToAtk.Add(HpToAtk);
            return hgSuperSkill;
        }
    }
}
