/*
 * Runs a configured skill on a battle role. It decides whether the skill may start, aims the
 * caster, grants rage and casts its sub-skills at scheduled times. StartConditionCheck gates the
 * start on status flags, rage, scene-wide super-skill state and distance to the aggro target.
 * OnBehaviorStart then locks a target or picks a facing, and for the role's super skill it queues
 * an Xp-clearing RageEffect and marks the scene busy. OnBehaviorActivity casts the skills that
 * AddSkills filed under the given time, and OnBehaviorEnd releases the target, lowers the scene
 * flags and sets a one-second cooldown.
 */
using System;
using System.Collections.Generic;

namespace BattleSystem
{
    public class SkillConfigBehavior : ConfigurableBehavior
    {
        /// <summary>
        /// The target locked at start for directed skills; while it is set StartConditionCheck
        /// refuses to start again, and OnBehaviorEnd clears it.
        /// </summary>
        public BattleAvatar DirectivityTarget { get; protected set;}
        public bool IsDirectivity;
        /// <summary>
        /// Sub-skills keyed by the time at which OnBehaviorActivity casts them; AddSkills keeps
        /// AwakeTimes in step with these keys.
        /// </summary>
        protected Dictionary<double, List<IBattleSkill>> skillMap = new Dictionary<double, List<IBattleSkill>>();

        /// <summary>
        /// Rage granted to the caster through a RageEffect each time the behavior starts.
        /// </summary>
        public LevelVar<int> Rage = LevelVar<int>.ZERO;

        /// <summary>
        /// Scratch list handed to GetInteractiveAvatars and emptied after its results are read.
        /// </summary>
        private List<BattleAvatar> avatarCache = new List<BattleAvatar>();

        /// <summary>
        /// Target found by the last StartConditionCheck.
        /// </summary>
        protected BattleAvatar preCheckTarget;

        public SkillConfigBehavior(uint id, uint level, uint passiveLevel, uint extraEffectLv,
            SkillBehaviorConfig config) : base(id, level, passiveLevel, extraEffectLv, config)
        {
        }

        /// <summary>
        /// Returns null for undirected skills. Without DirectivityConditions the aggro target is
        /// used. Otherwise candidates of the configured relation are filtered by squared distance
        /// and position mask, and the first survivor wins, or null if none remain. A configured
        /// distance of 4 is passed as 16.
        /// </summary>
        public virtual BattleAvatar LockDirectivityTarget(BattleAvatar avatar, bool useRandom = false)
        {
            BattleAvatar lockedTarget = null;

            if (IsDirectivity)
            {
                if (Config.DirectivityConditions == null)
                {
                    lockedTarget = (avatar as BattleRole).Aggro.Target;
                }
                else
                {
                    List<BattleAvatar> interactiveAvatars = (avatar as BattleRole).GetInteractiveAvatars(
                        Config.DirectivityConditions.RelationType,
                        avatarCache, Config.DirectivityConditions.IgnoreType, true);

                    double distance = Config.DirectivityConditions.Distance.Get(Level, PassiveLevel, ExtraEffectLevel, avatar.Data.FuseSkill);

                    BattleUtils.BattleTargetFilter(avatar, interactiveAvatars,
                        distance * distance,
                        Config.DirectivityConditions.PosLimitMask,
                        ((avatar as BattleRole)).GetScenePosMask()[
                            (int) Config.DirectivityConditions.RelationType]);

                    // Without useRandom the filtered order is kept, so StartConditionCheck only
                    // tests that some target exists, while OnBehaviorStart passes true and takes
                    // the sorted choice.
                    if (useRandom)
                    {
                        BattleUtils.BattleTargetSort(avatar, interactiveAvatars,
                            Config.DirectivityConditions.SelectType, Config.DirectivityConditions.SortType);
                    }

                    lockedTarget = interactiveAvatars.Count == 0 ? null : interactiveAvatars[0];

                    // The cache is emptied once the first candidate has been taken.
                    avatarCache.Clear();
                }
            }

            return lockedTarget;
        }

