/*
 * Drives one battle role's combat choices on top of the weighted decision engine in AI. Init
 * registers status checkers under the ABS_ keys, builds one condition set per ABD_ decision, and
 * attaches a handler to each decision and to the default one. Each Update re-evaluates every
 * checker. When DoDecision is later called, the engine picks among the decisions whose conditions
 * hold and runs the matching handler, which turns the choice into a role behavior such as a move,
 * an attack or a skill cast. SetDestination, SetAlertRange and the range setters push tuning
 * values into the checkers that the conditions read. Most handlers switch the role to idle when
 * the chosen behavior cannot be started.
 */
namespace BattleSystem
{
    /// <summary>
    /// Init must run before Update or any setter, because the checker fields stay null until then
    /// and SetDestination or the range setters would throw a NullReferenceException.
    /// </summary>
    public class BattleAI : AI
    {
        #region 状态常量

        /// <summary>
        /// 是否有敌方阵营的角色出现
        /// </summary>
        public const string ABS_ENEMY_DETECTED = "ABS_EnemyDetected";

        /// <summary>
        /// 目标大于最大攻击范围
        /// </summary>
        public const string ABS_OUT_OF_MAX_RANGE = "ABS_OutOfMaxRange";

        /// <summary>
        /// 目标小于最小攻击范围
        /// </summary>
        public const string ABS_LESS_THAN_MIN_RANGE = "ABS_LessThanMinRange";

        /// <summary>
        /// 普攻CD状态
        /// </summary>
        public const string ABS_ATTACK_IN_CD = "ABS_AttackInCD";

        /// <summary>
        /// 技能CD状态
        /// </summary>
        public const string ABS_SKILL_IN_CD = "ABS_SkillInCD";

        /// <summary>
        /// 大招已蓄力
        /// </summary>
        public const string ABS_SUPER_SKILL_CHARGED = "ABS_SuperSkillCharged";

        /// <summary>
        /// 是否被控制
        /// </summary>
        public const string ABS_ROLE_IN_CONTROLLED = "ABS_RoleInControlled";

        /// <summary>
        /// 是否到达寻路终点
        /// </summary>
        public const string ABS_DESTINATION_ARRIVAL = "ABS_DestinationArrival";

        /// <summary>
        /// 技能 超出 最大攻击范围
        /// </summary>
        public const string ABS_SKILL_OUT_OF_MAX_RANGE = "ABS_SkillOutOfMaxRange";

        /// <summary>
        /// 大招 超出 最大攻击范围
        /// </summary>
        public const string ABS_SUPERSKILL_OUT_OF_MAX_RANGE = "ABS_SuperSkillOutOfMaxRange";

        /// <summary>
        /// 技能 小于 最小攻击范围
        /// </summary>
        public const string ABS_SKILL_OUT_OF_MIN_RANGE = "ABS_SkillLessThanMinRange";

        /// <summary>
        /// 大招 小于 最小攻击范围
        /// </summary>
        public const string ABS_SUPERSKILL_OUT_OF_MIN_RANGE = "ABS_SuperSkillLessThanMinRange";

        /// <summary>
        /// 预先技能 超出 最大攻击范围
        /// </summary>
        public const string ABS_OPENSKILL_OUT_OF_MAX_RANGE = "ABS_OpenSkillOutOfMaxRange";

        /// <summary>
        /// 预先技能 小于 最小攻击范围
        /// </summary>
        public const string ABS_OPENSKILL_OUT_OF_MIN_RANGE = "ABS_OpenSkillLessThanMinRange";

        /// <summary>
        /// 预先技能 可以使用
        /// </summary>
        public const string ABS_OPENSKILL_Is_Drain = "ABS_OpenSkillCanDo";
        #endregion

        #region 抉择常量

        /// <summary>
        /// 前进
        /// </summary>
        public const string ABD_ADVANCE = "ABD_Advance";

        /// <summary>
        /// 攻击
        /// </summary>
        public const string ABD_ATTACK = "ABD_Attack";

        /// <summary>
        /// 技能
        /// </summary>
        public const string ABD_SKILL = "ABD_Skill";

        /// <summary>
        /// 大招
        /// </summary>
        public const string ABD_SUPER_SKILL = "ABD_SuperSkill";

        /// <summary>
        /// 快进
        /// </summary>
        public const string ABD_GET_CLOSE = "ABD_GetClose";

