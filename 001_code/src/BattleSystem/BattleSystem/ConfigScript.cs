/*
 * Turns Mono XML elements (SecurityElement) into battle effect and skill behavior configurations,
 * then builds runtime objects from them. BattleEffectConfig and SkillBehaviorConfig each read a
 * "type" attribute and strip its Effect or Behavior suffix. They create the matching nested config
 * subclass by reflection, let its shared FromCommonScript_mono fill the common fields, then call
 * the subclass's own FromScript_mono. One Assets set per config is handed to its sub config, so
 * every asset name gathered while parsing ends up there. CreateInstance must run after
 * FromScript_mono, because it delegates to the sub config created there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Xml;

namespace BattleSystem
{
    /// <summary>
    /// 解析方式：
    /// mono的XML解析（早些年mono自己杜撰）
    /// </summary>
    public abstract class ScriptConfig
    {
        /// <summary>
        /// Set once through the constructor; the ID setter is private, so the value cannot change
        /// after construction.
        /// </summary>
        private uint _id;
        /// <summary>
        /// Created once per config and passed by reference to the sub config's constructor, so
        /// names the sub config adds appear in Assets too.
        /// </summary>
        private HashSet<string> assets = new HashSet<string>();
        public ScriptConfig(uint id)
        {
            ID = id;
        }

        public uint ID
        {
            get { return _id; }
            private set { _id = value; }
        }

        /// <summary>
        /// Implementations cast script to SecurityElement; forcePassive is passed down to the level
        /// readers for every level-dependent value.
        /// </summary>
        public abstract void FromScript_mono(object script, bool forcePassive);

        ///<summary>
        /// initiativeLevel,主动等级
        /// passiveLevel,被动等级
        /// extraEffectLevel 赋给技能的外功等级
        /// </summary>
        public abstract object CreateInstance(uint initiativeLevel, uint passiveLevel, uint extraEffectLevel, ConfigurableBehavior skillDB);

        /// <summary>
        /// 不带技能配置创建实例 (skillDB 为 null)
        /// </summary>
        public object CreateInstance(uint initiativeLevel = 0, uint passiveLevel = 0, uint extraEffectLevel = 0)
        {
            // Forwards to the abstract overload with skillDB set to null, so any subclass must
            // accept a null skillDB on this path.
            return CreateInstance(initiativeLevel, passiveLevel, extraEffectLevel, null);
        }

        public HashSet<string> Assets
        {
            get { return assets; }
        }
    }
    public class BattleEffectConfig : ScriptConfig
    {
        /// <summary>
        /// Base for the type-specific part of an effect config; BattleEffectConfig.FromScript_mono
        /// creates the concrete subclass by reflection, passing the shared asset set.
        /// </summary>
        public abstract class EffectConfigs
        {
            protected HashSet<string> assets;
            public EffectConfigs(HashSet<string> assets)
            {
                // Keeps the caller's set rather than a new one, so additions here land in the
                // owning BattleEffectConfig's Assets.
                this.assets = assets;
            }
            public BattleEffectConfig FromCommonScript_mono(object script, BattleEffectConfig effect, bool passive)
            {
                // Throws InvalidCastException if script is not a SecurityElement; the root is
                // expected to have child elements, each holding one setting.
                var cfg = (System.Security.SecurityElement)script;

                //应该是个数组
                foreach (System.Security.SecurityElement item in cfg.Children)
                {
                    // Null children are skipped; tags not listed in the switch are ignored,
                    // leaving their fields at the constructor defaults.
                    if (item == null) continue;
                    switch (item.Tag)
                    {
                        case "效果名":
                            effect._effectName = MonoXmlUtils.ReadString(item, "value");
                            break;
                        case "最大叠加": effect._maxCount = MonoXmlUtils.ReadUint(item, "value"); break;
                        case "特效名":
                            // Each "特效名" element appends one start, one continue and one end path,
                            // so repeated elements build parallel lists with equal lengths.
                            effect.StartEffectPathNames.Add(MonoXmlUtils.ReadString(item, "start"));
                            effect.ContinueEffectPathNames.Add(MonoXmlUtils.ReadString(item, "continue"));
                            effect.EndEffectPathNames.Add(MonoXmlUtils.ReadString(item, "end"));
                            effect._circular = MonoXmlUtils.ReadBool(item, "circular");
                            effect._maskTag = MonoXmlUtils.ReadString(item, "maskTag");

                            // The three loops re-add every path gathered so far, not just the new
                            // ones; Assets is a HashSet, so repeats collapse to one entry.
                            foreach (var p in effect.StartEffectPathNames)
                                effect.Assets.Add(p);

                            foreach (var p in effect._continueEffectPathNames)
                                effect.Assets.Add(p);

                            foreach (var p in effect._endEffectPathNames)
                                effect.Assets.Add(p);
                            break;


                        case "脚本参数":
                            // Level-dependent values under "脚本参数" are read by GetProp, which takes
                            // the same passive flag.
                            GetProp(item, effect, passive);
                            break;
                        case "类型标记":
                            effect._effectGroupMask = MonoXmlUtils.ReadIntMask(item, "value");
                            break;
                        default:
                            break;
                    }
                }
                // uint.Parse throws if the id attribute is missing or not a number, so every
                // effect element needs a numeric id.
                uint id = uint.Parse(cfg.Attribute("id"));
                string ex = cfg.Attribute("ex");
                // Existence is checked by id alone, while the lookup also uses the ex variant; a
                // null or empty ex selects variant 0.
                if (ConfigManager.Instance.IsExist(ConfigManager.eConfigType.SkillSoundConfig, id))
                {

                    // The sound config's instance is a map from time to sound name; levels are
                    // passed as zero and skillDB as null.
                    var sound = (ConfigManager.Instance.Get(ConfigManager.eConfigType.SkillSoundConfig, id, ex.IsNullOrEmpty() ? 0 : uint.Parse(ex)) as SkillSoundConfig).CreateInstance(0, 0, 0, null) as Dictionary<double, string>;
                    foreach (var item in sound)
                    {
                        // Dictionary.Add throws on a time key that SoundPro already holds.
                        effect.SoundPro.Add(item.Key, item.Value);

                    }
                }


                return effect;
            }
            /// <summary>
            /// Reads the children of a "脚本参数" element; an element without children changes nothing.
            /// </summary>
            private void GetProp(System.Security.SecurityElement prop, BattleEffectConfig effect, bool passive)
            {
                if (prop.Children != null)
                {
                    foreach (System.Security.SecurityElement item in prop.Children)
                    {
                        switch (item.Tag)
                        {
                            // Both "持续时间" and "硬直时间" write _duration, so when both are present the
                            // later child wins.
                            case "持续时间": effect._duration = MonoXmlUtils.ReadDoubleLevel(item, "value", passive); break;
                            case "触发间隔": effect._interval = MonoXmlUtils.ReadDoubleLevel(item, "value", passive); break;

                            case "硬直时间": effect._duration = MonoXmlUtils.ReadDoubleLevel(item, "value", passive); break;
                            case "效果覆盖":
                                // Only the exact text "true" turns cover on; any other value,
                                // including "True", gives false.
                                effect._cover = MonoXmlUtils.ReadString(item, "value") == "true" ? true : false;
                                break;
                            case "角色状态":
                                // Builds a bit mask from the value using eRoleStatus names, as
                                // read by ReadEnumMask.
                                effect._effectStatusMask = MonoXmlUtils.ReadEnumMask(item, "value", typeof(BattleRole.eRoleStatus));
                                break;

                            case "觉醒暂停":
                                effect._superSkillPause = MonoXmlUtils.ReadBool(item, "value");
                                break;

                            case "时间加成":
                                // Appends six values in a fixed order (Hero, Enemy, Boss,
                                // Building, Summonm, RangedBuilding); each "时间加成" element appends
                                // six more.
                                effect.DurationFactor.Add(MonoXmlUtils.ReadDoubleLevel(item, "Hero", passive));
                                effect.DurationFactor.Add(MonoXmlUtils.ReadDoubleLevel(item, "Enemy", passive));
                                effect.DurationFactor.Add(MonoXmlUtils.ReadDoubleLevel(item, "Boss", passive));
                                effect.DurationFactor.Add(MonoXmlUtils.ReadDoubleLevel(item, "Building", passive));
                                effect.DurationFactor.Add(MonoXmlUtils.ReadDoubleLevel(item, "Summonm", passive));
                                effect.DurationFactor.Add(MonoXmlUtils.ReadDoubleLevel(item, "RangedBuilding", passive));
                                break;
                            case "强制效果":
                                effect.ForceEffect = MonoXmlUtils.ReadBool(item, "value");
                                break;
                            case "时间抗性":
                                // Reads from the "bool" attribute, unlike the neighbouring cases,
                                // which read "value".
                                effect._timeControl = MonoXmlUtils.ReadBool(item, "bool");
                                break;
                            case "强制显示":
                                effect.ForceDisplay = MonoXmlUtils.ReadBool(item, "value");
                                break;

                        }
                    }
                }

            }
            public abstract void FromScript_mono(object script, bool passive);
            public abstract object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraEffectLevel, ConfigurableBehavior skillDB);
        }


        /// <summary>
        /// Holds the full type name built from the "type" attribute, e.g. "BattleSystem.Burn" for
        /// type "BurnEffect".
        /// </summary>
        private string _typeName;
        private string _effectName;
        private bool _cover;
        /// <summary>
        /// Null until FromScript_mono runs; CreateInstance dereferences it.
        /// </summary>
        private EffectConfigs _subConfig;
        public Dictionary<double, string> SoundPro { get; private set; }
        public uint MaxCount { get { return _maxCount; } }
        public bool TimeControl { get { return _timeControl; } }
        public bool Circular { get { return _circular; } }
        public string MaskTag { get { return _maskTag; } }

        /// <summary>
        /// Sound map and duration factors start empty, and both force flags start false, so parsing
        /// only ever adds to them or switches them on.
        /// </summary>
        public BattleEffectConfig(uint id)
            : base(id)
        {
            this.SoundPro = new Dictionary<double, string>();
            this.DurationFactor = new List<LevelVar<double>>();
            this.ForceEffect = false;
            this.ForceDisplay = false;
        }
        public bool ForceDisplay { get; private set; }

        public bool ForceEffect { get; private set; }
        public string EffectName { get { return _effectName; } }
        private readonly List<string> _startEffectPathNames = new List<string>();
        public List<string> StartEffectPathNames { get { return _startEffectPathNames; } }
        private readonly List<string> _continueEffectPathNames = new List<string>();
        public List<string> ContinueEffectPathNames { get { return _continueEffectPathNames; } }
        private readonly List<string> _endEffectPathNames = new List<string>();
        public List<string> EndEffectPathNames { get { return _endEffectPathNames; } }
        protected bool _circular = false;
        protected string _maskTag = "";
        protected uint _maxCount = 0;
        /// <summary>
        /// Level-dependent values start at LevelVar ZERO and are replaced only when the matching
        /// XML tag is present.
        /// </summary>
        private LevelVar<double> _duration = LevelVar<double>.ZERO;
        public LevelVar<double> Duration { get { return _duration; } }
        public bool Cover { get { return _cover; } }
        private uint _effectStatusMask = 0;
        private uint _effectGroupMask = 0;
        private LevelVar<double> _interval = LevelVar<double>.ZERO;
        public LevelVar<double> Interval { get { return _interval; } }
        private bool _superSkillPause = false;
        private bool _timeControl = false;
        public uint EffectStatusMask { get { return _effectStatusMask; } }
        /// <summary>
        /// 时间加成
        /// </summary>
        public List<LevelVar<double>> DurationFactor { get; private set; }
        public EffectConfigs SubConfig { get { return _subConfig; } }

        /// <summary>
        /// 标准脚本入口方式
        /// </summary>
        /// <param name="script">Mono Xml</param>
        public override void FromScript_mono(object script, bool forcePassive)
        {
            var cfg = (System.Security.SecurityElement)script;
            _typeName = cfg.Attribute("type");
            // Cuts at the last "Effect", so "BurnEffect" becomes "BattleSystem.Burn"; a type
            // without "Effect" makes LastIndexOf return -1, and Substring then throws.
            _typeName = "BattleSystem." + _typeName.Substring(0, _typeName.LastIndexOf("Effect"));
            // Type.GetType returns null for an unknown name and Activator.CreateInstance then
            // throws; a type not derived from EffectConfigs gives null and the next line throws.
            _subConfig = Activator.CreateInstance(Type.GetType(_typeName), Assets) as EffectConfigs;
            // Common tags are read into this object first; the subclass then reads its own tags
            // from the same element.
            _subConfig.FromCommonScript_mono(script, this, forcePassive);
            _subConfig.FromScript_mono(script, forcePassive);
        }
        /// <summary>
        /// 创建实例
        /// </summary>
        /// <returns>Behavior</returns>
        public override object CreateInstance(uint level, uint passiveLevel, uint extraEffectLevel, ConfigurableBehavior skillDB)
        {
            // The sub config builds the base effect; the lines below apply the common settings on
            // top of it.
            BattleEffect Effect = _subConfig.CreateInstance(this, level, passiveLevel, extraEffectLevel, skillDB) as BattleEffect;

            // Each flag overrides only when the config sets it to true, so a config can switch a
            // flag on but never off, e.g. _cover false keeps the effect's own Cover.
            Effect.SuperSkillPause = (!_superSkillPause) ? Effect.SuperSkillPause : _superSkillPause;
            Effect.Cover = (!_cover) ? Effect.Cover : _cover;
            // Zero means "not configured": a _maxCount of 0 keeps the effect's MaxCount, while 3
            // replaces it with 3; the two masks below follow the same rule.
            Effect.MaxCount = (_maxCount == 0) ? Effect.MaxCount : _maxCount;
            double eff = _duration.Get(level, passiveLevel, extraEffectLevel, null);
            // The configured duration is combined with the effect's own through LevelVar.Add, and
            // the result replaces DurationL; interval is handled the same way.
            Effect.DurationL = Effect.DurationL.Add(_duration);//重新计算LV
            double interval = _interval.Get(level, passiveLevel, extraEffectLevel, null);
            Effect.IntervalL = Effect.IntervalL.Add(_interval);
            Effect.EffectStatusMask = (_effectStatusMask == 0) ? Effect.EffectStatusMask : _effectStatusMask;
            Effect.EffectGroupMask = (_effectGroupMask == 0) ? Effect.EffectGroupMask : _effectGroupMask;

            Effect.ForceEffect = (!ForceEffect) ? Effect.ForceEffect : ForceEffect;
            Effect.ForceDisplay = (!ForceDisplay) ? Effect.ForceDisplay : ForceDisplay;
            Effect.TimeControl = (!_timeControl) ? Effect.TimeControl : _timeControl;

            return Effect;
        }

    }
    /// <summary>
    /// Skill behavior config: common skill fields are parsed here, and type-specific data goes to a
    /// BehaviorConfigs subclass chosen from the "type" attribute.
    /// </summary>
    public class SkillBehaviorConfig : ScriptConfig
    {
       
        public bool ForceUse { get; private set; }
        public Dictionary<double, string> SoundPro { get; private set; }

        /// <summary>
        /// 技能的使用条件
        /// </summary>
        public class SkillUseCondition
        {
            public List<SkillCondition> Conditions;
        }

        /// <summary>
        /// 使用条件(SkillConditionConfig), 没有配置时为 null
        /// </summary>
        public SkillUseCondition UseCondition
        {
            get
            {
                // Runs the factory on every get, keyed by the ID as a string, so each read builds
                // a new wrapper; null from the factory gives a null UseCondition.
                List<SkillCondition> conditions = SkillConditionFactory.CreateCondition(null, ID.ToString());
                return conditions == null ? null : new SkillUseCondition { Conditions = conditions };
            }
        }

        public class DirectivityCondition
        {
            /// <summary>
            /// Defaults used when a directivity block omits a tag: enemies, aggro selection, every
            /// position bit set, high-to-low sort and a constant distance of 6.
            /// </summary>
            public BattleRoleDef.eRoleRelationType RelationType = BattleRoleDef.eRoleRelationType.Enemy;
            public uint IgnoreType = 0;
            public BattleRoleDef.eTargetSelectType SelectType = BattleRoleDef.eTargetSelectType.Aggro;
            public uint PosLimitMask = uint.MaxValue;
            public BattleRoleDef.eSortType SortType = BattleRoleDef.eSortType.HightToLow;
            public LevelVar<double> Distance = new ConstantLevelVar<double>(6f);
        }

        /// <summary>
        /// Base for type-specific behavior parsing; SkillBehaviorConfig.FromScript_mono creates the
        /// subclass by reflection with the shared asset set.
        /// </summary>
        public abstract class BehaviorConfigs
        {
         
            protected HashSet<string> assets;
            public BehaviorConfigs(HashSet<string> assets)
            {
                this.assets = assets;
            }
            /// <summary>
            /// 通用解析处理
            /// </summary>
            /// <param name="script"></param>
            /// <param name="behavior"></param>
            /// <param name="forcePassive"></param>
            /// <returns></returns>
            public SkillBehaviorConfig FromCommonScript_mono(object script, SkillBehaviorConfig behavior, bool forcePassive)
            {
                // Tags are matched in an if-chain; null children and tags not listed are skipped
                // without error.
                var cfg = (System.Security.SecurityElement)script;
                //应该是个数组
                foreach (System.Security.SecurityElement item in cfg.Children)
                {
                    if (item != null)
                    {
                        if (item.Tag == "技能名")
                            behavior._skillName = item.Attribute("value");
                        else if (item.Tag == "动画名")
                            behavior.FormAnimation(item);
                        else if (item.Tag == "特效名")
                            behavior.FormEffects(item);
                        else if (item.Tag == "强制中断")
                            behavior._forceInterrupt = item.Attribute("value") == "true" ? true : false;
                        else if (item.Tag == "CD")
                            behavior._cd = MonoXmlUtils.ReadDoubleLevel(item, "value", forcePassive);
                        else if (item.Tag == "AI发动距离")
                            behavior._aIUseDistance = MonoXmlUtils.ReadDoubleLevel(item, "value", forcePassive);
                        else if (item.Tag == "怒气回复")
                            behavior._rage = MonoXmlUtils.ReadIntLevel(item, "value", forcePassive);
                        else if (item.Tag == "发动方式")
                            behavior.FormDoType(item, forcePassive);
                        else if (item.Tag == "强制使用")
                        {
                            behavior.ForceUse = MonoXmlUtils.ReadBool(item, "value");
                        }
                    }
                }

                // Same sound lookup as for effects: the numeric id is required, a null or empty ex
                // means variant 0, and a repeated time key makes Add throw.
                uint id = uint.Parse(cfg.Attribute("id"));
                string ex = cfg.Attribute("ex");
                if (ConfigManager.Instance.IsExist(ConfigManager.eConfigType.SkillSoundConfig, id))
                {
                    var sound = (ConfigManager.Instance.Get(ConfigManager.eConfigType.SkillSoundConfig, id, ex.IsNullOrEmpty() ? 0 : uint.Parse(ex)) as SkillSoundConfig).CreateInstance(0, 0, 0, null) as Dictionary<double, string>;
                    foreach (var item in sound)
                    {
                        behavior.SoundPro.Add(item.Key, item.Value);
                       
                    }
                }


                return behavior;
            }
            public abstract void FromScript_mono(object script, bool forcePassive);
            public abstract object CreateInstance(SkillBehaviorConfig behavior, uint level, uint passiveLevel, uint extraEffectLevel);
        }

        /// <summary>
        /// Shortcut to the ConfigManager singleton.
        /// </summary>
        protected ConfigManager manager { get { return ConfigManager.Instance; } }

        private string _skillName = "";
        private LevelVar<double> _cd = LevelVar<double>.ZERO;
        /// <summary>
        /// Without an "AI发动距离" tag the AI use distance stays a constant 6.
        /// </summary>
        private LevelVar<double> _aIUseDistance = new ConstantLevelVar<double>(6f);
        private LevelVar<int> _rage = LevelVar<int>.ZERO;
        private bool _forceInterrupt = false;

        private readonly List<string> _listAnim = new List<string>();
        private readonly List<EffectConfig> _listEffect = new List<EffectConfig>();
        /// <summary>
        /// Starts true while _directivityConditions starts null, so a skill with no "发动方式" tag
        /// reports IsDirectivity true with null DirectivityConditions.
        /// </summary>
        private bool _isDirectivity = true;
        private DirectivityCondition _directivityConditions = null;//指向性才不为空
        private BattleRoleDef.eNonDirectivityFaceType _nonDirectivityFaceType = BattleRoleDef.eNonDirectivityFaceType.Aggro;
        public SkillBehaviorConfig(uint id)
            : base(id)
        {
            this.SoundPro = new Dictionary<double, string>();
        }
        /// <summary>
        /// The int is cast unchecked, so a negative id wraps, e.g. -1 becomes 4294967295.
        /// </summary>
        public SkillBehaviorConfig(int id)
            : base((uint)id)
        {
            this.SoundPro = new Dictionary<double, string>();
        }
        public BattleRoleDef.eNonDirectivityFaceType NonDirectivityFaceType
        {
            get { return _nonDirectivityFaceType; }

        }
        public DirectivityCondition DirectivityConditions
        {
            get { return _directivityConditions; }

        }
        public bool IsDirectivity
        {
            get { return _isDirectivity; }

        }
        public string ScriptType { get; protected set; }
        public string SkillName { get { return _skillName; } }
        public LevelVar<double> CD { get { return _cd; } }
        public LevelVar<double> AIUseDistance { get { return _aIUseDistance; } }
        public bool ForceInterrupt { get { return _forceInterrupt; } }

        public List<string> ListAnim { get { return _listAnim; } }
        public List<EffectConfig> ListEffect { get { return _listEffect; } }

        public LevelVar<int> Rage { get { return _rage; } }

        /// <summary>
        /// Appends without checking for duplicates; ListEffect keeps XML order.
        /// </summary>
        public void AddEffect(string Name, double Delay)
        {
            EffectConfig effectConfig = new EffectConfig();
            effectConfig.EffectName = Name;
            effectConfig.EffectDelay = Delay;
            this.ListEffect.Add(effectConfig);
        }




        /// <summary>
        /// One timed effect of a skill: its name and the delay read from the "delay" attribute.
        /// </summary>
        public class EffectConfig
        {
            public string EffectName;
            public double EffectDelay;
        }



        private BehaviorConfigs _subConfig;
        public BehaviorConfigs SubConfig { get { return _subConfig; } }

        /// <summary>
        /// 标准脚本入口方式
        /// </summary>
        /// <param name="script">Mono Xml</param>
        public override void FromScript_mono(object script, bool forcePassive)
        {

            var cfg = (System.Security.SecurityElement)script;
            //类型标记
            ScriptType = cfg.Attribute("type");
            // A missing type falls back to "SkillConfigBehavior", which maps to
            // "BattleSystem.SkillConfig"; "PassiveBehavior" maps to "BattleSystem.Passive", the
            // class defined below.
            ScriptType = ScriptType.IsNullOrEmpty() ? "SkillConfigBehavior" : ScriptType;
            var typeName = "BattleSystem." + ScriptType.Substring(0, ScriptType.LastIndexOf("Behavior"));
            // Same reflection rules as for effects: an unknown name or a type not derived from
            // BehaviorConfigs makes this or the next line throw.
            this._subConfig = Activator.CreateInstance(Type.GetType(typeName), Assets) as BehaviorConfigs;
            this._subConfig.FromCommonScript_mono(script, this, forcePassive);
            this._subConfig.FromScript_mono(script, forcePassive);
        }
        private void FormAnimation(System.Security.SecurityElement x)
        {
            // Only "动画" children are taken, and their "name" attributes are appended in document
            // order.
            if (x.Children == null || x.Children.Count < 1) return;
            foreach (System.Security.SecurityElement item in x.Children)
            {
                if (item.Tag != "动画") continue;
                this._listAnim.Add(item.Attribute("name"));
            }
        }

        /// <summary>
        /// Each "特效" child is added both as a timed effect and as an asset name, so effect files
        /// are included in the asset set.
        /// </summary>
        private void FormEffects(System.Security.SecurityElement x)
        {
            if (x.Children == null || x.Children.Count < 1) return;
            foreach (System.Security.SecurityElement item in x.Children)
            {
                if (item.Tag != "特效") continue;
                string effectName = item.Attribute("name");
                this.AddEffect(effectName, MonoXmlUtils.ReadDouble(item, "delay"));
                this.Assets.Add(effectName);
            }
        }




        private void FormDoType(System.Security.SecurityElement x, bool forcePassive)
        {
            // Values other than "指向性" and "无目标" leave the directivity settings as they were.
            switch (MonoXmlUtils.ReadString(x, "value"))
            {
                case "指向性": this.FormDirectivityConditions(x, forcePassive); break;
                case "无目标": this.FormNoTarget(x); break;
            }
        }

        private void FormDirectivityConditions(System.Security.SecurityElement x, bool forcePassive)
        {
            // A fresh condition object with its defaults replaces any earlier one, so only the
            // last "指向性" block counts.
            this._directivityConditions = new DirectivityCondition();
            if (x.Children != null)
                foreach (System.Security.SecurityElement item in x.Children)
                {
                    if (item.Tag != "目标条件") continue;
                    // Within a "目标条件" block, each known tag overwrites one default field; unknown
                    // tags are ignored.
                    foreach (System.Security.SecurityElement condition in item.Children)
                    {
                        switch (condition.Tag)
                        {
                            case "阵营类型":
                                DirectivityConditions.RelationType = (BattleRoleDef.eRoleRelationType)MonoXmlUtils.ReadEnum(condition, "value", typeof(BattleRoleDef.eRoleRelationType));
                                break;
                            case "无视类型": this.DirectivityConditions.IgnoreType = MonoXmlUtils.ReadEnumMask(condition, "value", typeof(BattleRoleDef.eRoleUnitType)); break;
                            case "判定类型": this.DirectivityConditions.SelectType = (BattleRoleDef.eTargetSelectType)MonoXmlUtils.ReadEnum(condition, "value", typeof(BattleRoleDef.eTargetSelectType)); break;
                            case "排序方式": this.DirectivityConditions.SortType = (BattleRoleDef.eSortType)MonoXmlUtils.ReadEnum(condition, "value", typeof(BattleRoleDef.eSortType)); break;
                            case "站位限定": this.DirectivityConditions.PosLimitMask = MonoXmlUtils.ReadEnumMask(condition, "value", typeof(BattleRoleDef.eRolePosType)); break;
                            // Replaces the default distance of 6 with a level-dependent value.
                            case "判定距离": this.DirectivityConditions.Distance = MonoXmlUtils.ReadDoubleLevel(condition, "value", forcePassive); break;
                        }
                    }
                }
            this._isDirectivity = true;
        }
        private void FormNoTarget(System.Security.SecurityElement x)
        {
            if (x.Children != null)
                foreach (System.Security.SecurityElement item in x.Children)
                {
                    if (item.Tag == "技能朝向")
                        this._nonDirectivityFaceType = (BattleRoleDef.eNonDirectivityFaceType)MonoXmlUtils.ReadEnum(item, "value", typeof(BattleRoleDef.eNonDirectivityFaceType));
                }
            // Turns directivity off but leaves any earlier _directivityConditions in place.
            this._isDirectivity = false;
        }


        /// <summary>
        /// 创建实例
        /// </summary>
        /// <returns>Behavior</returns>
        public override object CreateInstance(uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            // Delegates to the sub config with this config, so common fields stay reachable;
            // skillDB is not passed on.
            return _subConfig.CreateInstance(this, level, passiveLevel, extraLv);
        }
    }

    /// <summary>
    /// Behavior sub config for passive skills, chosen when the type attribute is "PassiveBehavior".
    /// </summary>
    public class Passive : SkillBehaviorConfig.BehaviorConfigs
    {
        //有效的类型为：技能触发,Buff,临时技能,临时Buff

        private List<ISkillData> pSkills = new List<ISkillData>();
        public List<ISkillData> PSkills { get { return pSkills; } }
        public Passive(HashSet<string> assets) : base(assets) { }
        /// <summary>
        /// Each "技能" child is loaded through SkillLoader with the shared asset set; other tags are
        /// ignored, and repeated calls keep appending to PSkills.
        /// </summary>
        public override void FromScript_mono(object script, bool forcePassive)
        {
            var cfg = (System.Security.SecurityElement)script;
            foreach (System.Security.SecurityElement item in cfg.Children)
            {
                switch (item.Tag)
                {
                    case "技能": this.PSkills.Add(SkillLoader.LoadSkill(item, assets, forcePassive)); break;
                  
                }
            }

            //暂不支持Buff,临时技能,临时Buff
        }

        public override object CreateInstance(SkillBehaviorConfig behavior, uint level, uint passiveLevel, uint extraLv)
        {
            // Builds one PassiveBehavior and fills it with an instance of each loaded skill at the
            // same levels, in load order.
            PassiveBehavior pb = new PassiveBehavior(behavior.ID, level, passiveLevel, extraLv, behavior);

            foreach (ISkillData item in this.PSkills)
                pb.Skills.Add(item.GetInstance(level, passiveLevel, extraLv));

            return pb;
        }


    }
}