        public override bool StartConditionCheck(BattleAvatar avatar)
        {
            // A locked DirectivityTarget means this skill is already running, so it cannot start
            // again until OnBehaviorEnd clears it.
            if (DirectivityTarget != null)
            {
                return false;
            }

            // Each condition is combined into ok with &=, so every check runs and any single false
            // refuses the start: a stunned role fails even with full rage.
            bool ok = true;

            preCheckTarget = LockDirectivityTarget(avatar);
            // Directed skills need a candidate target now; undirected ones pass this check.
            ok &= !IsDirectivity || preCheckTarget != null;

            var role = avatar as BattleRole;
            // The skill's slot is found by matching its ID against the role's Skill, SuperSkill
            // and Attack slots and the head of DisposableSkills.
            bool isBattleSkill = (role.BattleBehaviors[BattleRole.eBehaviorType.Skill] != null) &&
                                 (ID == role.BattleBehaviors[BattleRole.eBehaviorType.Skill].ID);
            bool isSuperSkill = (role.BattleBehaviors[BattleRole.eBehaviorType.SuperSkill] != null) &&
                                (ID == role.BattleBehaviors[BattleRole.eBehaviorType.SuperSkill].ID);
            bool isAttack = (role.BattleBehaviors[BattleRole.eBehaviorType.Attack] != null) &&
                            (ID == role.BattleBehaviors[BattleRole.eBehaviorType.Attack].ID);
            bool isDisposableSkill = false;
            if (role.DisposableSkills.Count > 0)
            {
                isDisposableSkill = role.DisposableSkills.Peek().ID == ID;
            }


            if (isSuperSkill)
            {
                double curExp = role.Data[BattleRoleDef.eRoleProp.Xp];
                double maxExp = role.Data[BattleRoleDef.eRoleProp.MaxXp];
                // The super skill needs Xp exactly at MaxXp. Under auto-fight it also waits while
                // the scene's AI flag from an earlier super skill is still up.
                ok &= curExp == maxExp;

                if (role.Scene.AutoFight)
                {
                    ok &= !role.Scene.SuperSkillActiveAI;
                }

                ok &= !role.StatusCheck((uint)BattleEffectDef.eEffectStatusMask.CannotTriggerSuperSkill);
            }

            ok &= !role.StatusCheck((uint)BattleEffectDef.eEffectStatusMask.Stun);

            ok &= !role.StatusCheck((uint)BattleEffectDef.eEffectStatusMask.Chaos);

            ok &= !role.StatusCheck((uint)BattleEffectDef.eEffectStatusMask.StopSkill);

            if (isAttack)
            {
                ok &= !role.StatusCheck((uint)BattleEffectDef.eEffectStatusMask.CannotCastAttackSkill);
            }

            // Mute and CannotTriggerSuperSkill block both the super skill and the normal skill
            // slot.
            if (isSuperSkill || isBattleSkill)
            {
                ok &= !role.StatusCheck((uint)BattleEffectDef.eEffectStatusMask.Mute);
                ok &= !role.StatusCheck((uint)BattleEffectDef.eEffectStatusMask.CannotTriggerSuperSkill);
            }

            // Without an aggro target the distance test below is skipped and the check fails.
            ok &= role.Aggro.Target != null;
            if (ok)//如果角色具有有效技能释放对象
            {
                double distanceSquared = role.Pos.DistanceSquared(role.Aggro.Target.Pos);//获取角色的位置信息，并计算离目标的距离

                // The range is taken from the matched slot, tried in this order: super skill,
                // skill, disposable skill, then attack.
                var skill = isSuperSkill
                    ? role.BattleBehaviors[BattleRole.eBehaviorType.SuperSkill]
                    : isBattleSkill
                        ? role.BattleBehaviors[BattleRole.eBehaviorType.Skill]
                        : (isDisposableSkill ? role.DisposableSkills.Peek() : role.BattleBehaviors[BattleRole.eBehaviorType.Attack]);

                var skillBehavior = skill as SkillConfigBehavior;

                // AIUseDistance gets a 25% margin and is squared to compare with the squared
                // distance: a use distance of 4 becomes 5, so targets up to 25 squared units away
                // pass.
                double useDistance = skillBehavior.Config.AIUseDistance.Get(skillBehavior.Level, skillBehavior.PassiveLevel, skillBehavior.ExtraEffectLevel, avatar.Data.FuseSkill) * 1.25;

                ok &= distanceSquared <= useDistance * useDistance;
            }

            // While a super skill is active scene-wide, only skills with ForceUse may start.
            ok &= Config.ForceUse || !role.Scene.SuperSkillActive;

            return ok;
        }

