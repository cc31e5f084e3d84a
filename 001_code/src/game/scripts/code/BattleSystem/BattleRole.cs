/*
 * Models one combatant in the battle scene. Init builds the behavior table and the aggro,
 * collision and summon subsystems. Each frame, Update then checks scene skills, runs the throttled
 * aggro, collision and AI ticks, counts down cooldowns and finally handles status automatically.
 * Status bits from eRoleStatus drive updateAutoStatus, which turns HP and control states into
 * death, revive, frozen, stun, fascinate or idle behaviors. DoBehavior gates attacks and skills on
 * the current behavior, the scene's super-skill order and CdManager, and starts cooldowns after a
 * success. Effects are kept in uint-keyed groups: clearing them only flags them Disperse, and
 * AddEffects filters them through immunity effects.
 */
using System.Collections.Generic;
using System.Text;
using BehaviorType = BattleSystem.BattleRole.eBehaviorType;
namespace BattleSystem
{

    public class BattleRole : BattleAvatar
    {
        /// <summary>
        /// Sid of the role that casts the HulaoOffSceneSkill entries and whose Data holds their use
        /// counters. CheckDragonSkillUse parses it to uint, so it must stay numeric text.
        /// </summary>
        public const string HULAO_OFF_ID = "1000001";
        /// <summary>
        /// Sid of the role that casts the DragonSceneSkill entries, parsed the same way as
        /// HULAO_OFF_ID.
        /// </summary>
        public const string DRAGON_ID = "2000001";
        /// <summary>
        /// Bit flags combined in one status mask and tested with StatusCheck, so a role can hold
        /// several at once. updateAutoStatus resolves control states in the order Death, Freeze,
        /// Stun, Polymorph, Fascinate.
        /// </summary>
        public enum eRoleStatus : uint
        {
            Normal = 0x00000000U, //正常状态
            Death = 0x00000001U, //死亡状态
            Stiff = 0x00000002U, //不能使用技能和移动
            Stillness = 0x00000004U, //不能移动，源于硬直 和女神静立
            Reserved = 0x00000080U, //保留
            Stun = 0x00000100U,    //眩晕
            Freeze = 0x00000200U,  //冰冻
            Slow = 0x00000400U,    //减速
            Poison = 0x00000800U,  //中毒
            Burn = 0x00001000U,    // 灼烧
            Bleed = 0x00002000U,   //流血
            Fascinate = 0x00004000U, //魅惑
            Palsy = 0x00008000U,   //麻痹
            Silence = 0x00010000U, //沉默
            Shield = 0x00020000U,  //护盾
            Rejuvenate = 0x00040000U, //回春
            BackDamage = 0x00080000U,  //反伤
            ShallowGrave = 0x00100000U, //假死等复活
            Disarm = 0x00200000U,       //缴械
            Polymorph = 0x00400000U,    //变形
            Timid = 0x00800000U,        // 怯战
            Revive = 0x01000000U,
        }

        /// <summary>
        /// Keys into BattleBehaviors. Init registers only Idle, Move, Stiff, Death, Frozen, Stun
        /// and Fascinate; the other keys are absent until assigned.
        /// </summary>
        public enum eBehaviorType
        {
            Idle,
            Move,
            Stiff,
            Death,
            Stun,
            Frozen,
            Fascinate,
            Attack,
            AttackEx,
            Skill,
            SuperSkill,
            ExtendSkill,
        };

        /// <summary>
        /// Pairs a scene skill with its cast cap. A UseLimit of zero or less means
        /// CheckDragonSkillUse never stops the skill on its use count.
        /// </summary>
        public class SceneSkillInfo
        {
            public SkillConfigBehavior Skill;
            public int UseLimit;

            public SceneSkillInfo(SkillConfigBehavior skill, int useLimit)
            {
                Skill = skill;
                UseLimit = useLimit;
            }
        }

        /// <summary>
        /// Set false when a behavior with nonzero Duration starts and true when one ends. This
        /// makes the AI decide again once a timed behavior finishes, even if the AI status did not
        /// change.
        /// </summary>
        protected bool aiUpdateNeeded = true;
        /// <summary>
        /// Changed through SetAIEnable. When false, Update skips AI ticks and DoBehavior skips the
        /// super-skill order checks.
        /// </summary>
        protected bool aiEnable = true;
        public Dictionary<eBehaviorType, BattleBehavior> BattleBehaviors = new Dictionary<eBehaviorType, BattleBehavior>();
        public BattleCollision Collision;
        public AI AI;
        public List<DamageWeakenEffect> AllDamageWeakenEffects = new List<DamageWeakenEffect>();
        private List<ShieldEffect> allShield;
        public List<BackDamageEffect> AllBackDamages;

        public List<BackDamageResistEffect> AllBackDamageResists;
        public List<InmunityEffect> AllInmunityEffects;

        /// <summary>
        /// While this queue is non-empty, DoBehavior refuses attack, skill and super-skill
        /// behaviors.
        /// </summary>
        public Queue<BattleBehavior> DisposableSkills = new Queue<BattleBehavior>();  //战斗中临时添加的技能，战斗结束后释放就行了