        /// <summary>
        /// 远离
        /// </summary>
        public const string ABD_KEEP_AWAY = "ABD_KeepAway";

        /// <summary>
        /// 预先技能
        /// </summary>
        public const string ABD_OPEN_SKILL = "ABD_OpenSkill";
        #endregion

        /// <summary>
        /// Role whose state every checker reads and whose behaviors every handler starts; only Init
        /// assigns it.
        /// </summary>
        public BattleRole Role;

        /// <summary>
        /// Point the advance handler steers toward; it stays in step with the arrival checker only
        /// when it is changed through SetDestination.
        /// </summary>
        public Vector2f Destination { get; private set; }

        /// <summary>
        /// Draws from the scene's random generator instead of the base class's private
        /// System.Random, so weighted picks share the scene's random sequence.
        /// </summary>
        protected override double randomNum
        {
            get { return Role.Scene.Random.NextDouble(); }
        }

        #region Property
        /// <summary>
        /// Scene time at which a boss started charging its super skill, with zero meaning not
        /// charging; OnSuperSkillDecisionDone sets it on the first pick and resets it after a
        /// successful cast.
        /// </summary>
        public double ReadySuperSkillTime = 0f;
        public bool AutoBattle = false;
        public bool AutoSuperSkill = false;
        #endregion

        #region Status/Decision Checker
        /// <summary>
        /// Kept as a field so SetDestination can retarget the arrival status after Init.
        /// </summary>
        private DestinationArrivalChecker DAChecker;
        private EnemyDetectedChecker EDChecker;
        /// <summary>
        /// The F checkers report a target beyond the maximum range and the N checkers one nearer
        /// than the minimum; each F/N pair is retuned together by its Set...Range method.
        /// </summary>
        private AttackRangeChecker FARChecker;
        private AttackRangeChecker NARChecker;
        private AttackRangeChecker FSkillChecker;
        private AttackRangeChecker FSuperSkillChecker;
        private AttackRangeChecker NSkillChecker;
        private AttackRangeChecker NSuperSkillChecker;
        private AttackRangeChecker FOpenSkillChecker;
        private AttackRangeChecker NOpenSkillChecker;

        #endregion

        #region Init
        public BattleAI() { }