        public override void OnBehaviorStart(BattleAvatar avatar)
        {
            base.OnBehaviorStart(avatar);
            var role = avatar as BattleRole;
            // Records the role's current scene position mask on the role at start.
            role.SkillPosMask = role.GetScenePosMask();
            if (IsDirectivity)
            {
                // The target is locked again with sorting, so it can differ from the one
                // StartConditionCheck found; LookAt is skipped when the target shares the caster's
                // position.
                DirectivityTarget = LockDirectivityTarget(avatar, true);
                if (DirectivityTarget.Pos != avatar.Pos)
                {
                    avatar.LookAt(DirectivityTarget.Pos);
                }
            }
            else
            {
                // Undirected skills face as configured. The options are the aggro target, the
                // centre of the box around all allies or all enemies, or the faction's forward
                // direction: +x for faction 0 and -x otherwise.
                switch (Config.NonDirectivityFaceType)
                {
                    case BattleRoleDef.eNonDirectivityFaceType.Aggro:
                        if (role.Aggro.Target != null)
                        {
                            avatar.LookAt(role.Aggro.Target.Pos);
                        }
                        break;
                    case BattleRoleDef.eNonDirectivityFaceType.AlliesCenter:
                    {
                        var bound = new AABB2f().Reset();
                        var allies = role.GetInteractiveAvatars(BattleRoleDef.eRoleRelationType.Allies, avatarCache,
                            0, true);
                        foreach (var ally in allies)
                        {
                            bound.AddPoint(ally.Pos);
                        }

                        avatarCache.Clear();

                        // Facing is left alone when the allies' centre equals the caster's own
                        // position.
                        if (bound.Center != avatar.Pos)
                        {
                            avatar.LookAt(bound.Center);
                        }

                        break;
                    }
                    case BattleRoleDef.eNonDirectivityFaceType.EnemyCenter:
                    {
                        var bound = new AABB2f().Reset();
                        var enemies = role.GetInteractiveAvatars(BattleRoleDef.eRoleRelationType.Enemy, avatarCache,
                            0, true);
                        if (enemies.Count != 0) {
                            foreach (var enemy in enemies) {
                                bound.AddPoint(enemy.Pos);
                            }
                            avatarCache.Clear();
                            avatar.LookAt(bound.Center);
                        } else
                            avatar.Dir = new Vector2f(role.Faction == 0 ? 1 : -1, 0);
                        break;
                    }
                    case BattleRoleDef.eNonDirectivityFaceType.EnemyDirection:
                    {
                        avatar.Dir = new Vector2f(role.Faction == 0 ? 1 : -1, 0);
                        break;
                    }
                }
            }

            //add a rage 0 effect to trigger skill status
            if ((role.BattleBehaviors[BattleRole.eBehaviorType.SuperSkill] != null) &&
                ID == role.BattleBehaviors[BattleRole.eBehaviorType.SuperSkill].ID)
            {
                // For the role's super skill, a zero-duration Clear RageEffect is queued to zero
                // Xp. Both scene flags are also raised, so StartConditionCheck holds back other
                // super skills and the AI.
                RageEffect clear = new RageEffect(0, 0, 0, 0, null, null);
                clear.Init(avatar);
                clear.Clear = true;
                clear.DurationL = LevelVar<double>.ZERO;
                avatar.AddEffects(clear);
                role.Scene.SuperSkillActive = true;
                role.Scene.SuperSkillActiveAI = true;
            }

            // Every start also queues a zero-duration RageEffect that adds this skill's Rage,
            // clamped to MaxXp when it triggers.
            RageEffect rage = new RageEffect(0, 0, 0, 0, null, null);
            rage.Init(avatar);
            rage.RageValue = Rage;
            rage.DurationL = LevelVar<double>.ZERO;
            avatar.AddEffects(rage);
        }

