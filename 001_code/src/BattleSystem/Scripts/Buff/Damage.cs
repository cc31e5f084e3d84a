/*
 * Reads a damage effect's parameters from an XML script element and stamps them onto new
 * DamageEffect instances. FromScript_mono walks the children of the "脚本参数" element once and stores
 * each recognised tag into the fields below. Tags it does not know are skipped. CreateInstance
 * then copies those fields onto a fresh DamageEffect for a given level, so it must run after
 * FromScript_mono for the parsed values to reach the instance. The block and crit effect lists
 * hold config objects fetched through ConfigManager, and every instance created shares them by
 * reference.
 */
using System;
using System.Collections.Generic;
using System.Security;

namespace BattleSystem
{
    public class Damage : BattleEffectConfig.EffectConfigs
    {
        /// <summary>
        /// Bit flags for the "判定忽略" tag, which ReadEnumMask combines into one uint. Def sits at
        /// 0x8000, apart from the low bits, and it is the one flag also mirrored into _ignoreDef.
        /// </summary>
        private enum IgnorMasks : uint
        {
            Dodge = 0x00000001,
            Crit = 0x00000002,
            Block = 0x00000004,
            BackDamage = 0x00000008,
            Shield = 0x00000010,
            Def = 0x00008000,
        }

        /// <summary>
        /// Set only from the "百分比伤害" tag. It starts at ZERO, so CreateInstance has a value to pass
        /// to Add even when the tag is absent.
        /// </summary>
        public LevelVar<double> MaxHpFactor { get; private set; }

        /// <summary>
        /// Physical unless a "伤害类型" tag says otherwise.
        /// </summary>
        private BattleRoleDef.eRoleAtkType _atkType = BattleRoleDef.eRoleAtkType.Physical;
        private LevelVar<double> _atkFactor = LevelVar<double>.ZERO;
        private LevelVar<double> _fixDamage = LevelVar<double>.ZERO;
        /// <summary>
        /// Defaults to a constant 1 rather than zero, so without a "目标防御率" tag, 1 is what
        /// CreateInstance adds into the instance's TargetArmorRate.
        /// </summary>
        private LevelVar<double> _targetArmorRate = new ConstantLevelVar<double>(1);
        private BattleRoleDef.eRoleProp _extraProp = BattleRoleDef.eRoleProp.Null;
        private LevelVar<double> _extraPropFactor = LevelVar<double>.ZERO;
        /// <summary>
        /// Starts with only Dodge set (value 1). A "判定忽略" tag replaces the whole mask, so Dodge
        /// stays set only if that tag lists it.
        /// </summary>
        private uint _ignorMask = (uint)IgnorMasks.Dodge;
        /// <summary>
        /// Cached copy of the Def bit of _ignorMask, recomputed together with the mask; the two
        /// must always change as a pair.
        /// </summary>
        private bool _ignoreDef = false;
        /// <summary>
        /// Both flags stay false unless "强制暴击" or "突破暴击" sets them.
        /// </summary>
        public bool ForceCrit { get; private set; }
        public bool MoreCritFactor { get; private set; }
        /// <summary>
        /// Filled by "伤害加成" in a fixed order of six: Hero, Enemy, Boss, Building, Summonm,
        /// RangedBuilding. Each value is identified only by its position, and a second such tag
        /// appends six more instead of replacing the first six.
        /// </summary>
        public List<LevelVar<double>> DamageAddFactor { get; private set; }
        /// <summary>
        /// Filled by "站位加成" as Near, Middle, Far, with the same append behaviour on repeated tags.
        /// </summary>
        public List<LevelVar<double>> DamagePosFactor { get; private set; }
        /// <summary>
        /// RageFactor starts false and RageLess true, both set in the constructor; they are read
        /// from "怒气比例" and "是否回怒".
        /// </summary>
        public bool RageFactor { get; private set; }
        public bool RageLess { get; private set; }
        /// <summary>
        /// Configs resolved by ID while parsing. An ID whose lookup does not yield a
        /// BattleEffectConfig is stored as null by the as cast.
        /// </summary>
        public List<BattleEffectConfig> BlockEffects { get; private set; }
        public List<BattleEffectConfig> CritEffects { get; private set; }
        /// <summary>
        /// Extra property/factor pairs from the "加成" tag, kept separate from the single
        /// ExtraProp/ExtraPropFactor pair.
        /// </summary>
        public List<DamageEffect.ExtraPro> Extra { get; private set; }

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