        /// <summary>
        /// Calling Init twice throws, because AddDecisions uses Dictionary.Add on the same keys.
        /// AddDecisions must come before AddDecisionListeners for each key, since the base class
        /// silently drops listeners for decisions that are not yet registered.
        /// </summary>
        public virtual void Init(BattleRole role)
        {
            Role = role;
            EDChecker = new EnemyDetectedChecker(role);
            // Every range checker starts with bounds 1 and 2 until a Set...Range call replaces
            // them with 0 and the configured range.
            FARChecker = new AttackRangeChecker(role, 1f, 2f, AttackRangeChecker.eCheckMode.OutMaxRange);
            NARChecker = new AttackRangeChecker(role, 1f, 2f, AttackRangeChecker.eCheckMode.lessMinRange);
            // The arrival target starts at the role's position at Init, so until SetDestination
            // runs, arrival is judged against where the role began.
            DAChecker = new DestinationArrivalChecker(role, role.Pos.x, role.Pos.y);
            FSkillChecker = new AttackRangeChecker(role, 1f, 2f, AttackRangeChecker.eCheckMode.OutMaxRange);
            FSuperSkillChecker = new AttackRangeChecker(role, 1f, 2f, AttackRangeChecker.eCheckMode.OutMaxRange);
            NSkillChecker = new AttackRangeChecker(role, 1f, 2f, AttackRangeChecker.eCheckMode.lessMinRange);
            NSuperSkillChecker = new AttackRangeChecker(role, 1f, 2f, AttackRangeChecker.eCheckMode.lessMinRange);
            FOpenSkillChecker = new AttackRangeChecker(role, 1f, 2f, AttackRangeChecker.eCheckMode.OutMaxRange);
            NOpenSkillChecker = new AttackRangeChecker(role, 1f, 2f, AttackRangeChecker.eCheckMode.lessMinRange);

            SetStatusChecker(ABS_ENEMY_DETECTED, EDChecker);
            SetStatusChecker(ABS_OUT_OF_MAX_RANGE, FARChecker);
            SetStatusChecker(ABS_LESS_THAN_MIN_RANGE, NARChecker);
            // With inverse set to true, ABS_ATTACK_IN_CD and ABS_SKILL_IN_CD are true exactly when
            // the usable checker returns false; the super skill and open skill entries are not
            // inverted.
            SetStatusChecker(ABS_ATTACK_IN_CD, new SkillUsableChecker(role, SkillUsableChecker.eSkillType.Attack), true);
            SetStatusChecker(ABS_SKILL_IN_CD, new SkillUsableChecker(role, SkillUsableChecker.eSkillType.Skill), true);
            SetStatusChecker(ABS_SUPER_SKILL_CHARGED, new SkillUsableChecker(role, SkillUsableChecker.eSkillType.SuperSkill));
            SetStatusChecker(ABS_ROLE_IN_CONTROLLED, new RoleStatusChecker(role));
            SetStatusChecker(ABS_DESTINATION_ARRIVAL, DAChecker);
            SetStatusChecker(ABS_SKILL_OUT_OF_MAX_RANGE, FSkillChecker);
            SetStatusChecker(ABS_SUPERSKILL_OUT_OF_MAX_RANGE, FSuperSkillChecker);
            SetStatusChecker(ABS_SKILL_OUT_OF_MIN_RANGE, NSkillChecker);
            SetStatusChecker(ABS_SUPERSKILL_OUT_OF_MIN_RANGE, NSuperSkillChecker);
            SetStatusChecker(ABS_OPENSKILL_OUT_OF_MAX_RANGE, FOpenSkillChecker);
            SetStatusChecker(ABS_OPENSKILL_OUT_OF_MIN_RANGE, NOpenSkillChecker);
            SetStatusChecker(ABS_OPENSKILL_Is_Drain, new SkillUsableChecker(role, SkillUsableChecker.eSkillType.OpenSkill));

            // Advance is possible only while no enemy is detected, the role is not controlled and
            // it has not arrived; a negative status that is unregistered also passes.
            AICondition advanceCondition = new AICondition();
            advanceCondition.Negative.Add(ABS_ENEMY_DETECTED);
            advanceCondition.Negative.Add(ABS_ROLE_IN_CONTROLLED);
            advanceCondition.Negative.Add(ABS_DESTINATION_ARRIVAL);
            AddDecisions(ABD_ADVANCE, 1, 0f, advanceCondition);

            // Attack needs a detected enemy inside the normal attack band, the attack off cooldown
            // and the role not controlled.
            AICondition attackCondition = new AICondition();
            attackCondition.Positive.Add(ABS_ENEMY_DETECTED);
            attackCondition.Negative.Add(ABS_OUT_OF_MAX_RANGE);
            attackCondition.Negative.Add(ABS_LESS_THAN_MIN_RANGE);
            attackCondition.Negative.Add(ABS_ATTACK_IN_CD);
            attackCondition.Negative.Add(ABS_ROLE_IN_CONTROLLED);
            // Attack, skill and super skill all require ABS_OPENSKILL_Is_Drain to be true, while
            // the open skill decision requires it to be false, so the open skill is never in the
            // same pool as those three.
            attackCondition.Positive.Add(ABS_OPENSKILL_Is_Drain);
            AddDecisions(ABD_ATTACK, 1, 0f, attackCondition);

            AICondition skillCondition = new AICondition();
            skillCondition.Positive.Add(ABS_ENEMY_DETECTED);
            skillCondition.Negative.Add(ABS_SKILL_OUT_OF_MAX_RANGE);
            skillCondition.Negative.Add(ABS_SKILL_OUT_OF_MIN_RANGE);
            skillCondition.Negative.Add(ABS_SKILL_IN_CD);
            skillCondition.Negative.Add(ABS_ROLE_IN_CONTROLLED);
            skillCondition.Positive.Add(ABS_OPENSKILL_Is_Drain);
            // Weights 1, 5 and 10 bias the pick. If attack, skill and super skill all match, their
            // chances are 1/16, 5/16 and 10/16. Every skew here is 0, so SkewBalance never changes
            // these odds.
            AddDecisions(ABD_SKILL, 5f, 0f, skillCondition);

            AICondition superSkillCondition = new AICondition();
            superSkillCondition.Positive.Add(ABS_ENEMY_DETECTED);
            superSkillCondition.Negative.Add(ABS_SUPERSKILL_OUT_OF_MAX_RANGE);
            superSkillCondition.Negative.Add(ABS_SUPERSKILL_OUT_OF_MIN_RANGE);
            superSkillCondition.Positive.Add(ABS_SUPER_SKILL_CHARGED);
            superSkillCondition.Negative.Add(ABS_ROLE_IN_CONTROLLED);
            superSkillCondition.Positive.Add(ABS_OPENSKILL_Is_Drain);
            AddDecisions(ABD_SUPER_SKILL, 10f, 0f, superSkillCondition);

            // Get close and keep away read the normal attack range statuses rather than the skill
            // ones, so only the attack band decides whether the role moves in or out.
            AICondition getCloseCondition = new AICondition();
            getCloseCondition.Positive.Add(ABS_ENEMY_DETECTED);
            getCloseCondition.Positive.Add(ABS_OUT_OF_MAX_RANGE);
            getCloseCondition.Negative.Add(ABS_ROLE_IN_CONTROLLED);
            AddDecisions(ABD_GET_CLOSE, 1f, 0f, getCloseCondition);

            AICondition keepAwayCondition = new AICondition();
            keepAwayCondition.Positive.Add(ABS_ENEMY_DETECTED);
            keepAwayCondition.Positive.Add(ABS_LESS_THAN_MIN_RANGE);
            keepAwayCondition.Negative.Add(ABS_ROLE_IN_CONTROLLED);
            AddDecisions(ABD_KEEP_AWAY, 1f, 0f, keepAwayCondition);

            // Open skill has its own range band, which OnOpenSkillDecisionDone retunes for each
            // queued skill.
            AICondition openSkillCondition = new AICondition();
            openSkillCondition.Positive.Add(ABS_ENEMY_DETECTED);
            openSkillCondition.Negative.Add(ABS_OPENSKILL_OUT_OF_MAX_RANGE);
            openSkillCondition.Negative.Add(ABS_OPENSKILL_OUT_OF_MIN_RANGE);
            openSkillCondition.Negative.Add(ABS_ROLE_IN_CONTROLLED);
            openSkillCondition.Negative.Add(ABS_OPENSKILL_Is_Drain);
            AddDecisions(ABD_OPEN_SKILL, 1f, 0f, openSkillCondition);



            // The default handler runs whenever no decision's conditions hold.
            AddDecisionListeners(AID_DEFAULT, OnIdleDecisionDone);
            AddDecisionListeners(ABD_ADVANCE, OnAdvanceDecisionDone);
            AddDecisionListeners(ABD_ATTACK, OnAttackDecisionDone);
            AddDecisionListeners(ABD_SKILL, OnSkillDecisionDone);
            AddDecisionListeners(ABD_SUPER_SKILL, OnSuperSkillDecisionDone);
            AddDecisionListeners(ABD_GET_CLOSE, OnGetCloseDecisionDone);
            AddDecisionListeners(ABD_KEEP_AWAY, OnKeepAwayDecisionDone);
            AddDecisionListeners(ABD_OPEN_SKILL, OnOpenSkillDecisionDone);
        }
        #endregion

