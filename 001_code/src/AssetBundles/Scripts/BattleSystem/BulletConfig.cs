/*
 * Loads a bullet definition from an XML script element and builds live Bullet objects from it.
 * FromScript_mono reads the type attribute to pick a per-kind BulletConfigs helper. That helper
 * first fills the shared fields of this BulletConfig through FromCommonScript_mono, then reads its
 * own parameters. CreateInstance later asks the helper for the concrete bullet, copies the shared
 * fields onto it evaluated at the given level, passive level and extra level, and attaches the
 * skills stored per bullet event. The helper lives in bulletCfgImpl, so FromScript_mono has to run
 * before CreateInstance.
 */
namespace BattleSystem
{
    using System.Collections.Generic;
    using System.Security;

    public class BulletConfig : ScriptConfig
    {
        /// <summary>
        /// Base for the per-kind helpers. Each is built with its owning config's asset set, so
        /// skills it loads record their assets in the same set that effect paths go into.
        /// </summary>
        public abstract class BulletConfigs
        {
            protected HashSet<string> assets;

            public abstract void FromScript_mono(object script, bool passive);

            public abstract object CreateInstance(BulletConfig cfg, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB);

            protected ConfigManager manager
            {
                get { return ConfigManager.Instance; }
            }

            public BulletConfigs(HashSet<string> assets)
            {
                this.assets = assets;
            }

            /// <summary>
            /// Walks the direct children of the bullet element, writes each recognised tag into
            /// cfg, and returns that same cfg. Unknown tags and the script-parameters child are
            /// skipped here, because the helper's own FromScript_mono reads that child. A plain tag
            /// that appears twice overwrites the earlier value. Event tags instead append to their
            /// event's skill list each time.
            /// </summary>
            public BulletConfig FromCommonScript_mono(object script, BulletConfig cfg, bool forcePassive)
            {
                var root = script as SecurityElement;
                uint eventType;
                foreach (SecurityElement node in root.Children)
                {
                    // eventType is reset for every node so the fall-through below yields a fixed
                    // index. The explosion tag adds 2 and jumps to the hit case, giving 2. The
                    // timed-trigger tag adds 1, giving 1. The hit tag itself gives 0.
                    eventType = 0;
                    switch (node.Tag)
                    {
                        case "子弹名":
                            cfg.BulletName = Mono.Xml.MonoXmlUtils.ReadString(node, @"value");
                            break;
                        case "延迟时间":
                            cfg.DelayTime = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(node, @"value", forcePassive);
                            break;
                        case "特效名":
                            cfg.StartEffectPath = Mono.Xml.MonoXmlUtils.ReadString(node, @"start");
                            cfg.ContinueEffectPath = Mono.Xml.MonoXmlUtils.ReadString(node, @"continue");
                            cfg.EndEffectPath = Mono.Xml.MonoXmlUtils.ReadString(node, @"end");
                            // The set keeps each path once, so an effect used for both start and
                            // end is recorded a single time.
                            cfg.Assets.Add(cfg.StartEffectPath);
                            cfg.Assets.Add(cfg.ContinueEffectPath);
                            cfg.Assets.Add(cfg.EndEffectPath);
                            break;
                        case "持续时间":
                            cfg.TimeOut = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(node, @"value", forcePassive);
                            break;
                        case "建筑阻挡":
                            cfg.StopOnBuilding = Mono.Xml.MonoXmlUtils.ReadBool(node, @"value");
                            break;
                        case "子弹速度":
                            cfg.Speed = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(node, @"value", forcePassive);
                            break;
                        case "子弹爆炸":
                            eventType += 2;
                            goto case "子弹命中";
                        case "子弹定时触发":
                            eventType += 1;
                            goto case "子弹命中";
                        case "子弹命中":
                            // The event index selects which slot of cfg.EventSkills receives the
                            // skills. It must stay below Bullet.eBulletEvent.Count, the number of
                            // slots the constructor creates.
                            loadBulletEvent(node, (Bullet.eBulletEvent) eventType, cfg, forcePassive);
                            break;
                        case "概率变化":
                            cfg.OddsValue = Mono.Xml.MonoXmlUtils.ReadArray<double>(node, @"value");
                            break;
                        case "强制发射高度":
                            cfg.ForceStartHeight = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(node, @"value", forcePassive);
                            break;
                        case "强制终点高度":
                            cfg.ForceEndHeight = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(node, @"value", forcePassive);
                            break;
                        case "脚本参数":
                            break;
                        default:
                            break;
                    }
                }
                return cfg;
            }