        /// <summary>
        /// The "人数加成" settings. The LevelVar ones have no initializer, so they stay null until that
        /// tag is parsed.
        /// </summary>
        public bool AddDamageByRoleOpen
        {
            get; private set;
        }
        public LevelVar<double> ADBRInitial
        {
            get; private set;
        }
        public LevelVar<uint> ADBRIgnore
        {
            get; private set;
        }
        public LevelVar<double> ADBRMax
        {
            get; private set;
        }
        public LevelVar<double> ADBRMin
        {
            get; private set;
        }
        public bool ADBRPositive
        {
            get; private set;
        }
        public LevelVar<uint> ADBRCamp 
        {
            get; private set;
        }

        /// <summary>
        /// Gives every list an empty instance and sets the flag defaults that are not false:
        /// RageLess and ADBRPositive start true.
        /// </summary>
        public Damage(HashSet<string> assets)
            : base(assets)
        {
            Extra = new List<DamageEffect.ExtraPro>();
            BlockEffects = new List<BattleEffectConfig>();
            CritEffects = new List<BattleEffectConfig>();
            RageLess = true;
            RageFactor = false;
            DamageAddFactor = new List<LevelVar<double>>();
            DamagePosFactor = new List<LevelVar<double>>();
            AddDamageByRoleOpen = false;
            MaxHpFactor = LevelVar<double>.ZERO;

            ADBRPositive = true;
        }

        /// <summary>
        /// Expects script to be a SecurityElement with a "脚本参数" child that has children. The cast
        /// throws on any other type. Scalar tags overwrite earlier values when repeated, while list
        /// tags append.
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
                            // Only the exact string "Physical" selects physical damage; any other
                            // value selects Magic.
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
                            // A single bonus property with its factor. The "加成" tag below instead
                            // adds any number of property/factor pairs to Extra.
                            _extraProp = (BattleRoleDef.eRoleProp)Mono.Xml.MonoXmlUtils.ReadEnum(type, "type", typeof(BattleRoleDef.eRoleProp));
                            _extraPropFactor = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(type, "factor", passive);
                        }
                        break;
                    case "加成":
                        {
                            // Each child adds one ExtraPro, appended after any pairs from earlier
                            // "加成" tags.
                            foreach(SecurityElement pro in type.Children)
                            {
                                var p = new DamageEffect.ExtraPro();
                                p.ExtraProp = (BattleRoleDef.eRoleProp)Mono.Xml.MonoXmlUtils.ReadEnum(pro, "type", typeof(BattleRoleDef.eRoleProp));
                                p.ExtraPropFactor = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(pro, "factor", passive);
                                Extra.Add(p);
                            }
                        }
                        break;
                    case "判定忽略":
                        {
                            // Example: a value naming Dodge and Def gives mask 0x8001, so
                            // _ignoreDef becomes true. Naming only Crit gives 0x2, which clears
                            // Dodge as well.
                            uint mask = Mono.Xml.MonoXmlUtils.ReadEnumMask(type, "value", typeof(IgnorMasks));
                            _ignorMask = mask;
                            _ignoreDef = (_ignorMask & (uint)IgnorMasks.Def) == (uint)IgnorMasks.Def;
                        }
                        break;
                    case "是否回怒":
                        {
                            RageLess = Mono.Xml.MonoXmlUtils.ReadBool(type, "value");
                        }
                        break;
                    case "目标防御率":
                        {
                            _targetArmorRate = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(type, "value", passive);
                        }
                        break;
                    case "格挡时":
                        {
                            foreach (SecurityElement effectElement in type.Children)
                            {
                                bool hasLv;
                                bool hasPass;
                                // When the ID carries a level, the nested lookup is forced to
                                // passive = true; otherwise the caller's passive flag is passed
                                // on.
                                uint effectID = Mono.Xml.MonoXmlUtils.ReadID(effectElement, "id", out hasLv, out hasPass);
                                BlockEffects.Add(ConfigManager.Instance.Get(ConfigManager.eConfigType.BattleEffectConfig, effectID, assets, 0, hasLv ? true : passive, true) as BattleEffectConfig);
                            }
                        }
                        break;
                    case "暴击时":
                        {
                            foreach (SecurityElement effectElement in type.Children)
                            {
                                bool hasLv;
                                bool hasPass;
                                uint effectID = Mono.Xml.MonoXmlUtils.ReadID(effectElement, "id", out hasLv, out hasPass);
                                // Same lookup rule as the block list, feeding the crit list
                                // instead.
                                CritEffects.Add(ConfigManager.Instance.Get(ConfigManager.eConfigType.BattleEffectConfig, effectID, assets, 0, hasLv ? true : passive, true) as BattleEffectConfig);
                            }
                        }
                        break;
                    case "怒气比例":
                        {
                            RageFactor = Mono.Xml.MonoXmlUtils.ReadBool(type, "value");
                        }
                        break;
                    case "伤害加成":
                        {
                            // Six level values are read per tag, one per target kind, and appended
                            // in this order.
                            DamageAddFactor.Add(Mono.Xml.MonoXmlUtils.ReadDoubleLevel(type, "Hero", passive));
                            DamageAddFactor.Add(Mono.Xml.MonoXmlUtils.ReadDoubleLevel(type, "Enemy", passive));
                            DamageAddFactor.Add(Mono.Xml.MonoXmlUtils.ReadDoubleLevel(type, "Boss", passive));
                            DamageAddFactor.Add(Mono.Xml.MonoXmlUtils.ReadDoubleLevel(type, "Building", passive));
                            DamageAddFactor.Add(Mono.Xml.MonoXmlUtils.ReadDoubleLevel(type, "Summonm", passive));
                            DamageAddFactor.Add(Mono.Xml.MonoXmlUtils.ReadDoubleLevel(type, "RangedBuilding", passive));
                        }
                        break;
                    case "站位加成":
                        {
                            DamagePosFactor.Add(Mono.Xml.MonoXmlUtils.ReadDoubleLevel(type, "Near", passive));
                            DamagePosFactor.Add(Mono.Xml.MonoXmlUtils.ReadDoubleLevel(type, "Middle", passive));
                            DamagePosFactor.Add(Mono.Xml.MonoXmlUtils.ReadDoubleLevel(type, "Far", passive));
                        }
                        break;
                    case "人数加成":
                        {
                            // All seven attributes are read from this one tag together. Positive
                            // here overrides the constructor's default of true, and Ignore and
                            // Camp are read as uint levels while the rest are doubles.
                            AddDamageByRoleOpen = Mono.Xml.MonoXmlUtils.ReadBool(type, "Open");
                            ADBRInitial = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(type, "Initial", passive);
                            ADBRIgnore = Mono.Xml.MonoXmlUtils.ReadUintLevel(type, "Ignore", passive);
                            ADBRMax = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(type, "Max", passive);
                            ADBRMin = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(type, "Min", passive);
                            ADBRPositive = Mono.Xml.MonoXmlUtils.ReadBool(type, "Positive");
                            ADBRCamp = Mono.Xml.MonoXmlUtils.ReadUintLevel(type, "Camp", passive);
                        }
                        break;
                    case "强制暴击":
                        {
                            ForceCrit = Mono.Xml.MonoXmlUtils.ReadBool(type, "value");
                        }
                        break;
                    case "突破暴击":
                        {
                            MoreCritFactor = Mono.Xml.MonoXmlUtils.ReadBool(type, "value");
                        }
                        break;
                    case "百分比伤害":
                        {
                            MaxHpFactor = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(type, "value", passive);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Builds a DamageEffect for one level. LevelVar fields are combined with Add onto the
        /// instance's own starting values, while enums, the mask and the bools simply overwrite
        /// them. The lists are appended, so the instance references the same config objects as this
        /// one.
        /// </summary>
        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            var inst = new DamageEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);