        public BattleAvatar KilledBy;
        public double HealFactor = 1.0;//增益效果影响后的治疗转换系数.

        public double ExAtkOdds = 0.5;
        //冷却因子
        public double CdFactor = 1.0;
        public double AtkSpeedFactor = 1.0;

        /// <summary>
        /// The timers start at double.MaxValue, so the first active Update already exceeds each
        /// interval and runs aggro, collision and AI at once. Each timer resets to 0 when it fires.
        /// </summary>
        protected double AITriggerPassed = double.MaxValue;
        /// <summary>
        /// Seconds between AI ticks. A tick fires on the first frame where the accumulated time is
        /// strictly greater than this value.
        /// </summary>
        protected double AITriggerInterval = 0.3;
        protected double AggroTriggerPassed = double.MaxValue;
        protected double AggroTriggerInterval = 0.2;
        protected double CollisionTriggerPassed = double.MaxValue;
        protected double CollisionTriggerInterval = 0.4;

        private CdManager _cdManager;
        private uint[] _skillPosMask;
        private BattleAggro _aggro;

        public virtual uint[] SkillPosMask {
            get => _skillPosMask;
            set => _skillPosMask = value;
        }

        public bool BeHide = true;
        /// <summary>
        /// Created on first access, so this property never returns null.
        /// </summary>
        public CdManager CdManager
        {
            get
            {
                if (_cdManager == null)
                {
                    _cdManager = new CdManager(this);
                }

                return _cdManager;
            }
        }

        public BattleSummonSys Summon { get; private set; }

        public virtual BattleAggro Aggro
        {
            get
            {
                return _aggro;
            }
            set { _aggro = value; }
        }

        /// <summary>
        /// Scene skills that CheckDragonSkillUse queues on behalf of the role with HULAO_OFF_ID;
        /// DragonSceneSkill below does the same for the role with DRAGON_ID.
        /// </summary>
        public Dictionary<uint, SceneSkillInfo> HulaoOffSceneSkill = new Dictionary<uint, SceneSkillInfo>();
        public Dictionary<uint, SceneSkillInfo> DragonSceneSkill = new Dictionary<uint, SceneSkillInfo>();

        /// <summary>
        /// Creates the list on the first call and returns the same instance afterwards, so callers
        /// can add to it directly. The three accessors below follow the same pattern for fields
        /// that stay null until first accessed.
        /// </summary>
        public List<ShieldEffect> Shields()
        {
            if (allShield == null)
            {
                allShield = new List<ShieldEffect>();
            }
            return allShield;
        }

        public List<BackDamageEffect> BackDamages()
        {
            if (AllBackDamages == null)
            {
                AllBackDamages = new List<BackDamageEffect>();
            }
            return AllBackDamages;
        }

        public List<BackDamageResistEffect> BackDamageResists()
        {
            if (AllBackDamageResists == null)
            {
                AllBackDamageResists = new List<BackDamageResistEffect>();
            }
            return AllBackDamageResists;
        }

        public List<InmunityEffect> InmunityEffects()
        {
            if (AllInmunityEffects == null)
            {
                AllInmunityEffects = new List<InmunityEffect>();
            }
            return AllInmunityEffects;
        }