        /// <summary>
        /// Only refreshes statuses through the base class; choosing and running a decision happens
        /// in DoDecision, which is called separately.
        /// </summary>
        public override void Update()
        {
            base.Update();
        }

        #region AI Data Set
        /// <summary>
        /// 设置寻路目标点
        /// </summary>
        /// <param name="destination"></param>
        public void SetDestination(Vector2f destination)
        {
            // The stored point and the arrival checker must change together, because the advance
            // handler steers by Destination while the advance condition reads the checker.
            Destination = destination;
            DAChecker.SetDestination(destination.x, destination.y);
        }

        public void SetAlertRange(double range)
        {
            EDChecker.SetAlertRange(range);
        }

        public void SetAttackRange(double range)
        {
            // Both checkers get a minimum of 0 and a maximum of range; the far one feeds
            // ABS_OUT_OF_MAX_RANGE and the near one ABS_LESS_THAN_MIN_RANGE.
            FARChecker.SetAttackRange(0, range);
            NARChecker.SetAttackRange(0, range);
        }

        public void SetSkillRange(double range)
        {
            FSkillChecker.SetAttackRange(0, range);
            NSkillChecker.SetAttackRange(0, range);
        }

        public void SetOpenSkillRange(double range)
        {
            FOpenSkillChecker.SetAttackRange(0, range);
            NOpenSkillChecker.SetAttackRange(0, range);
        }