        public override bool OnBehaviorActivity(BattleAvatar avatar, double time)
        {
            // skillMap is indexed directly, so time must be a key that AddSkills registered. Nodes
            // that take a target get the locked one on directed skills and are skipped on
            // undirected ones; other nodes cast as they are.
            foreach (var node in skillMap[time])
            {
                if (node is IDirectivityAble)
                {
                    if (IsDirectivity)
                    {
                        (node as IDirectivityAble).DirectivityTarget = DirectivityTarget;
                    }
                    else
                    {
                        continue;
                    }
                }

                node.Cast(avatar, this);
            }

            return true;
        }

        public override void OnBehaviorEnd(BattleAvatar avatar)
        {
            DirectivityTarget = null;
            var role = avatar as BattleRole;
            if (role.BattleBehaviors[BattleRole.eBehaviorType.SuperSkill] != null &&
                ID == role.BattleBehaviors[BattleRole.eBehaviorType.SuperSkill].ID)
            {
                if(avatar.Scene.AutoFight)
                {
                    // Under auto-fight the AI flag stays up for two more seconds, while
                    // SuperSkillActive drops at once either way.
                    avatar.Scene.DelayFrameRun.AddSeconds(2, () =>
                    {
                        role.Scene.SuperSkillActiveAI = false;
                    });
                }
                else
                {
                    role.Scene.SuperSkillActiveAI = false;
                }
                role.Scene.SuperSkillActive = false;

                // Both the super skill and the normal skill put a one-second cooldown on the
                // role's first data skill, Skills[0], rather than on this ID.
                role.CdManager.SetCd(role.Data.Skills[0].ID, 1.0);
            }

            if (role.BattleBehaviors[BattleRole.eBehaviorType.Skill] != null &&
                ID == role.BattleBehaviors[BattleRole.eBehaviorType.Skill].ID)
            {
                role.CdManager.SetCd(role.Data.Skills[0].ID, 1.0);
            }
        }

        public void AddSkills(double awakeTime, params IBattleSkill[] skills)
        {
            List<IBattleSkill> list = null;
            // Skills are appended under awakeTime, creating the list on first use. A new time is
            // added once to AwakeTimes, which is then sorted ascending: adding 0.5 to [0.2, 1.0]
            // gives [0.2, 0.5, 1.0].
            if (!skillMap.TryGetValue(awakeTime, out list))
            {
                list = new List<IBattleSkill>();
                skillMap.Add(awakeTime, list);
            }

            list.AddRange(skills);

            if (!AwakeTimes.Contains(awakeTime))
            {
                AwakeTimes.Add(awakeTime);
                AwakeTimes.BubbleSort((a, b) => Math.Sign(a - b));
            }
        }

        public override bool OnBehaviorInterrupt(BattleBehavior incomingBehavior)
        {
            // Whether another behavior may cut this skill off comes from config.
            return Config.ForceInterrupt;
        }

        //施放者存活且技能不在CD
        public bool CheckCastCondition(BattleRole role)
        {
            // Castable when the role lacks the Death status and its cooldown for this ID, read
            // with the scene's pause state, is at or below zero.
            return !role.StatusCheck((uint)BattleRole.eRoleStatus.Death) && role.CdManager.GetCd(ID, role.Scene.Pause) <= 0;
        }
    }
}