            /// <summary>
            /// Fills the skill list for one event slot of cfg.EventSkills. Skill children are
            /// appended in document order. Effect children are gathered into one
            /// DirectivitySkillData, which is appended last even when the node has no effect
            /// children. Collision radius, max hit, position mask and trigger interval are stored
            /// on cfg itself rather than per event, so if several event nodes set them, the last
            /// one parsed wins.
            /// </summary>
            private void loadBulletEvent(SecurityElement root, Bullet.eBulletEvent type, BulletConfig cfg, bool forcePassive)
            {
                var list = cfg.EventSkills[(int) type];
                DirectivitySkillData effectSkill = new DirectivitySkillData();

                foreach (SecurityElement t in root.Children)
                {
                    switch (t.Tag)
                    {
                        case "碰撞半径":
                            cfg.CollisionRadius = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(t, @"value", forcePassive);
                            break;
                        case "最大命中":
                            cfg.MaxHit = Mono.Xml.MonoXmlUtils.ReadUintLevel(t, @"value", forcePassive);
                            break;
                        case "站位限定":
                            cfg.PosLimitMask = Mono.Xml.MonoXmlUtils.ReadEnumMask(t, @"value", typeof(BattleRoleDef.eRolePosType));
                            break;
                        case "触发间隔":
                            cfg.TriggerInterval = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(t, @"value", forcePassive);
                            break;
                        case "技能":
                            // 兼容新老写法
                            ISkillData impl = SkillLoader.LoadSkill(t, this.assets, forcePassive);
                            list.Add(impl);
                            break;
                        case "效果":
                            // BattleEffectConfig
                            effectSkill.SkillEffects.Add(loadEffect(t, cfg.Assets, forcePassive));
                            break;
                        default:
                            break;
                    }
                }

                list.Add(effectSkill);
            }

            /// <summary>
            /// Resolves an effect child to a BattleEffectConfig through ConfigManager by its id
            /// attribute. The passive flag passed on is true when the id read marks it as forced
            /// passive or when the caller's flag is already set. For example, a false caller flag
            /// and a forced id still give true.
            /// </summary>
            private BattleEffectConfig loadEffect(SecurityElement root, HashSet<string> assets, bool passive)
            {
                bool forcePassive, extraLevel;
                uint id = Mono.Xml.MonoXmlUtils.ReadID(root, @"id", out forcePassive, out extraLevel);
                return manager.Get(ConfigManager.eConfigType.BattleEffectConfig, id, assets,
                    0,
                    forcePassive ? true : passive, true) as BattleEffectConfig;
            }
        }

        /// <summary>
        /// Per-kind helper chosen from the type attribute. It is null until FromScript_mono assigns
        /// it, and both the common parse and CreateInstance go through it.
        /// </summary>
        protected BulletConfigs bulletCfgImpl;

        private bool stopOnBuilding;

        private string scriptType;

        private LevelVar<double> timeOut;

        private LevelVar<double> speed;

        private string bulletName;

        private string startEffectPath;

        private string continueEffectPath;

        private string endEffectPath;

        private LevelVar<uint> maxHit;

        private LevelVar<double> triggerInterval;

        private LevelVar<double> collisionRadius;

        private List<List<ISkillData>> eventSkills;

        private uint posLimitMask;

        private LevelVar<double> delayTime;

        public bool StopOnBuilding
        {
            get { return stopOnBuilding; }
            protected set { stopOnBuilding = value; }
        }

        public string ScriptType
        {
            get { return scriptType; }
            protected set { scriptType = value; }
        }