        public void SetSuperSkillRange(double range)
        {
            FSuperSkillChecker.SetAttackRange(0, range);
            NSuperSkillChecker.SetAttackRange(0, range);
        }

        #endregion

        #region  Decision Done Method

        /// <summary>
        /// Default handler. An idle role flagged IsLookEnemy turns to face its aggro target, or,
        /// with no target, faces along x by faction: faction 0 faces +x and any other faction faces
        /// -x. A moving role is stopped by switching it to idle. Any other behavior is left
        /// running.
        /// </summary>
        public void OnIdleDecisionDone()
        {
            if (Role.CurrentBehavior.ID == (uint)BattleRole.eBehaviorType.Idle && Role.Data.DB.IsLookEnemy)
            {
                if (Role.Aggro.Target != null)
                {
                    Role.Dir = (Role.Aggro.Target.Pos - Role.Pos).NormalizeLocal();
                }
                else
                {
                    Role.Dir = Role.Faction == 0 ? new Vector2f(1, 0) : new Vector2f(-1, 0);
                }
            }
            else if (Role.CurrentBehavior.ID == (uint)BattleRole.eBehaviorType.Move)
            {
                Role.DoBehavior(new IdleBehavior());
            }
        }

        public void OnAdvanceDecisionDone()
        {
            // A move speed of zero makes the role idle; any other value only passes this gate,
            // because the move itself uses a fixed speed of 3.
            if (Role.Data[BattleRoleDef.eRoleProp.MoveSpeed] == 0)
            {
                Role.DoBehavior(new IdleBehavior());
            }
            else
            {
                MoveBehavior moveBehavior = new MoveBehavior();
                // The direction is recomputed from the current position on each advance pick, so
                // the heading follows the role as it moves.
                moveBehavior.Dir = (Destination - Role.Pos).NormalizeLocal();
                moveBehavior.Speed = 3;
                moveBehavior.SpeedOverride = true;
                moveBehavior.TurnRound = true;
                Role.DoBehavior(moveBehavior);
            }

        }

        /// <summary>
        /// Virtual so that subclasses can filter targets before attacking.
        /// </summary>
        public virtual void OnAttackDecisionDone()
        {

            SkillConfigBehavior atkConfigBehavior = Role.BattleBehaviors[BattleRole.eBehaviorType.Attack] as SkillConfigBehavior;
            SkillConfigBehavior atkExConfigBehavior = Role.BattleBehaviors[BattleRole.eBehaviorType.AttackEx] as SkillConfigBehavior;

            // Roles with these two Sid values never attack through this handler and start their
            // Idle entry from BattleBehaviors instead.
            if (Role.Data.Sid == BattleRole.HULAO_OFF_ID || Role.Data.Sid == BattleRole.DRAGON_ID)
            {
                Role.DoBehavior(Role.BattleBehaviors[BattleRole.eBehaviorType.Idle]);
            }
            else
            {
                var randomValue = Role.Scene.Random.NextInt(0, 100);

                // ExAtkOdds is scaled to percent. With ExAtkOdds 0.3, a roll below 30 picks
                // AttackEx and a roll of 30 or more picks the normal attack.
                var behavior = randomValue >= Role.ExAtkOdds * 100 ? atkConfigBehavior : atkExConfigBehavior;
                // Falls back to the normal attack when the AttackEx slot is empty or does not hold
                // a SkillConfigBehavior.
                if (behavior == null)
                {
                    behavior = atkConfigBehavior;
                }
                // If the chosen attack cannot start, the role is switched to idle.
                if (!Role.DoBehavior(behavior))
                {
                    BattleBehavior idleBehavior = new IdleBehavior();
                    Role.DoBehavior(idleBehavior);
                }
            }
        }

        public void OnSkillDecisionDone()
        {

            SkillConfigBehavior skillConfigBehavior = Role.BattleBehaviors[BattleRole.eBehaviorType.Skill] as SkillConfigBehavior;

            // If the skill cannot start, the role is switched to idle.
            if (!Role.DoBehavior(skillConfigBehavior))
            {
                BattleBehavior idleBehavior = new IdleBehavior();
                Role.DoBehavior(idleBehavior);
            }

        }