        /// <summary>
        /// base.Init runs first. The subsystems and the behavior table exist before initBuff adds
        /// the configured starting buffs through AddEffects, and the event hooks are attached last.
        /// </summary>
        public override void Init(BattleBehavior defaultBehavior)
        {
            base.Init(defaultBehavior);
            Aggro = new BattleAggro(this);
            Collision = new BattleCollision(this);
            Summon = new BattleSummonSys(this);
            BattleBehaviors[BehaviorType.Idle] = new IdleBehavior();
            BattleBehaviors[BehaviorType.Move] = new MoveBehavior();
            BattleBehaviors[BehaviorType.Stiff] = new StiffBehavior();
            BattleBehaviors[BehaviorType.Death] = new DeathBehavior();
            BattleBehaviors[BehaviorType.Frozen] = new FrozenBehavior();
            BattleBehaviors[BehaviorType.Stun] = new StunBehavior();
            BattleBehaviors[BehaviorType.Fascinate] = new FascinateBehavior();
            initBuff();
            // args[1] carries the behavior. Only behaviors with nonzero Duration change
            // aiUpdateNeeded, so instant behaviors do not by themselves trigger a new AI decision.
            AddEvent(BattleDef.eBattleAvatarEvent.BehaviorEnd, (args) =>
            {
                BattleBehavior behavior = args[1] as BattleBehavior;
                if (behavior.Duration != 0)
                {
                    aiUpdateNeeded = true;
                }
            });

            AddEvent(BattleDef.eBattleAvatarEvent.BehaviorStart, (args) =>
            {
                BattleBehavior behavior = args[1] as BattleBehavior;
                if (behavior.Duration != 0)
                {
                    aiUpdateNeeded = false;
                }
            });

        }
        /// <summary>
        /// For each Data.InitBuff entry, Sid is parsed as the BattleEffectConfig id and Args are
        /// parsed from strings to uint. uint.Parse throws on non-numeric text, and entries whose
        /// config lookup yields null are skipped.
        /// </summary>
        protected virtual void initBuff()
        {
            if (IsDispose)
                return;
            if (Data.InitBuff != null)
            {
                for (int i = 0; i < Data.InitBuff.Count; i++)
                {
                    var buffCfg = ConfigManager.Instance.Get(ConfigManager.eConfigType.BattleEffectConfig, uint.Parse(Data.InitBuff[i].Sid)) as BattleEffectConfig;
                    if (buffCfg != null)
                    {
                        var args = Data.InitBuff[i].Args;
                        var buff = buffCfg.CreateInstance(uint.Parse(args[0] as string), uint.Parse(args[1] as string), uint.Parse(args[1] as string)) as BattleEffect;
                        buff.Init(this);
                        AddEffects(buff);
                    }
                }
            }
        }
        /// <summary>
        /// Per-frame order: scene-skill check, timer advance, aggro, collision, AI, cooldowns, then
        /// updateAutoStatus. The status behavior is therefore chosen after the AI has acted in the
        /// same frame.
        /// </summary>
        public override void Update()
        {
            base.Update();
            // base.Update still runs for inactive or disposed roles; everything below is skipped
            // for them.
            if (!active || IsDispose)
            {
                return;
            }

            CheckDragonSkillUse();

            AITriggerPassed += BattleDef.SecondsPerFrame;
            AggroTriggerPassed += BattleDef.SecondsPerFrame;
            CollisionTriggerPassed += BattleDef.SecondsPerFrame;

            if (AggroTriggerPassed > AggroTriggerInterval)
            {
                AggroTriggerPassed = 0;
                Aggro.Update();
            }

            // While Collision.IsActive is true the collision check runs every frame; otherwise it
            // runs once the interval has passed.
            if (CollisionTriggerPassed > CollisionTriggerInterval || Collision.IsActive)
            {
                CollisionTriggerPassed = 0;
                Collision.update();
            }

            if (AI != null && aiEnable && AITriggerPassed > AITriggerInterval)
            {
                AITriggerPassed = 0;
                AI.Update();
                // The AI ticks on its interval, but a new decision is made only when the current
                // behavior has zero Duration or is a StiffBehavior. It also needs either an AI
                // status change or aiUpdateNeeded.
                if ((CurrentBehavior.Duration == 0 || CurrentBehavior is StiffBehavior) && (AI.StatusChanged || aiUpdateNeeded))
                {
                    AI.DoDecision();
                }
            }

            // Cooldowns freeze while a super skill is active or the scene is paused, because
            // CdManager.Update is what counts them down.
            if(!Scene.SuperSkillActive)
            {
                if(!Scene.Pause)
                {
                    CdManager.Update();
                }
            }         

            updateAutoStatus();
        }