            inst.AtkType = this.AtkType;
            inst.AtkFactor = inst.AtkFactor.Add(this.AtkFactor);
            inst.FixDamage = inst.FixDamage.Add(this.FixDamage);
            inst.TargetArmorRate = inst.TargetArmorRate.Add(this.TargetArmorRate);
            inst.ExtraProp = this.ExtraProp;
            inst.ExtraPropFactor = inst.ExtraPropFactor.Add(this.ExtraPropFactor);
            inst.IgnorMask = this.IgnorMask;
            inst.IgnoreDef = this.IgnoreDef;
            inst.RageLess = this.RageLess;

            // Extra pairs go into the instance's Pros collection.
            inst.Pros.AddRange(Extra);

            inst.BlockEffects.AddRange(BlockEffects);
            inst.CritEffects.AddRange(CritEffects);

            inst.RageFactor = RageFactor;

            inst.DamageAddFactor.AddRange(DamageAddFactor);
            inst.DamagePosFactor.AddRange(DamagePosFactor);

            inst.AddDamageByRoleOpen = this.AddDamageByRoleOpen;
            // These Add calls use the ADBR values as set by "人数加成".
            inst.ADBRInitial = inst.ADBRInitial.Add(this.ADBRInitial);
            inst.ADBRIgnore = inst.ADBRIgnore.Add(this.ADBRIgnore);
            inst.ADBRMax = inst.ADBRMax.Add(this.ADBRMax);
            inst.ADBRMin = inst.ADBRMin.Add(this.ADBRMin);
            inst.ADBRPositive = this.ADBRPositive;
            inst.ADBRCamp = inst.ADBRCamp.Add(this.ADBRCamp);

            inst.MoreCritFactor = MoreCritFactor;
            inst.ForceCrit = ForceCrit;

            inst.MaxHpFactor = inst.MaxHpFactor.Add(this.MaxHpFactor);

            return inst;
        }
    }
}
