/*
 * Reads a percentage-damage effect and copies it onto a PercentDamageEffect. The settings are an
 * attack type, a level-scaled factor, a role property type (Hp by default) and a mask of checks to
 * ignore. IgnoreDef is derived from the mask at parse time, so the instance receives both.
 */
using System.Collections.Generic;
using System.Security;
using System;
using Mono.Xml;

namespace BattleSystem
{
    public class PercentDamage : BattleEffectConfig.EffectConfigs
    {
        /// <summary>
        /// 物攻or魔攻
        /// </summary>
        public BattleRoleDef.eRoleAtkType AtkType
        {
            get { return _atkType; }
        }

        /// <summary>
        /// 百分比伤害系数
        /// </summary>
        public LevelVar<double> AtkFactor { get { return _atkFactor; } }

        public BattleRoleDef.eRoleProp Type
        {
            get { return _type; }
        }

        public uint IgnorMask
        {
            get
            {
                return _ignorMask;
            }
        }

        /// <summary>
        /// 忽略防御
        /// </summary>
        public bool IgnoreDef
        {
            get { return _ignoreDef; }
        }

        /// <summary>
        /// Flag values for the 判定忽略 mask: Dodge, Crit and Block take the low bits, and Def sits
        /// apart at bit 15 (32768).
        /// </summary>
        private enum IgnorMasks : uint
        {
            /// <summary>
            /// 闪避
            /// </summary>
            Dodge = 1,
            /// <summary>
            /// 暴击
            /// </summary>
            Crit = 2,
            /// <summary>
            /// 格挡
            /// </summary>
            Block = 4,

            Def = 1 << 15
        }

        private BattleRoleDef.eRoleAtkType _atkType = BattleRoleDef.eRoleAtkType.Physical;
        private LevelVar<double> _atkFactor;
        private BattleRoleDef.eRoleProp _type = BattleRoleDef.eRoleProp.Hp;
        /// <summary>
        /// The default mask is Dodge only. A 判定忽略 element replaces it entirely rather than adding
        /// to it.
        /// </summary>
        private uint _ignorMask = (uint)IgnorMasks.Dodge;
        private bool _ignoreDef = false;
        public PercentDamage(HashSet<string> assets)
            : base(assets)
        {
        }

        public override void FromScript_mono(object script, bool passive)
        {
            var se = (SecurityElement)script;
            var parameter = se.SearchForChildByTag("脚本参数");
            foreach (SecurityElement ele in parameter.Children)
            {
                switch (ele.Tag)
                {
                    case "伤害类型":
                        // Only the exact string "Physical" maps to Physical; any other value,
                        // including another casing, yields Magical.
                        _atkType = (ele.ReadString("value") == "Physical" ? BattleRoleDef.eRoleAtkType.Physical : BattleRoleDef.eRoleAtkType.Magical);
                        break;
                    case "伤害系数":
                        _atkFactor = MonoXmlUtils.ReadDoubleLevel(ele, "value",passive);
                        break;
                    case "伤害种类":
                        _type = (BattleRoleDef.eRoleProp)ele.ReadEnum("type",typeof(BattleRoleDef.eRoleProp));
                        break;
                    case "判定忽略":
                        _ignorMask = ele.ReadEnumMask("value",typeof(IgnorMasks));
                        // IgnoreDef is true only when the Def bit is set. For example, Dodge|Def
                        // is 1 + 32768 = 32769, and 32769 & 32768 equals 32768, so IgnoreDef
                        // becomes true; a mask of 3 gives false.
                        _ignoreDef = ((_ignorMask & (uint)IgnorMasks.Def) == (uint)IgnorMasks.Def);
                        break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            var inst = new PercentDamageEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
            inst.AtkType = AtkType;
            // The factor is combined onto the instance's own AtkFactor via Add.
            inst.AtkFactor = inst.AtkFactor.Add(AtkFactor);
            inst.Type = _type;
            inst.IgnorMask = IgnorMask;
            inst.IgnoreDef = IgnoreDef;
            return inst;
        }
    }	
}