        /// <summary>
        /// Queues scene skills for the two special roles, which are looked up by Sid. It returns at
        /// once when this role has any FuseSkill entries, and a block does nothing when its role is
        /// not in the scene. Both blocks apply the same checks in order: use count under the cap, a
        /// non-null UseCondition, CheckCastCondition on the special role, then the sub-conditions.
        /// </summary>
        private void CheckDragonSkillUse()
        {
            if (Data.FuseSkill != null && Data.FuseSkill.Count > 0)
                return;

            if (HulaoOffSceneSkill != null)
            {
                BattleRole role = Scene.GetRoleBySid(uint.Parse(HULAO_OFF_ID));
                if (role != null)
                {
                    foreach (var kv in HulaoOffSceneSkill)
                    {
                        // The counter is read from the special role's Data, not this role's, under
                        // a key built from the skill config ID. For example, with UseLimit 2 and a
                        // stored count of 2, the entry is skipped.
                        string key = string.Format("dragon_cast_{0}_count", kv.Value.Skill.Config.ID);
                        uint count = role.Data.GetUserData(key);

                        if (kv.Value.UseLimit > 0 && count >= kv.Value.UseLimit)
                        {
                            continue;
                        }

                        var condition = kv.Value.Skill.Config.UseCondition;
                        if (condition == null)
                            continue;

                        // canUse starts from CheckCastCondition, and the loop then overwrites it
                        // with each IUseSkillCondition result, stopping at the first true one. The
                        // skill qualifies if any sub-condition passes, or if the list holds no
                        // IUseSkillCondition at all. If every such sub-condition fails, the last
                        // false result stands.
                        bool canUse = kv.Value.Skill.CheckCastCondition(role);
                        if (!canUse)
                            continue;

                        List<SkillCondition> conditionList = condition.Conditions;
                        for (int i = 0; i < conditionList.Count; i++)
                        {
                            IUseSkillCondition subCondition = conditionList[i] as IUseSkillCondition;
                            if (subCondition == null)
                                continue;

                            canUse = subCondition.checkCondition(Scene, kv.Value.Skill.ID.ToString(), role.Faction);
                            if (canUse)
                                break;
                        }

                        if (canUse)
                        {
                            // The command names the special role as caster at combo index 1, but
                            // selectPos comes from this role's own position mask.
                            BattleDef.BattleCmdData cmdData = new BattleDef.BattleCmdData();
                            cmdData.casterFaction = role.Faction;
                            cmdData.casterType = (int)EffectSystem.eAdapterId.Role;
                            cmdData.casterUid = role.Uid;
                            cmdData.skillId = kv.Value.Skill.ID;
                            cmdData.comboIndex = 1;
                            cmdData.sid = role.Data.Sid;
                            cmdData.targetFaction = 0;
                            cmdData.skillLevel = kv.Value.Skill.Level;
                            cmdData.selectPos = (int)Data.DB.PosTypeMask();

                            // DragonCmdQueue holds one command per caster Uid. A later qualifying
                            // entry, whether from this loop or from another role's Update,
                            // replaces the earlier one.
                            if (Scene.DragonCmdQueue.ContainsKey(role.Uid))
                            {
                                Scene.DragonCmdQueue[role.Uid] = cmdData;
                            }
                            else
                            {
                                Scene.DragonCmdQueue.Add(role.Uid, cmdData);
                            }
                        }
                    }
                }
            }

            // Same procedure as the block above, applied to DragonSceneSkill and the role with
            // DRAGON_ID.
            if (DragonSceneSkill != null)
            {
                BattleRole role = Scene.GetRoleBySid(uint.Parse(DRAGON_ID));
                if (role != null)
                {
                    foreach (var kv in DragonSceneSkill)
                    {
                        string key = string.Format("dragon_cast_{0}_count", kv.Value.Skill.Config.ID);
                        uint count = role.Data.GetUserData(key);

                        if (kv.Value.UseLimit > 0 && count >= kv.Value.UseLimit)
                        {
                            continue;
                        }

                        var condition = kv.Value.Skill.Config.UseCondition;
                        if (condition == null)
                            continue;

                        bool canUse = kv.Value.Skill.CheckCastCondition(role);
                        if (!canUse)
                            continue;

                        List<SkillCondition> conditionList = condition.Conditions;
                        for (int i = 0; i < conditionList.Count; i++)
                        {
                            IUseSkillCondition subCondition = conditionList[i] as IUseSkillCondition;
                            if (subCondition == null)
                                continue;

                            canUse = subCondition.checkCondition(Scene, kv.Value.Skill.ID.ToString(), role.Faction);
                            if (canUse)
                                break;
                        }

                        if (canUse)
                        {
                            BattleDef.BattleCmdData cmdData = new BattleDef.BattleCmdData();
                            cmdData.casterFaction = role.Faction;
                            cmdData.casterType = (int)EffectSystem.eAdapterId.Role;
                            cmdData.casterUid = role.Uid;
                            cmdData.skillId = kv.Value.Skill.ID;
                            cmdData.comboIndex = 1;
                            cmdData.sid = role.Data.Sid;
                            cmdData.targetFaction = 0;
                            cmdData.skillLevel = kv.Value.Skill.Level;
                            cmdData.selectPos = (int)Data.DB.PosTypeMask();

                            if (Scene.DragonCmdQueue.ContainsKey(role.Uid))
                            {
                                Scene.DragonCmdQueue[role.Uid] = cmdData;
                            }
                            else
                            {
                                Scene.DragonCmdQueue.Add(role.Uid, cmdData);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 清理BattleEffect
        /// </summary>
        /// <param name="excludeDeath">是否排除死亡技能</param> 
        public void ClearEffects(bool excludeDeath = true, bool isDisper = false, uint disperMask = 0)
        {

            // Only sets Disperse on matching effects and removes nothing from the groups here.
            // Without isDisper, excludeDeath true spares DeadEffect and SceneEventEffect, and
            // false marks every effect. With isDisper, only effects whose EffectGroupMask shares a
            // bit with disperMask are marked, and a disperMask of 0 marks nothing.
            foreach (KeyValuePair<uint, LinkedList<BattleEffect>> kv in effects)
            {
                foreach (var effect in kv.Value)
                {
                    if (!isDisper)
                    {
                        if (!excludeDeath || (!(effect is DeadEffect) && !(effect is SceneEventEffect)))
                        {
                            effect.Disperse = true;
                        }
                    }
                    else
                    {
                        if (disperMask != 0 && (effect.EffectGroupMask & disperMask) != 0)
                        {
                            effect.Disperse = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 根据ID清理BattleEffect
        /// </summary>
        /// <param name="id">EffectID</param>
        public void ClearEffect(uint id)
        {
            // Marks every effect with this ID in every group, not just the first match.
            foreach (KeyValuePair<uint, LinkedList<BattleEffect>> kv in effects)
            {
                foreach (var effect in kv.Value)
                {
                    if (effect.ID == id)
                    {
                        effect.Disperse = true;
                    }
                }
            }
        }

        public void ClearDeathEffect()
        {
            // Marks only DeathEffect instances, the type updateAutoStatus adds when HP reaches 0
            // or below.
            foreach (KeyValuePair<uint, LinkedList<BattleEffect>> kv in effects)
            {
                foreach (var effect in kv.Value)
                {
                    if (effect is DeathEffect)
                    {
                        effect.Disperse = true;
                    }
                }
            }
        }

        /// <summary>
        /// The first part turns HP at or below 0 into either ShallowGrave survival or a
        /// DeathEffect. Unless a super skill is playing, the rest maps the highest-priority control
        /// status onto a behavior. Each branch compares the current behavior ID first, so a
        /// behavior that is already running is not started again.
        /// </summary>
        protected void updateAutoStatus()
        {
            if (!StatusCheck((uint)eRoleStatus.Death) && Data[BattleRoleDef.eRoleProp.Hp] <= 0)
            {
                if (StatusCheck((uint)eRoleStatus.ShallowGrave))
                {
                    // ShallowGrave holds the role at 1 HP instead of dying. For example, HP -30
                    // with ShallowGrave set becomes 1, and no DeathEffect is added.
                    Data.Set(BattleRoleDef.eRoleProp.Hp, 1, false);
                }
                else
                {
                    var effect = new DeathEffect();
                    effect.Init(this);
                    AddEffects(effect);
                }
            }

            // A running super skill is never interrupted by status behaviors, and death or revive
            // handling waits until it ends. The HP check above has already run this frame.
            BattleBehavior superSkill = BattleBehaviors[eBehaviorType.SuperSkill];
            bool isSuperSkill = CurrentBehavior != null && superSkill != null && CurrentBehavior.ID == superSkill.ID;
            if (isSuperSkill)
            {
                return;
            }

            if (StatusCheck((uint)eRoleStatus.Death))
            {
                // Revive outranks dying. The XOR clears the Death bit, which is known to be set
                // here; HP goes to 1 and a Revive event carries the Xp value.
                if(StatusCheck((uint)eRoleStatus.Revive))
                {
                    statusMask ^= (uint)eRoleStatus.Death;
                    data.Set(BattleRoleDef.eRoleProp.Hp,1,false);
                    DispatchEvent(BattleDef.eEvent.Revive, this, Data[BattleRoleDef.eRoleProp.Xp]);
                    return;
                }

                // Entered once per death. ClearEffects with its defaults spares DeadEffect and
                // SceneEventEffect, the Death behavior is forced, and destroy removes the role
                // from the scene 2.5 seconds later.
                if (CurrentBehavior.ID != (uint)BattleRoleDef.eBehaviorType.Death)
                {
                    ClearEffects();
                    DoBehavior(BattleBehaviors[BehaviorType.Death], true);

                    Scene.DelayFrameRun.AddSeconds(2.5, destroy);
                }
            }
            else if (StatusCheck((uint)eRoleStatus.Freeze))
            {
                // Freeze outranks Stun, Polymorph and Fascinate because of the else-if order.
                if (CurrentBehavior.ID != 6u)
                {
                    DoBehavior(BattleBehaviors[BehaviorType.Frozen], true);
                }
            }
            else if (StatusCheck((uint)eRoleStatus.Stun))
            {
                if (CurrentBehavior.ID != 5u)
                {
                    DoBehavior(BattleBehaviors[BehaviorType.Stun], true);
                }
            }
            else if (StatusCheck((uint)eRoleStatus.Polymorph))
            {
                // Polymorph uses the same Stun behavior and the same ID guard as Stun.
                if (CurrentBehavior.ID != 5u)
                {
                    DoBehavior(BattleBehaviors[BehaviorType.Stun], true);
                }
            }
            else if (StatusCheck((uint)eRoleStatus.Fascinate))
            {
                // A fascinated role without an aggro target is forced into the Fascinate behavior.
                // With a target, it only resets to Idle when the current behavior is Death or has
                // ID 5, 6 or 8.
                if (Aggro.Target == null)
                {
                    DoBehavior(BattleBehaviors[BehaviorType.Fascinate], true);
                }
                else
                {
                    if (CurrentBehavior.ID == (uint)BattleRoleDef.eBehaviorType.Death ||
                        CurrentBehavior.ID == 5u ||
                        CurrentBehavior.ID == 6u ||
                        CurrentBehavior.ID == 8u)
                    {
                        DoBehavior(BattleBehaviors[BehaviorType.Idle], true);
                    }
                }
            }
            else if (CurrentBehavior.ID == (uint)BattleRoleDef.eBehaviorType.Death ||
                CurrentBehavior.ID == 5u ||
                CurrentBehavior.ID == 6u ||
                CurrentBehavior.ID == 8u)
            {
                // When no control status remains, a role still in Death or in a behavior with ID
                // 5, 6 or 8 returns to Idle; any other behavior continues.
                DoBehavior(BattleBehaviors[BehaviorType.Idle], true);
            }
        }

        /// <summary>
        /// Scheduled 2.5 seconds after death; removes this role from the scene by Data.Uid.
        /// </summary>
        private void destroy()
        {
            Scene.RemoveRoleByUid(Data.Uid);
        }

        public void SetAI(AI ai)
        {
            AI = ai;
        }

        public void SetAIEnable(bool enable)
        {
            aiEnable = enable;
        }

        /// <summary>
        /// 根据指定查询类型查询相关的对象。
        /// </summary>
        /// <param name="type">查询类型</param>
        /// <param name="buffer">如果传入这个参数则列表内容会被清空并填充查询结果返回，否则会创建一个新的</param>
        /// <param name="ignorType">忽略的对象类型列表</param>
        /// <param name="roleFlagMask">类型掩码：alliesSelf需要该值为1</param>
        /// <returns></returns>
        public virtual List<BattleAvatar> GetInteractiveAvatars(BattleRoleDef.eRoleRelationType type,
            List<BattleAvatar> buffer = null, uint ignorType = 0, bool ignorIsolation = true, int roleFlagMask = 1)
        {
            // Fascinate inverts the relation before querying: Enemy becomes AlliesExceptSelf, and
            // Allies and AlliesExceptSelf become Enemy. Self, All and AllExceptSelf are unchanged.
            if (StatusCheck((uint) eRoleStatus.Fascinate))
            {
                switch (type)
                {
                    case BattleRoleDef.eRoleRelationType.Enemy:
                        type = BattleRoleDef.eRoleRelationType.AlliesExceptSelf;
                        break;
                    case BattleRoleDef.eRoleRelationType.Allies:
                        type = BattleRoleDef.eRoleRelationType.Enemy;
                        break;
                    case BattleRoleDef.eRoleRelationType.AlliesExceptSelf:
                        type = BattleRoleDef.eRoleRelationType.Enemy;
                        break;
                }
            }

            // A buffer passed in is filled through Scene.Query and the same list object is
            // returned.
            buffer = buffer == null ? new List<BattleAvatar>() : buffer;
            switch (type)
            {
                // Self applies only the God check; roleFlagMask and the death and position filters
                // do not apply to it.
                case BattleRoleDef.eRoleRelationType.Self:
                    if (!BattleUtils.checkGod(data[BattleRoleDef.eRoleProp.God], BattleRoleDef.eRoleGodType.All))
                        buffer.Add(this);
                    break;
                case BattleRoleDef.eRoleRelationType.Enemy:
                    // Any faction other than 0 treats faction 0 as the enemy, and faction 0 treats
                    // faction 1 as the enemy.
                    Scene.Query(Faction == 0 ? 1 : 0, buffer, role =>
                    {
                        // Roles with God All, or with a RoleFlagType other than roleFlagMask, are
                        // always excluded. Because && binds tighter than ||, ignorIsolation false
                        // keeps every remaining role, while true also drops dead and inactive
                        // roles and those with the Gurad or Dragon position. The other cases
                        // repeat this filter.
                        if (BattleUtils.checkGod(role.data[BattleRoleDef.eRoleProp.God], BattleRoleDef.eRoleGodType.All) || role.data.DB.RoleFlagType != roleFlagMask)
                            return false;

                        bool normal = !ignorIsolation || !role.StatusCheck((uint)eRoleStatus.Death) && (role.Data.DB.RolePosType != BattleRoleDef.eRolePosType.Gurad && role.Data.DB.RolePosType != BattleRoleDef.eRolePosType.Dragon) &&
                            role.Active;
                        return normal;
                    });
                    break;
                case BattleRoleDef.eRoleRelationType.All:
                    Scene.Query(buffer, role =>
                    {
                        if (BattleUtils.checkGod(role.data[BattleRoleDef.eRoleProp.God], BattleRoleDef.eRoleGodType.All) || role.data.DB.RoleFlagType != roleFlagMask)
                            return false;

                        bool normal = !ignorIsolation || !role.StatusCheck((uint)eRoleStatus.Death) && (role.Data.DB.RolePosType != BattleRoleDef.eRolePosType.Gurad && role.Data.DB.RolePosType != BattleRoleDef.eRolePosType.Dragon) &&
                            role.Active;
                        return normal;
                    });
                    break;
                // AllExceptSelf and AlliesExceptSelf differ from All and Allies only by dropping
                // this instance.
                case BattleRoleDef.eRoleRelationType.AllExceptSelf:
                    Scene.Query(buffer, role =>
                    {
                        if (BattleUtils.checkGod(role.data[BattleRoleDef.eRoleProp.God], BattleRoleDef.eRoleGodType.All) || role.data.DB.RoleFlagType != roleFlagMask) return false;

                        bool normal = !ignorIsolation || !role.StatusCheck((uint)eRoleStatus.Death) && (role.Data.DB.RolePosType != BattleRoleDef.eRolePosType.Gurad && role.Data.DB.RolePosType != BattleRoleDef.eRolePosType.Dragon) &&
                            role.Active;
                        return role == this ? false : normal;
                    });
                    break;
                case BattleRoleDef.eRoleRelationType.Allies:
                    Scene.Query(Faction, buffer, role =>
                    {
                        if (BattleUtils.checkGod(role.data[BattleRoleDef.eRoleProp.God], BattleRoleDef.eRoleGodType.All) || role.data.DB.RoleFlagType != roleFlagMask)
                            return false;

                        bool normal = !ignorIsolation || !role.StatusCheck((uint)eRoleStatus.Death) && (role.Data.DB.RolePosType != BattleRoleDef.eRolePosType.Gurad && role.Data.DB.RolePosType != BattleRoleDef.eRolePosType.Dragon) &&
                            role.Active;
                        return normal;
                    });
                    break;
                case BattleRoleDef.eRoleRelationType.AlliesExceptSelf:
                    Scene.Query(Faction, buffer, role =>
                    {
                        if (BattleUtils.checkGod(role.data[BattleRoleDef.eRoleProp.God], BattleRoleDef.eRoleGodType.All) || role.data.DB.RoleFlagType != roleFlagMask)
                            return false;

                        bool normal = !ignorIsolation || !role.StatusCheck((uint)eRoleStatus.Death) && (role.Data.DB.RolePosType != BattleRoleDef.eRolePosType.Gurad && role.Data.DB.RolePosType != BattleRoleDef.eRolePosType.Dragon) &&
                            role.Active;
                        return role == this ? false : normal;
                    });
                    break;
            }

            // Removes roles whose RoleUnitType shares any bit with ignorType. The i-- keeps the
            // index on the element that shifts into the removed slot, so adjacent matches are not
            // skipped; ignorType 0 removes nothing.
            if (ignorType != 0)
            {
                for (int i = 0; i < buffer.Count; i++)
                {
                    if (((uint)buffer[i].Data.DB.RoleUnitType & ignorType) != 0)
                    {
                        buffer.Remove(buffer[i]);
                        i--;
                    }
                }
            }

            return buffer;
        }

        /// <summary>
        /// Adds three gates before base.DoBehavior. First, attack, skill or super skill is refused
        /// while the current behavior ID is above 9 and is not the attack, or while
        /// DisposableSkills is non-empty. Second, under AutoFight an AI-driven super skill is
        /// refused unless this role matches the one from GetOrderFirst. Third, any behavior with
        /// remaining cooldown is refused.
        /// </summary>
        public override bool DoBehavior(BattleBehavior behavior, bool forceInterrupt = false)
        {
            BattleBehavior attack, skill, superSkill;
            BattleRole nextSuperSkillRole = null;

            if (behavior == null)
            {
                return false;
            }

            // Behavior kinds are recognized by matching IDs against this role's table, so another
            // object with the same ID counts as the same kind.
            var isSuperSkill = BattleBehaviors.TryGetValue(eBehaviorType.SuperSkill, out superSkill) && superSkill != null && behavior.ID == superSkill.ID;
            var isSkill = BattleBehaviors.TryGetValue(eBehaviorType.Skill, out skill) && skill != null && behavior.ID == skill.ID;
            var isAttack = BattleBehaviors.TryGetValue(eBehaviorType.Attack, out attack) && attack != null && behavior.ID == attack.ID;

            if (isSuperSkill || isSkill || isAttack)
            {
                if ((CurrentBehavior.ID > 9 && CurrentBehavior.ID != attack.ID) || DisposableSkills.Count > 0)
                {
                    return false;
                }
            }

            if (Scene.SuperSkillOrder.Count > 0)
            {
                nextSuperSkillRole = Scene.GetOrderFirst();

            }
            // Only roles with an AI and aiEnable follow the order. The check compares DB.id, so a
            // role whose DB.id equals the one from GetOrderFirst also passes.
            if (Scene.AutoFight && isSuperSkill)
            {
                if (AI != null && aiEnable && nextSuperSkillRole != null && nextSuperSkillRole.data.DB.id != data.DB.id)
                    return false;
            }


            // GetCd returns 0 while Scene.Pause is set, so a paused scene passes this cooldown
            // gate.
            if (this.CdManager.GetCd(behavior.ID, Scene.Pause) > 0)
                return false;

            var ret = base.DoBehavior(behavior, forceInterrupt);

            if (ret)
            {
                if (isSkill)
                {
                    // Skill cooldown is the config CD at the behavior's level times cdRatio[1][0]
                    // times CdFactor. For example, CD 8, ratio 1 and CdFactor 0.5 give 4 seconds.
                    // Super skills and other behaviors get no cooldown here.
                    var cd = ((SkillConfigBehavior) behavior).Config.CD.Get(((SkillConfigBehavior) behavior).Level) * Data.cdRatio[1][0] * CdFactor;
                    this.CdManager.SetCd(behavior.ID, cd);
                }

                if (isAttack)
                {
                    // Attacks use cdRatio[0][0] and AtkSpeedFactor instead; for example, CD 1.2,
                    // ratio 1 and factor 0.5 give 0.6 seconds.
                    var cd = ((SkillConfigBehavior) behavior).Config.CD.Get(((SkillConfigBehavior) behavior).Level) * Data.cdRatio[0][0] * AtkSpeedFactor;
                    this.CdManager.SetCd(behavior.ID, cd);
                }

                // After a successful AI super skill, the role fetched by GetOrderFirst is removed
                // from the order.
                if (Scene.AutoFight && isSuperSkill)
                {
                    if (AI != null && aiEnable && nextSuperSkillRole != null)
                        Scene.SuperSkillOrder.Remove(nextSuperSkillRole);
                }
            }

            return ret;
        }

        /// <summary>
        /// While a super skill is active, effects flagged SuperSkillPause return false here instead
        /// of going through the base rule.
        /// </summary>
        protected override bool updateEffectRemovePredicate(BattleEffect effect)
        {
            if (Scene.SuperSkillActive && effect.SuperSkillPause)
            {
                return false;
            }
            return base.updateEffectRemovePredicate(effect);
        }

        /// <summary>
        /// count is the size of the group holding the first matching effect, not the number of
        /// matches. For example, a group of 3 effects with one match gives 3, and no match gives
        /// false with count 0.
        /// </summary>
        public bool CheckEffectById(uint id, out int count)
        {
            foreach (KeyValuePair<uint, LinkedList<BattleEffect>> kv in effects)
            {
                foreach (var effect in kv.Value)
                {
                    if (effect.ID == id)
                    {
                        count = kv.Value.Count;
                        return true;
                    }
                }
            }

            count = 0;
            return false;
        }

        /// <summary>
        /// True if any effect's EffectGroupMask shares a bit with mark; a mark of 0 always gives
        /// false.
        /// </summary>
        public bool CheckEffectMark(uint mark)
        {
            foreach (KeyValuePair<uint, LinkedList<BattleEffect>> kv in effects)
            {
                foreach (var effect in kv.Value)
                {
                    if (mark != 0 && (effect.EffectGroupMask & mark) != 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Each incoming effect is checked against every immunity effect. If any Check returns
        /// true, that effect is dropped without notice; the others are passed to the base one at a
        /// time. initBuff also adds its buffs through here.
        /// </summary>
        public override void AddEffects(params BattleEffect[] effects)
        {
            for (int i = 0; i < effects.Length; i++)
            {
                var isEffectInmunity = false;
                for (int j = 0; j < InmunityEffects().Count; j++)
                {
                    if (InmunityEffects()[j].Check(effects[i]))
                    {
                        isEffectInmunity = true;
                        break;
                    }
                }

                if (!isEffectInmunity)
                {
                    base.AddEffects(effects[i]);
                }
            }
        }

        public bool GetAiEnable()
        {
            return aiEnable;
        }

        /// <summary>
        /// Lists each non-empty group as key(count) followed by a comma, including a trailing one.
        /// For example, two effects under key 1001 give "1001(2),".
        /// </summary>
        public StringBuilder GetEffectIdStr()
        {
            StringBuilder ret = new StringBuilder();

            foreach (KeyValuePair<uint, LinkedList<BattleEffect>> kv in effects)
            {
                if (kv.Value.Count != 0)
                {
                    ret.Append(kv.Key + "(" + kv.Value.Count + "),");
                }
            }

            return ret;
        }

        /// <summary>
        /// Builds six bit masks indexed by eRoleRelationType values, OR-ing the PosTypeMask of
        /// every living role into each relation it has to this role. RolesDic index 0 is treated as
        /// camp 0 and any other index as camp 1.
        /// </summary>
        public uint[] GetScenePosMask()
        {
            // For a faction 1 role the camp slots swap: roles from index 0 go into the Enemy slot
            // and the rest into Allies.
            uint camp0MaskIndex = (uint)BattleRoleDef.eRoleRelationType.Allies, camp1MaskIndex = (uint)BattleRoleDef.eRoleRelationType.Enemy;
            if (Faction == 1)
            {
                camp0MaskIndex = (uint)BattleRoleDef.eRoleRelationType.Enemy;
                camp1MaskIndex = (uint)BattleRoleDef.eRoleRelationType.Allies;
            }

            uint[] posMask = new uint[6];
            
            for (int i = 0; i < Scene.RolesDic.Length; i++)
            {
                foreach (BattleRole role in Scene.RolesDic[i].Values)
                {
                    if (!role.StatusCheck((uint) eRoleStatus.Death))
                    {
                        posMask[(int)BattleRoleDef.eRoleRelationType.All] |= role.Data.DB.PosTypeMask();
                        // Self is decided by Sid, so any living role that shares this role's Sid
                        // goes into the Self slot instead of AllExceptSelf.
                        if (role.data.Sid != data.Sid)
                        {
                            posMask[(int)BattleRoleDef.eRoleRelationType.AllExceptSelf] |= role.Data.DB.PosTypeMask();
                        }
                        else
                        {
                            posMask[(int)BattleRoleDef.eRoleRelationType.Self] |= role.Data.DB.PosTypeMask();
                        }

                        if (i == 0)
                        {
                            posMask[camp0MaskIndex] |= role.Data.DB.PosTypeMask();
                            if (Faction == 0)
                            {
                                if (role.data.Sid != data.Sid)
                                {
                                    posMask[(int)BattleRoleDef.eRoleRelationType.AlliesExceptSelf] |= role.Data.DB.PosTypeMask();
                                }
                            }
                        }
                        else
                        {
                            if (Faction == 1)
                            {
                                if (role.data.Sid != data.Sid)
                                {
                                    posMask[(int)BattleRoleDef.eRoleRelationType.AlliesExceptSelf] |= role.Data.DB.PosTypeMask();
                                }
                            }

                            posMask[camp1MaskIndex] |= role.Data.DB.PosTypeMask();
                        }
                    }
                }
            }

            return posMask;
        }

        /// <summary>
        /// Sums DamageFactorValue over all weaken effects with no cap; an empty list gives 0.
        /// </summary>
        public double GetTotalDamageWeakenValue()
        {
            var ret = 0d;
            for (int i = 0; i < AllDamageWeakenEffects.Count; i++)
            {
                ret += AllDamageWeakenEffects[i].DamageFactorValue();
            }

            return ret;
        }
    }
}