        /// <summary>
        /// For a boss, the first pick only plays the charge effect and stamps ReadySuperSkillTime;
        /// the cast happens the next time this decision is picked. A non-boss role casts on the
        /// first pick.
        /// </summary>
        public void OnSuperSkillDecisionDone()
        {
            SkillConfigBehavior superSkillConfigBehavior = Role.BattleBehaviors[BattleRole.eBehaviorType.SuperSkill] as SkillConfigBehavior;
            // Nothing happens when the SuperSkill slot holds no SkillConfigBehavior.
            if (superSkillConfigBehavior != null)
            {
                if (ReadySuperSkillTime == 0 && Role.Data.DB.RoleUnitType == BattleRoleDef.eRoleUnitType.BOSS)
                {
                    //播放蓄力特效
                    BattleEffect effect = ConfigManager.Instance.Get(ConfigManager.eConfigType.BattleEffectConfig, (uint)BattleEffectDef.eRoleBattleEffectType.BigBoss).CreateInstance() as BattleEffect;
                    effect.Init(Role);
                    Role.AddEffects(effect);
                    ReadySuperSkillTime = Role.Scene.Time;
                }
                else
                {
                    // A failed cast leaves ReadySuperSkillTime set, so a boss retries the cast on
                    // the next pick without replaying the charge effect.
                    if (Role.DoBehavior(superSkillConfigBehavior))
                    {
                        ReadySuperSkillTime = 0;
                    }
                    else
                    {
                        BattleBehavior idleBehavior = new IdleBehavior();
                        Role.DoBehavior(idleBehavior);
                    }
                }
            }
        }

        /// <summary>
        /// Moves straight toward the aggro target at a fixed speed of 3, so Aggro.Target must be
        /// set whenever this decision is picked.
        /// </summary>
        public void OnGetCloseDecisionDone()
        {
            if (Role.Data[BattleRoleDef.eRoleProp.MoveSpeed] == 0)
            {
                Role.DoBehavior(new IdleBehavior());
            }
            else
            {
                MoveBehavior moveBehavior = new MoveBehavior();
                moveBehavior.Dir = Role.Aggro.Target.Pos - Role.Pos;
                moveBehavior.Dir.NormalizeLocal();
                moveBehavior.Speed = 3;
                moveBehavior.SpeedOverride = true;
                moveBehavior.TurnRound = true;

                Role.DoBehavior(moveBehavior);
            }
        }

        /// <summary>
        /// Unlike advance and get close, this handler has no zero move speed check. The direction
        /// points at the aggro target while the speed is -3.6.
        /// </summary>
        public void OnKeepAwayDecisionDone()
        {
            MoveBehavior moveBehavior = new MoveBehavior();
            moveBehavior.Dir = Role.Aggro.Target.Pos - Role.Pos;
            moveBehavior.Dir.NormalizeLocal();
            moveBehavior.Speed = -3.6f;
            moveBehavior.SpeedOverride = true;
            moveBehavior.TurnRound = true;
            Role.DoBehavior(moveBehavior);
        }

        /// <summary>
        /// Casts queued skills in order. The head is dequeued only after it starts, so a failed
        /// start idles the role and the same skill is retried next time; an empty queue does
        /// nothing.
        /// </summary>
        public void OnOpenSkillDecisionDone()
        {
            if (Role.DisposableSkills.Count > 0)
            {
                BattleBehavior openSkill = Role.DisposableSkills.Peek();
                if (Role.DoBehavior(openSkill))
                {
                    Role.DisposableSkills.Dequeue();
                    if (Role.DisposableSkills.Count > 0)
                    {
                        // After a dequeue, the open skill band is retuned to the next skill's
                        // AIUseDistance at its level, so the range statuses match the new head;
                        // this handler never sets the range for the first queued skill.
                        var nextOpenSkill = Role.DisposableSkills.Peek() as ConfigurableBehavior;
                        SetOpenSkillRange(nextOpenSkill.Config.AIUseDistance.Get(nextOpenSkill.Level));
                    }
                }
                else
                {
                    BattleBehavior idleBehavior = new IdleBehavior();
                    Role.DoBehavior(idleBehavior);
                }
            }
        }

        #endregion
    }

}
