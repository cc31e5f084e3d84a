namespace BattleSystem
{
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

        public BattleRole Role;

        public Vector2f Destination { get; private set; }

        protected override double randomNum
        {
            get { return Role.Scene.Random.NextDouble(); }
        }

        #region Property
        public double ReadySuperSkillTime = 0f;
        public bool AutoBattle = false;
        public bool AutoSuperSkill = false;
        #endregion

        #region Status/Decision Checker
        private DestinationArrivalChecker DAChecker;
        private EnemyDetectedChecker EDChecker;
        private AttackRangeChecker FARChecker;
        private AttackRangeChecker NARChecker;
        private AttackRangeChecker FSkillFChecker;
        private AttackRangeChecker FSuperSkillChecker;
        private AttackRangeChecker NSkillFChecker;
        private AttackRangeChecker NSuperSkillChecker;
        private AttackRangeChecker FOpenSkillFChecker;
        private AttackRangeChecker NOpenSkillFChecker;

        #endregion

        #region Init
        public BattleAI() { }

        public virtual void Init(BattleRole role)
        {
            Role = role;
            EDChecker = new EnemyDetectedChecker(role);
            FARChecker = new AttackRangeChecker(role, 1f, 2f, AttackRangeChecker.eCheckMode.OutMaxRange);
            NARChecker = new AttackRangeChecker(role, 1f, 2f, AttackRangeChecker.eCheckMode.lessMinRange);
            DAChecker = new DestinationArrivalChecker(role, role.Pos.x, role.Pos.y);
            FSkillFChecker = new AttackRangeChecker(role, 1f, 2f, AttackRangeChecker.eCheckMode.OutMaxRange);
            FSuperSkillChecker = new AttackRangeChecker(role, 1f, 2f, AttackRangeChecker.eCheckMode.OutMaxRange);
            NSkillFChecker = new AttackRangeChecker(role, 1f, 2f, AttackRangeChecker.eCheckMode.lessMinRange);
            NSuperSkillChecker = new AttackRangeChecker(role, 1f, 2f, AttackRangeChecker.eCheckMode.lessMinRange);
            FOpenSkillFChecker = new AttackRangeChecker(role, 1f, 2f, AttackRangeChecker.eCheckMode.OutMaxRange);
            NOpenSkillFChecker = new AttackRangeChecker(role, 1f, 2f, AttackRangeChecker.eCheckMode.lessMinRange);

            SetStatusChecker(ABS_ENEMY_DETECTED, EDChecker);
            SetStatusChecker(ABS_OUT_OF_MAX_RANGE, FARChecker);
            SetStatusChecker(ABS_LESS_THAN_MIN_RANGE, NARChecker);
            SetStatusChecker(ABS_ATTACK_IN_CD, new SkillUsableChecker(role, SkillUsableChecker.eSkillType.Attack), true);
            SetStatusChecker(ABS_SKILL_IN_CD, new SkillUsableChecker(role, SkillUsableChecker.eSkillType.Skill), true);
            SetStatusChecker(ABS_SUPER_SKILL_CHARGED, new SkillUsableChecker(role, SkillUsableChecker.eSkillType.SuperSkill));
            SetStatusChecker(ABS_ROLE_IN_CONTROLLED, new RoleStatusChecker(role));
            SetStatusChecker(ABS_DESTINATION_ARRIVAL, DAChecker);
            SetStatusChecker(ABS_SKILL_OUT_OF_MAX_RANGE, FSkillFChecker);
            SetStatusChecker(ABS_SUPERSKILL_OUT_OF_MAX_RANGE, FSuperSkillChecker);
            SetStatusChecker(ABS_SKILL_OUT_OF_MIN_RANGE, NSkillFChecker);
            SetStatusChecker(ABS_SUPERSKILL_OUT_OF_MIN_RANGE, NSuperSkillChecker);
            SetStatusChecker(ABS_OPENSKILL_OUT_OF_MAX_RANGE, FOpenSkillFChecker);
            SetStatusChecker(ABS_OPENSKILL_OUT_OF_MIN_RANGE, NOpenSkillFChecker);
            SetStatusChecker(ABS_OPENSKILL_Is_Drain, new SkillUsableChecker(role, SkillUsableChecker.eSkillType.OpenSkill));

            AICondition cd1 = new AICondition();
            cd1.Negative.Add(ABS_ENEMY_DETECTED);
            cd1.Negative.Add(ABS_ROLE_IN_CONTROLLED);
            cd1.Negative.Add(ABS_DESTINATION_ARRIVAL);
            AddDecisions(ABD_ADVANCE, 1, 0f, cd1);

            AICondition cd2 = new AICondition();
            cd2.Positive.Add(ABS_ENEMY_DETECTED);
            cd2.Negative.Add(ABS_OUT_OF_MAX_RANGE);
            cd2.Negative.Add(ABS_LESS_THAN_MIN_RANGE);
            cd2.Negative.Add(ABS_ATTACK_IN_CD);
            cd2.Negative.Add(ABS_ROLE_IN_CONTROLLED);
            cd2.Positive.Add(ABS_OPENSKILL_Is_Drain);
            AddDecisions(ABD_ATTACK, 1, 0f, cd2);

            AICondition cd3 = new AICondition();
            cd3.Positive.Add(ABS_ENEMY_DETECTED);
            cd3.Negative.Add(ABS_SKILL_OUT_OF_MAX_RANGE);
            cd3.Negative.Add(ABS_SKILL_OUT_OF_MIN_RANGE);
            cd3.Negative.Add(ABS_SKILL_IN_CD);
            cd3.Negative.Add(ABS_ROLE_IN_CONTROLLED);
            cd3.Positive.Add(ABS_OPENSKILL_Is_Drain);
            AddDecisions(ABD_SKILL, 5f, 0f, cd3);

            AICondition cd4 = new AICondition();
            cd4.Positive.Add(ABS_ENEMY_DETECTED);
            cd4.Negative.Add(ABS_SUPERSKILL_OUT_OF_MAX_RANGE);
            cd4.Negative.Add(ABS_SUPERSKILL_OUT_OF_MIN_RANGE);
            cd4.Positive.Add(ABS_SUPER_SKILL_CHARGED);
            cd4.Negative.Add(ABS_ROLE_IN_CONTROLLED);
            cd4.Positive.Add(ABS_OPENSKILL_Is_Drain);
            AddDecisions(ABD_SUPER_SKILL, 10f, 0f, cd4);

            AICondition cd5 = new AICondition();
            cd5.Positive.Add(ABS_ENEMY_DETECTED);
            cd5.Positive.Add(ABS_OUT_OF_MAX_RANGE);
            cd5.Negative.Add(ABS_ROLE_IN_CONTROLLED);
            AddDecisions(ABD_GET_CLOSE, 1f, 0f, cd5);

            AICondition cd6 = new AICondition();
            cd6.Positive.Add(ABS_ENEMY_DETECTED);
            cd6.Positive.Add(ABS_LESS_THAN_MIN_RANGE);
            cd6.Negative.Add(ABS_ROLE_IN_CONTROLLED);
            AddDecisions(ABD_KEEP_AWAY, 1f, 0f, cd6);

            AICondition cd7 = new AICondition();
            cd7.Positive.Add(ABS_ENEMY_DETECTED);
            cd7.Negative.Add(ABS_OPENSKILL_OUT_OF_MAX_RANGE);
            cd7.Negative.Add(ABS_OPENSKILL_OUT_OF_MIN_RANGE);
            cd7.Negative.Add(ABS_ROLE_IN_CONTROLLED);
            cd7.Negative.Add(ABS_OPENSKILL_Is_Drain);
            AddDecisions(ABD_OPEN_SKILL, 1f, 0f, cd7);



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

        public override void Update()
        {
            base.Update();
        }

        #region AI Data Set
        /// <summary>
        /// 设置寻路目标点
        /// </summary>
        /// <param name="v"></param>
        public void SetDestination(Vector2f v)
        {
            Destination = v;
            DAChecker.SetDestination(v.x, v.y);
        }

        public void SetAlertRange(double v)
        {
            EDChecker.SetAlertRange(v);
        }

        public void SetAttackRange(double v)
        {
            FARChecker.SetAttackRange(0, v);
            NARChecker.SetAttackRange(0, v);
        }

        public void SetSkillRange(double v)
        {
            FSkillFChecker.SetAttackRange(0, v);
            NSkillFChecker.SetAttackRange(0, v);
        }

        public void SetOpenSkillRange(double v)
        {
            FOpenSkillFChecker.SetAttackRange(0, v);
            NOpenSkillFChecker.SetAttackRange(0, v);
        }

        public void SetSuperSkillRange(double v)
        {
            FSuperSkillChecker.SetAttackRange(0, v);
            NSuperSkillChecker.SetAttackRange(0, v);
        }

        #endregion

        #region  Decision Done Method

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
            if (Role.Data[BattleRoleDef.eRoleProp.MoveSpeed] == 0)
            {
                Role.DoBehavior(new IdleBehavior());
            }
            else
            {
                MoveBehavior mb = new MoveBehavior();
                mb.Dir = (Destination - Role.Pos).NormalizeLocal();
                mb.Speed = 3;
                mb.SpeedOverride = true;
                mb.TurnRound = true;
                Role.DoBehavior(mb);
            }

        }

        public virtual void OnAttackDecisionDone()
        {

            SkillConfigBehavior atkConfigBehavior = Role.BattleBehaviors[BattleRole.eBehaviorType.Attack] as SkillConfigBehavior;
            SkillConfigBehavior atkExConfigBehavior = Role.BattleBehaviors[BattleRole.eBehaviorType.AttackEx] as SkillConfigBehavior;

            if (Role.Data.Sid == "1000001" || Role.Data.Sid == "2000001")
            {
                Role.DoBehavior(Role.BattleBehaviors[BattleRole.eBehaviorType.Idle]);
            }
            else
            {
                var randomValue = Role.Scene.Random.NextInt(0, 100);

                var behavior = randomValue >= Role.ExAtkOdds * 100 ? atkConfigBehavior : atkExConfigBehavior;
                if (behavior == null)
                {
                    behavior = atkConfigBehavior;
                }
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

            if (!Role.DoBehavior(skillConfigBehavior))
            {
                BattleBehavior idleBehavior = new IdleBehavior();
                Role.DoBehavior(idleBehavior);
            }

        }

        public void OnSuperSkillDecisionDone()
        {
            SkillConfigBehavior superSkillConfigBehavior = Role.BattleBehaviors[BattleRole.eBehaviorType.SuperSkill] as SkillConfigBehavior;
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

        public void OnGetCloseDecisionDone()
        {
            if (Role.Data[BattleRoleDef.eRoleProp.MoveSpeed] == 0)
            {
                Role.DoBehavior(new IdleBehavior());
            }
            else
            {
                MoveBehavior mb = new MoveBehavior();
                mb.Dir = Role.Aggro.Target.Pos - Role.Pos;
                mb.Dir.NormalizeLocal();
                mb.Speed = 3;
                mb.SpeedOverride = true;
                mb.TurnRound = true;

                Role.DoBehavior(mb);
            }
        }

        public void OnKeepAwayDecisionDone()
        {
            MoveBehavior mb = new MoveBehavior();
            mb.Dir = Role.Aggro.Target.Pos - Role.Pos;
            mb.Dir.NormalizeLocal();
            mb.Speed = -3.6f;
            mb.SpeedOverride = true;
            mb.TurnRound = true;
            Role.DoBehavior(mb);
        }

        public void OnOpenSkillDecisionDone()
        {
            if (Role.DisposableSkills.Count > 0)
            {
                BattleBehavior bb = Role.DisposableSkills.Peek();
                if (Role.DoBehavior(bb))
                {
                    Role.DisposableSkills.Dequeue();
                    if (Role.DisposableSkills.Count > 0)
                    {
                        var sb = Role.DisposableSkills.Peek() as ConfigurableBehavior;
                        SetOpenSkillRange(sb.Config.AIUseDistance.Get(sb.Level));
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