        public LevelVar<double> TimeOut
        {
            get { return timeOut; }
            protected set { timeOut = value; }
        }

        public LevelVar<double> Speed
        {
            get { return speed; }
            protected set { speed = value; }
        }

        public string BulletName
        {
            get { return bulletName; }
            protected set { bulletName = value; }
        }

        public string StartEffectPath
        {
            get { return startEffectPath; }
            protected set { startEffectPath = value; }
        }

        public string ContinueEffectPath
        {
            get { return continueEffectPath; }
            protected set { continueEffectPath = value; }
        }

        public string EndEffectPath
        {
            get { return endEffectPath; }
            protected set { endEffectPath = value; }
        }

        public LevelVar<uint> MaxHit
        {
            get { return maxHit; }
            protected set { maxHit = value; }
        }

        public LevelVar<double> TriggerInterval
        {
            get { return triggerInterval; }
            protected set { triggerInterval = value; }
        }

        public LevelVar<double> CollisionRadius
        {
            get { return collisionRadius; }
            protected set { collisionRadius = value; }
        }

        public List<List<ISkillData>> EventSkills
        {
            get { return eventSkills; }
            protected set { eventSkills = value; }
        }

        /// <summary>
        /// <see cref="BattleRoleDef.eRolePosType"/>
        /// </summary>
        public uint PosLimitMask
        {
            get { return posLimitMask; }
            protected set { posLimitMask = value; }
        }

        public LevelVar<double> DelayTime
        {
            get { return delayTime; }
            protected set { delayTime = value; }
        }

        protected ConfigManager manager
        {
            get { return ConfigManager.Instance; }
        }

        public LevelVar<double> ForceStartHeight
        {
            get { return forceStartHeight; }
            protected set { forceStartHeight = value; }
        }

        public LevelVar<double> ForceEndHeight
        {
            get { return forceEndHeight; }
            protected set { forceEndHeight = value; }
        }

        public double[] OddsValue
        {
            get { return oddsValue; }
            protected set { oddsValue = value; }
        }

        private LevelVar<double> forceStartHeight;

        private LevelVar<double> forceEndHeight;

        private double[] oddsValue;

        /// <summary>
        /// Every level value starts at zero and the odds array starts empty, so fields the script
        /// never sets still evaluate to zero. The position mask starts with all bits set.
        /// EventSkills gets one empty list per eBulletEvent value below Count, which lets
        /// loadBulletEvent index it directly by event.
        /// </summary>
        public BulletConfig(uint id) : base(id)
        {
            this.oddsValue = new double[0];
            this.DelayTime = LevelVar<double>.ZERO;
            this.TimeOut = LevelVar<double>.ZERO;
            this.Speed = LevelVar<double>.ZERO;
            this.MaxHit = LevelVar<uint>.ZERO;
            this.TriggerInterval = LevelVar<double>.ZERO;
            this.CollisionRadius = LevelVar<double>.ZERO;
            this.ForceStartHeight = LevelVar<double>.ZERO;
            this.ForceEndHeight = LevelVar<double>.ZERO;
            this.PosLimitMask = uint.MaxValue;
            this.EventSkills = new List<List<ISkillData>>();
            for (var i = 0; i < (int)Bullet.eBulletEvent.Count; i++)
            {
                this.EventSkills.Add(new List<ISkillData>());
            }
        }

        /// <summary>
        /// Same defaults as the uint constructor. The id is cast to uint, so a negative int wraps
        /// to a large value: for example, -1 becomes 4294967295.
        /// </summary>
        public BulletConfig(int id) : base((uint)id)
        {
            this.oddsValue = new double[0];
            this.DelayTime = LevelVar<double>.ZERO;
            this.TimeOut = LevelVar<double>.ZERO;
            this.Speed = LevelVar<double>.ZERO;
            this.MaxHit = LevelVar<uint>.ZERO;
            this.TriggerInterval = LevelVar<double>.ZERO;
            this.CollisionRadius = LevelVar<double>.ZERO;
            this.ForceStartHeight = LevelVar<double>.ZERO;
            this.ForceEndHeight = LevelVar<double>.ZERO;
            this.PosLimitMask = uint.MaxValue;
            this.EventSkills = new List<List<ISkillData>>();
            for (var i = 0; i < (int)Bullet.eBulletEvent.Count; i++)
            {
                this.EventSkills.Add(new List<ISkillData>());
            }
        }

