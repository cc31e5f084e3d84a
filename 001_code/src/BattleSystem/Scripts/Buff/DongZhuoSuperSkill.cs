/*
 * Parses and applies a damage config that also carries a heal factor read from "死亡回复". It handles
 * the same core damage tags as Damage (attack type, factor, fixed damage, bonus property, ignore
 * mask and target armor rate) but keeps its own fields and its own mask enum. FromScript_mono
 * fills the fields from the "脚本参数" children and ignores other tags. CreateInstance then copies
 * them onto a new DongZhuoSuperSkillEffect, so parsing must come first.
 */
using System.Collections.Generic;
using System.Security;

namespace BattleSystem
{
    public class DongZhuoSuperSkill : BattleEffectConfig.EffectConfigs
    {
        /// <summary>
        /// Only four flag names, whose bit values match the like-named flags in Damage, with Def
        /// again at 0x8000.
        /// </summary>
        private enum IgnorMasks : uint
        {
            Dodge = 0x00000001,
            Crit = 0x00000002,
            Block = 0x00000004,
            Def = 0x00008000,
        }

        private BattleRoleDef.eRoleAtkType _atkType = BattleRoleDef.eRoleAtkType.Physical;
        private LevelVar<double> _atkFactor = LevelVar<double>.ZERO;
        private LevelVar<double> _fixDamage = LevelVar<double>.ZERO;
        /// <summary>
        /// Constant 1 by default, so without "目标防御率", 1 is what CreateInstance passes to the
        /// instance's TargetArmorRate.Add.
        /// </summary>
        private LevelVar<double> _targetArmorRate = new ConstantLevelVar<double>(1);
        private BattleRoleDef.eRoleProp _extraProp = BattleRoleDef.eRoleProp.Null;
        private LevelVar<double> _extraPropFactor = LevelVar<double>.ZERO;
        /// <summary>
        /// Dodge alone (1) by default. A "判定忽略" tag replaces the whole mask.
        /// </summary>
        private uint _ignorMask = (uint)IgnorMasks.Dodge;
        /// <summary>
        /// Mirrors the Def bit of _ignorMask and is recomputed whenever the mask is read.
        /// </summary>
        private bool _ignoreDef = false;
        /// <summary>
        /// Zero unless "死亡回复" sets it; CreateInstance adds it into the instance's HealFactor.
        /// </summary>
        private LevelVar<double> _healFactor = LevelVar<double>.ZERO;

        public BattleRoleDef.eRoleAtkType AtkType
        {
            get { return _atkType; }
        }
        public LevelVar<double> AtkFactor
        {
            get { return _atkFactor; }
        }
        public LevelVar<double> FixDamage
        {
            get { return _fixDamage; }
        }
        public LevelVar<double> TargetArmorRate
        {
            get { return _targetArmorRate; }
        }
        public BattleRoleDef.eRoleProp ExtraProp
        {
            get { return _extraProp; }
        }
        public LevelVar<double> ExtraPropFactor
        {
            get { return _extraPropFactor; }
        }
        public uint IgnorMask
        {
            get { return _ignorMask; }
        }
        public bool IgnoreDef
        {
            get { return _ignoreDef; }
        }

        public DongZhuoSuperSkill(HashSet<string> assets)
            : base(assets)
        {
        }

        /// <summary>
        /// Requires script to be a SecurityElement with a "脚本参数" child that has children. A
        /// repeated tag overwrites the earlier value, since this class has no list fields.
        /// </summary>
        public override void FromScript_mono(System.Object script, bool passive)
        {
            SecurityElement element = (SecurityElement)script;
            SecurityElement parmElement = element.SearchForChildByTag("脚本参数");
            foreach (SecurityElement type in parmElement.Children)
            {
                switch (type.Tag)
                {
                    case "伤害类型":
                        {
                            // Any value other than exactly "Physical" yields Magic.
                            if (Mono.Xml.MonoXmlUtils.ReadString(type, "value") == "Physical")
                                _atkType = BattleRoleDef.eRoleAtkType.Physical;
                            else
                                _atkType = BattleRoleDef.eRoleAtkType.Magic;
                        }
                        break;
                    case "攻击倍率":
                        {
                            _atkFactor = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(type, "value", passive);
                        }
                        break;
                    case "固定伤害":
                        {
                            _fixDamage = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(type, "value", passive);
                        }
                        break;
                    case "加成属性":
                        {
                            // The property is read as an enum name and its factor as a
                            // level-dependent double; both come from the same tag.
                            _extraProp = (BattleRoleDef.eRoleProp)Mono.Xml.MonoXmlUtils.ReadEnum(type, "type", typeof(BattleRoleDef.eRoleProp));
                            _extraPropFactor = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(type, "factor", passive);
                        }
                        break;
                    case "判定忽略":
                        {
                            // The mask is read against this class's own enum. Example: Crit plus
                            // Def gives 0x8002 and sets _ignoreDef true, while Dodge is dropped
                            // because it was not listed.
                            uint mask = Mono.Xml.MonoXmlUtils.ReadEnumMask(type, "value", typeof(IgnorMasks));
                            _ignorMask = mask;
                            _ignoreDef = (_ignorMask & (uint)IgnorMasks.Def) == (uint)IgnorMasks.Def;
                        }
                        break;
                    case "死亡回复":
                        {
                            _healFactor = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(type, "value", passive);
                        }
                        break;
                    case "目标防御率":
                        {
                            _targetArmorRate = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(type, "value", passive);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// LevelVar fields are added onto the instance's starting values, while attack type,
        /// property, mask and IgnoreDef overwrite them.
        /// </summary>
        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            var inst = new DongZhuoSuperSkillEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);

            inst.AtkType = this.AtkType;
            inst.AtkFactor = inst.AtkFactor.Add(this.AtkFactor);
            inst.FixDamage = inst.FixDamage.Add(this.FixDamage);
            inst.TargetArmorRate = inst.TargetArmorRate.Add(this.TargetArmorRate);
            inst.ExtraProp = this.ExtraProp;
            inst.ExtraPropFactor = inst.ExtraPropFactor.Add(this.ExtraPropFactor);
            inst.IgnorMask = this.IgnorMask;
            inst.IgnoreDef = this.IgnoreDef;
            inst.HealFactor = inst.HealFactor.Add(_healFactor);

            return inst;
        }
    }
}