        /// <summary>
        /// The helper is built with this config's asset set. Order matters here: the common pass
        /// fills the shared fields and event skills first, then the helper reads its own parameter
        /// child from the same element.
        /// </summary>
        public override void FromScript_mono(object script, bool forcePassive)
        {
            var element = (SecurityElement) script;
            this.ScriptType = Mono.Xml.MonoXmlUtils.ReadString(element, "type");
            switch (this.ScriptType)
            {
                case "TrackBullet":
                    this.bulletCfgImpl = new Track(Assets);
                    break;
                case "PunctureBullet":
                    this.bulletCfgImpl = new Puncture(Assets);
                    break;
                case "ChainBullet":
                    this.bulletCfgImpl = new Chain(Assets);
                    break;
                case "FrozenOrbBullet":
                    this.bulletCfgImpl = new FrozenOrb(Assets);
                    break;
                case "FocusBullet":
                    this.bulletCfgImpl = new Focus(Assets);
                    break;
                case "RoveBullet":
                    this.bulletCfgImpl = new Rove(Assets);
                    break;
                case "ParabolaBullet":
                    this.bulletCfgImpl = new Parabola(Assets);
                    break;
                case "BoomerangBullet":
                    this.bulletCfgImpl = new Boomerang(Assets);
                    break;
            }
            this.bulletCfgImpl.FromCommonScript_mono(script, this, forcePassive);
            this.bulletCfgImpl.FromScript_mono(script, forcePassive);
        }

        /// <summary>
        /// The helper builds the concrete bullet from this config and the three levels, and the
        /// result is treated as a Bullet. Each shared level value is then evaluated once at level,
        /// passiveLevel and extraLv. Effect paths, the position mask and the building flag are
        /// copied unchanged.
        /// </summary>
        public override object CreateInstance(uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            var bullet = this.bulletCfgImpl.CreateInstance(this, level, passiveLevel, extraLv, skillDB) as Bullet;
            bullet.TimeOut = this.TimeOut.Get(level, passiveLevel, extraLv);
            bullet.Speed = this.Speed.Get(level, passiveLevel, extraLv);
            bullet.StartEffect = this.StartEffectPath;
            bullet.ContinueEffect = this.ContinueEffectPath;
            bullet.EndEffect = this.EndEffectPath;
            bullet.MaxHitCount = this.MaxHit.Get(level, passiveLevel, extraLv);
            bullet.TriggerInterval = this.TriggerInterval.Get(level, passiveLevel, extraLv);
            bullet.CollisionRadius = this.CollisionRadius.Get(level, passiveLevel, extraLv);
            bullet.PosLimitMask = this.PosLimitMask;
            bullet.StopOnBuilding = this.StopOnBuilding;
            bullet.DelayTime = this.DelayTime.Get(level, passiveLevel, extraLv);
            bullet.ForceStartHeight = this.ForceStartHeight.Get(level, passiveLevel, extraLv);
            bullet.ForceEndHeight = this.ForceEndHeight.Get(level, passiveLevel, extraLv);
            // 命中技能
            for (int i = 0; i < this.EventSkills.Count; i++)
            {
                // Each stored skill data is instantiated at the same three levels and added on its
                // own under the event it was stored for. The list index is cast back to
                // eBulletEvent, which matches the index loadBulletEvent used when storing it.
                foreach (var j in this.EventSkills[i].ToArray())
                {
                    bullet.AddBulletSkills((Bullet.eBulletEvent) i, new IBattleSkill[] {j.GetInstance(level, passiveLevel, extraLv)});
                }
            }
            return bullet;
        }
    }
}
