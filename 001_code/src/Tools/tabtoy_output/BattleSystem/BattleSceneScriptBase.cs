/*
 * Runs a staged battle in a scene: it places the player's roles, sends in enemy teams one company
 * and one team at a time, refills both sides from bench rosters when roles die, and decides the
 * result when a side is wiped out or time runs out. Init must be called first; it stores the
 * scene, subscribes to role add, dispose and boss-death events, places the player team, and fires
 * the first enemy team. Role deaths feed the bench logic. Role disposal either advances TeamIndex
 * and CompanyIndex through nextEnemy, which re-fires after a short delay, or ends the game. Update
 * drives the countdown that ends timed scenes. The bench helpers share usedBenchQueue with the
 * scene's BenchRoleQueue and BenchCountArr, so a bench role is never sent in twice.
 */
namespace BattleSystem
{

    using System;
    using System.Collections;
    using System.Collections.Generic;


    public class BattleSceneScriptBase
    {
        /// <summary>
        /// Counts super-skill uses by faction 1 roles; only CacheSkillUseNum increments it, and
        /// only in scene types that subscribe to RoleSkillUse.
        /// </summary>
        public int SuperSkillNum;
        /// <summary>
        /// Counts normal-skill uses by faction 1 roles, filled the same way as SuperSkillNum.
        /// </summary>
        public int SkillNum;
        /// <summary>
        /// The SurvivalTime entry picked from BattleConditions in Init, or null; checkAliveTime
        /// does nothing while it is null.
        /// </summary>
        private ICondition survivalTimeCondition;

        public BattleTeam GetTeam()
        {
            return team;
        }

        private int myHitNum;
        private int enemyHitNum;
        /// <summary>
        /// Selects the enemy company: the first index into Scene.EnemyRoles, the bench counters and
        /// the birth points. nextEnemy advances it.
        /// </summary>
        public int CompanyIndex;
        /// <summary>
        /// Selects the team within the current company: the second index into Scene.EnemyRoles.
        /// nextEnemy resets it to 0 when the company changes.
        /// </summary>
        public int TeamIndex;

        public BattleScene Scene;

        /// <summary>
        /// Victory conditions from ConditionFactory for activity, artifact and FighterEx scenes,
        /// and null for other scene types.
        /// </summary>
        public List<BattleCondition> BattleConditions;
        /// <summary>
        /// The player's formation built in initMyRoles; GetTeam returns it.
        /// </summary>
        public BattleTeam team;

        /// <summary>
        /// Uids of bench roles already sent onto the field. Entries are only added in this class,
        /// so a Uid listed here is skipped by the bench search and no longer counts as reserve in
        /// the time-out tally.
        /// </summary>
        Queue<string> usedBenchQueue = new Queue<string>();

        public BattleSceneScriptBase()
        {
        }

        void onHitEnemyGalaxy(object[] args)
        {
            if (CompanyIndex != 2)
            {
                return;
            }

            BattleRoleDef.BattleRoleHurtData data = args[1] as BattleRoleDef.BattleRoleHurtData;
            BattleAvatar attacker = data.Attacker;
            if (attacker.Faction == 0)
            {
                this.myHitNum += data.Value;
            }
            if (attacker.Faction == 1)
            {
                this.enemyHitNum += data.Value;
            }

        }

        /// <summary>
        /// Wires up the scene before combat. The steps must run in this order: initMyRoles must
        /// place the player roles before MyRolesCount reads their count, and fire(true) must spawn
        /// the first enemy team before the bench fill counts live roles per position. Each side is
        /// then topped up toward five roles. Example: with 3 starting player roles and a non-empty
        /// bench, the loop runs for i = 3 and 4, so AddBenchRole(0) is tried twice, and
        /// MyRolesCount rises only for the attempts that queued a role.
        /// </summary>
        public virtual void Init(BattleScene scene, string args)
        {
            Scene = scene;
            scene.AddEvent(BattleDef.eEvent.RoleDispose, new GameEventHandler(this.onRoleDispose));
            scene.AddEvent(BattleDef.eEvent.RoleAdd, new GameEventHandler(this.onRoleAdd));
            scene.AddEvent(BattleDef.eEvent.BOSSDeath, new GameEventHandler(onBossDie));

            // Only these scene types count enemy skill uses through CacheSkillUseNum.
            if (Scene.DB.type == eSceneType.ACTIVITY_BATTLE || Scene.DB.type == eSceneType.ARTIFACT_FIGHT | scene.DB.type == eSceneType.FighterEx)
            {
                scene.AddEvent(BattleDef.eEvent.RoleSkillUse, new GameEventHandler(CacheSkillUseNum));
            }
            this.initMyRoles();

            scene.MyRolesCount = Scene.MyRoles[0][0].Length;
            // For the same scene types, loads the victory conditions and keeps the SurvivalTime
            // entry. If several are present, the last one found wins.
            if (Scene.DB.type == eSceneType.ACTIVITY_BATTLE || Scene.DB.type == eSceneType.ARTIFACT_FIGHT | scene.DB.type == eSceneType.FighterEx)
            {
                
                BattleConditions = ConditionFactory.CreateCondition(Scene);
                survivalTimeCondition = null;
                if (BattleConditions != null)
                {
                    foreach (BattleCondition item in BattleConditions)
                    {
                        if (item is SurvivalTime)
                        {
                            survivalTimeCondition = item;
                        }
                    }
                }
                
            }
            else
            {
                BattleConditions = null;
                survivalTimeCondition = null;
                
            }
            this.fire(true);
            int i;
            if (Scene.MyRoles[0][0].Length < 5 && Scene.MyBenchRoles[0][0].Length > 0)
            {
                for (i = Scene.MyRoles[0][0].Length; i < 5; i++)
                {
                    if (this.AddBenchRole(0))
                        scene.MyRolesCount++;
                }
            }
            // The enemy top-up is skipped when the enemy bench array has no entry for the current
            // company.
            if (Scene.EnemyBenchRoles.Length > CompanyIndex && Scene.EnemyRoles[CompanyIndex][0].Length < 5 && Scene.EnemyBenchRoles[CompanyIndex][0].Length > 0)
            {
                for (i = Scene.EnemyRoles[CompanyIndex][0].Length; i < 5; i++)
                {
                    if (this.AddBenchRole(1))
                        Scene.EnemyRolesCount++;
                }
            }
        }

        /// <summary>
        /// Builds the player team at birthPoint[CompanyIndex] and adds each role of MyRoles[0][0]
        /// to the scene as faction 0 at its formation slot, facing +x. Every role gets an
        /// onRoleDeath handler. The formation is then recomputed at birthPoint[EnemyRoles.Length],
        /// the point after the last company, and each AI walks to 8 units short of its slot there.
        /// Example: with 3 enemy companies, the targets are computed from birthPoint[3].
        /// </summary>
        protected virtual void initMyRoles()
        {
            BattleRoleData role;
            team = new BattleTeam(false);
            team.Pos = new Vector2f(Scene.DB.birthPoint[CompanyIndex], 0d);

            for(int i =0;i<Scene.MyRoles[0][0].Length;i++)
            {
                role = Scene.MyRoles[0][0][i];
                team.AddToTeam(role.Uid, role.DB);
                
            }
            // Update lays out the slots, so it must run after every AddToTeam and before
            // GetTeamPos is read.
            team.Update();

            BattleRole tmprole;
            for (int i = 0; i < Scene.MyRoles[0][0].Length;i++ )
            {
                role = Scene.MyRoles[0][0][i];
                tmprole = Scene.AddRole(role, 0, this.team.GetTeamPos(role.Uid));

                tmprole.AddEvent(BattleDef.eEvent.RoleDeath, onRoleDeath);
            }
        
            foreach (BattleRole item2 in Scene.RolesDic[0].Values)
            {
                tmprole = item2;
                Vector2f teamPos = team.GetTeamPos(tmprole.Data.Uid);
                tmprole.Dir = new Vector2f(1d, 0d);
                tmprole.Pos = teamPos;
            }

            team.Pos = new Vector2f(Scene.DB.birthPoint[Scene.EnemyRoles.Length], 0d);
            team.Update();
            foreach (BattleRole item2 in Scene.RolesDic[0].Values)
            {
                tmprole = item2;
                Vector2f teamPos = team.GetTeamPos(tmprole.Data.Uid);
                ((BattleAI)tmprole.AI).SetDestination(new Vector2f(teamPos.x - 8d, teamPos.y));
            }
        }

        /// <summary>
        /// Called between enemy companies from nextEnemy. Each player role gets a heal of its
        /// RecoverHp value and a rage gain of its RecoverXp value, both applied as DirectAdd
        /// effects. The heal ignores the rejuvenate rule.
        /// </summary>
        protected virtual void ResetMyRoles()
        {
            foreach (BattleRole item in Scene.RolesDic[0].Values)
            {
                HealEffect heal = new HealEffect(0u, 0u, 0u, 0u, null, null)
                {
                    DirectAdd = item.Data[BattleRoleDef.eRoleProp.RecoverHp],
                    IgnoreRejuvenate = true
                };
                RageEffect rage = new RageEffect(0u, 0u, 0u, 0u, null, null)
                {
                    ShowTips = true,
                    DirectAdd = item.Data[BattleRoleDef.eRoleProp.RecoverXp]
                };
                heal.Init(item);
                rage.Init(item);
                item.AddEffects(new BattleEffect[] { heal });
                item.AddEffects(new BattleEffect[] { rage });
            }
        }

        /// <summary>
        /// Spawns the enemy team Scene.EnemyRoles[CompanyIndex][TeamIndex] as faction 1 at
        /// birthPoint[CompanyIndex + 1]. It resets EnemyRolesCount and counts each spawned role
        /// again. Every faction 1 role faces -x and is told to hold its own slot. Company and team
        /// start events are then dispatched. Opening cooldowns are rolled only for the first
        /// company, while passive skills and the disposable skill queues are rebuilt for every role
        /// on each call.
        /// </summary>
        protected virtual void fire(bool newCompany)
        {
            this.Scene.EnemyRolesCount = 0;
            BattleTeam enemyTeam = new BattleTeam(true);
            enemyTeam.Pos = new Vector2f(Scene.DB.birthPoint[CompanyIndex + 1], 0d);
            int i = 0;
            BattleRoleData role;
            for (; i < Scene.EnemyRoles[CompanyIndex][TeamIndex].Length; i++)
            {
                role = Scene.EnemyRoles[CompanyIndex][TeamIndex][i];
                enemyTeam.AddToTeam(role.Uid, role.DB);
            }

            enemyTeam.Update();
            i = 0;
            for (; i < this.Scene.EnemyRoles[this.CompanyIndex][this.TeamIndex].Length; i++)
            {
                role = Scene.EnemyRoles[CompanyIndex][TeamIndex][i];
                BattleRole battleRole  = this.Scene.AddRole(role, 1, enemyTeam.GetTeamPos(role.Uid));
                this.Scene.EnemyRolesCount++;
                battleRole.AddEvent(BattleDef.eEvent.RoleDeath, onRoleDeath);
            }

            BattleRole tmprole;
            // This loop covers every faction 1 role already in the scene, not only the ones just
            // spawned, so each one is re-placed into the new formation.
            foreach (BattleRole item2 in Scene.RolesDic[1].Values)
            {
                tmprole = item2;
                Vector2f teamPos = enemyTeam.GetTeamPos(tmprole.Data.Uid);
                tmprole.Pos = teamPos;
                tmprole.Dir = new Vector2f(-1d, 0d);
                ((BattleAI)tmprole.AI).SetDestination(new Vector2f(teamPos.x, teamPos.y));
            }

            if (newCompany)
            {
                Scene.DispatchEvent(BattleDef.eEvent.SceneCompanyStart, new object[] { this.CompanyIndex });
            }
            Scene.DispatchEvent(BattleDef.eEvent.SceneTeamStart, new object[] { this.TeamIndex });
            Scene.DispatchEvent(BattleDef.eEvent.Log, new object[] { "[Scene fire]", CompanyIndex, TeamIndex });
            if (0 == this.CompanyIndex)
            {
                this.SetStartCd();
            }
            this.SetPassiveSkill();
        }

        protected virtual void onRoleAdd(object[] args)
        {
            BattleRole role = args[0] as BattleRole;

        }
        /// <summary>
        /// Tries to queue a replacement for the dead role on its own side. The result is true
        /// whenever BenchRoleQueue holds any entry, from either faction, so a replacement still
        /// pending from an earlier death also counts.
        /// </summary>
        protected virtual bool onBenchCheck(BattleRole role, long xp = 0)
        {
            this.AddBenchRole(role.Faction, role, xp);
            return this.Scene.BenchRoleQueue.Count > 0;
        }

        /// <summary>
        /// Chooses which position class to refill. The search starts from the dead role's class, or
        /// Near when there is none, and counts live roles of that faction per class, both on the
        /// field and waiting in BenchRoleQueue. A class is refilled only if it has fewer than 3
        /// live roles and its BenchCountArr slot is above zero. Otherwise the search moves Near to
        /// Middle, Middle to Far, and Far back to Near, at most 3 steps. Example: a Middle role
        /// dies while Middle already has 3 live roles, so Far is tried, then Near. If the start
        /// class is none of the six listed types, no branch matches and the result is false.
        /// </summary>
        private bool AddBenchRole(int faction, BattleRole deathRole = null, long xp = 0)
        {
            double xpRatio = 0.0;
            BattleRoleDef.eRolePosType posType = BattleRoleDef.eRolePosType.Near;
            if (deathRole != null)
            {
                // xpRatio is the share of the dead role's MaxXp carried by the hit. Example: xp
                // 300 against MaxXp 1000 gives 0.3.
                xpRatio = (1.0 * xp) / deathRole.Data[BattleRoleDef.eRoleProp.MaxXp];//这次伤害将情绪值熬成替补情绪值的比例 8.20
                posType = deathRole.Data.DB.RolePosType;
            }
            int nearCount = 0;
            int middleCount = 0;
            int farCount = 0;

            foreach (KeyValuePair<string, BattleRole> item in this.Scene.RolesDic[faction])
            {
                if (item.Value.Data.DB.RolePosType == BattleRoleDef.eRolePosType.Near
                    || item.Value.Data.DB.RolePosType == BattleRoleDef.eRolePosType.NearNpc)
                {
                    if (item.Value.Data[BattleRoleDef.eRoleProp.Hp] > 0L) nearCount++;
                }
                else if (item.Value.Data.DB.RolePosType == BattleRoleDef.eRolePosType.Middle
                    || item.Value.Data.DB.RolePosType == BattleRoleDef.eRolePosType.MiddleNpc)
                {
                    if (item.Value.Data[BattleRoleDef.eRoleProp.Hp] > 0L) middleCount++;
                }
                else if (item.Value.Data.DB.RolePosType == BattleRoleDef.eRolePosType.Far
                    || item.Value.Data.DB.RolePosType == BattleRoleDef.eRolePosType.FarNpc)
                {
                    if (item.Value.Data[BattleRoleDef.eRoleProp.Hp] > 0L) farCount++;
                }
            }

            foreach (BenchRole item in this.Scene.BenchRoleQueue)
            {
                if (faction == item.faction)
                {
                    if (item.data.DB.RolePosType == BattleRoleDef.eRolePosType.Near
                        || item.data.DB.RolePosType == BattleRoleDef.eRolePosType.NearNpc)
                    {
                        if (item.data[BattleRoleDef.eRoleProp.Hp] > 0L) nearCount++;
                    }
                    else if (item.data.DB.RolePosType == BattleRoleDef.eRolePosType.Middle
                        || item.data.DB.RolePosType == BattleRoleDef.eRolePosType.MiddleNpc)
                    {
                        if (item.data[BattleRoleDef.eRoleProp.Hp] > 0L) middleCount++;
                    }
                    else if (item.data.DB.RolePosType == BattleRoleDef.eRolePosType.Far
                        || item.data.DB.RolePosType == BattleRoleDef.eRolePosType.FarNpc)
                    {
                        if (item.data[BattleRoleDef.eRoleProp.Hp] > 0L) farCount++;
                    }
                }
            }

            for (int i = 0; i < 3; ++i)
            {
                if (posType == BattleRoleDef.eRolePosType.Near
                    || posType == BattleRoleDef.eRolePosType.NearNpc)
                {
                    // Player benches always use company slot 0, while enemy benches use the
                    // current company. Index [0][0] is Near, [0][1] is Middle and [0][2] is Far.
                    if (nearCount < 3 && this.Scene.BenchCountArr[faction][faction == 0 ? 0 : CompanyIndex][0][0] > 0)
                    {
                        return AddBenchRole(faction, deathRole, BattleRoleDef.eRolePosType.Near, xpRatio);
                    }

                    posType = BattleRoleDef.eRolePosType.Middle;
                }
                else if (posType == BattleRoleDef.eRolePosType.Middle
                         || posType == BattleRoleDef.eRolePosType.MiddleNpc)
                {
                    if (middleCount < 3 && this.Scene.BenchCountArr[faction][faction == 0 ? 0 : CompanyIndex][0][1] > 0)
                    {
                        return AddBenchRole(faction, deathRole, BattleRoleDef.eRolePosType.Middle, xpRatio);
                    }

                    posType = BattleRoleDef.eRolePosType.Far;
                }
                else if (posType == BattleRoleDef.eRolePosType.Far
                         || posType == BattleRoleDef.eRolePosType.FarNpc)
                {
                    if (farCount < 3 && this.Scene.BenchCountArr[faction][faction == 0 ? 0 : CompanyIndex][0][2] > 0)
                    {
                        return AddBenchRole(faction, deathRole, BattleRoleDef.eRolePosType.Far, xpRatio);
                    }

                    posType = BattleRoleDef.eRolePosType.Near;
                }
            }
            return false;
        }

        /// <summary>
        /// Queues the first bench role of the requested class whose Uid is not yet in
        /// usedBenchQueue. The role's Xp is raised by 80% of xpRatio times its own MaxXp and capped
        /// at MaxXp. Example: MaxXp 1000 with xpRatio 0.5 adds 400. Its spawn slot comes from a
        /// one-role temporary team at its side's birth point. The scene spawns the role later from
        /// BenchRoleQueue, using the stored position and onRoleDeath as the death callback.
        /// </summary>
        bool AddBenchRole(int faction, BattleRole deathRole, BattleRoleDef.eRolePosType posType, double xpRatio = 0)
        {
            BattleRoleDef.eRolePosType benchPosType = BattleRoleDef.eRolePosType.None;
            BattleRoleData[][] benchRoleData = faction == 0 ? this.Scene.MyBenchRoles[0] : this.Scene.EnemyBenchRoles[CompanyIndex];
            for (int i = 0; i < benchRoleData[0].Length; i++)
            {
                if (this.usedBenchQueue.Contains(benchRoleData[0][i].Uid))
                {
                    continue;
                }

                if (benchRoleData[0][i].DB.RolePosType == BattleRoleDef.eRolePosType.Near
                    || benchRoleData[0][i].DB.RolePosType == BattleRoleDef.eRolePosType.NearNpc)
                    benchPosType = BattleRoleDef.eRolePosType.Near;
                else if (benchRoleData[0][i].DB.RolePosType == BattleRoleDef.eRolePosType.Middle
                         || benchRoleData[0][i].DB.RolePosType == BattleRoleDef.eRolePosType.MiddleNpc)
                    benchPosType = BattleRoleDef.eRolePosType.Middle;
                else if (benchRoleData[0][i].DB.RolePosType == BattleRoleDef.eRolePosType.Far
                         || benchRoleData[0][i].DB.RolePosType == BattleRoleDef.eRolePosType.FarNpc)
                    benchPosType = BattleRoleDef.eRolePosType.Far;
                if (benchPosType == posType)
                {
                    benchRoleData[0][i].NowProps[(int)BattleRoleDef.eRoleProp.Xp] +=
                        (int)(benchRoleData[0][i].NowProps[(int)BattleRoleDef.eRoleProp.MaxXp] * xpRatio * 0.8f);
                    benchRoleData[0][i].NowProps[(int)BattleRoleDef.eRoleProp.Xp] = Math.Min(benchRoleData[0][i].NowProps[(int)BattleRoleDef.eRoleProp.Xp],
                        benchRoleData[0][i].NowProps[(int)BattleRoleDef.eRoleProp.MaxXp]);

                    BattleTeam tmpTeam = new BattleTeam(!(faction == 0));
                    tmpTeam.Pos = new Vector2f(Scene.DB.birthPoint[faction == 0 ? CompanyIndex : CompanyIndex + 1], 0d);
                    tmpTeam.AddToTeam(benchRoleData[0][i].DB.id, benchRoleData[0][i].DB);
                    tmpTeam.Update();
                    Vector2f pos = tmpTeam.GetTeamPos(benchRoleData[0][i].DB.id);
                    // When the replacement stands in for a dead role, its x is set from the dead
                    // role's position by the difference of the class offsets. Example: a player
                    // Near role dies at x = 10 and a Far role replaces it: 10 - (4 - 0) = 6, so
                    // the replacement stands further back. For an enemy the sign flips: 10 + 4 - 0
                    // = 14.
                    if (deathRole != null && deathRole.Faction == 0)
                    {
                        pos.x = deathRole.Pos.x
                            - (GetBenchPosOffset(deathRole.Data.DB.RolePosType) - GetBenchPosOffset(benchRoleData[0][i].DB.RolePosType));
                    }
                    else if (deathRole != null && deathRole.Faction == 1)
                    {
                        pos.x = deathRole.Pos.x
                            + GetBenchPosOffset(deathRole.Data.DB.RolePosType) - GetBenchPosOffset(benchRoleData[0][i].DB.RolePosType);
                    }
                    this.Scene.BenchRoleQueue.Enqueue(new BenchRole { data = benchRoleData[0][i], faction = faction, pos = pos, deathRoleId = deathRole == null ? string.Empty : deathRole.Data.Sid, deathCallback = this.onRoleDeath });
                    int ipos = 0;   //查看是那个位置    0 近战 1 中间  2 远程
                    if (posType == BattleRoleDef.eRolePosType.Middle)
                    {
                        ipos = 1;
                    }
                    else if (posType == BattleRoleDef.eRolePosType.Far)
                    {
                        ipos = 2;
                    }
                    // Uses the same bench counter slot that the class search checked, so each
                    // class gives out only as many roles as its counter allows.
                    this.Scene.BenchCountArr[faction][faction == 0 ? 0 : CompanyIndex][0][ipos]--;//替补口计数 （替补上场的对应归类减去一人）8.20
                    usedBenchQueue.Enqueue(benchRoleData[0][i].Uid);
                    tmpTeam.Dispose();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Handles a role's death. Nothing happens once the game has a defeated camp. The handler
        /// is removed so it runs at most once per role. args[1] must be a boxed long holding the xp
        /// of the killing hit. If a replacement is pending, nothing else happens, and an enemy
        /// death is also ignored while more enemy teams or companies remain. Otherwise, when every
        /// queried role of that faction has no Hp left, all roles get the God prop set to 15 and
        /// their AI is switched off and set idle, which freezes the field while onRoleDispose
        /// settles the result.
        /// </summary>
        protected virtual void onRoleDeath(object[] args)
        {
            if (Scene.GameOverDefeatCamp != -1)
            {
                return;
            }
            BattleRole deathRole = args[0] as BattleRole;
            deathRole.RemoveEvent(BattleDef.eEvent.RoleDeath, onRoleDeath);
            //死亡后，是否引发替补角色
            if (onBenchCheck(deathRole, (long)args[1]))
            {
                return;
            }
            if (deathRole.Faction != 0 && (Scene.EnemyRoles.Length > CompanyIndex + 1 || Scene.EnemyRoles[CompanyIndex].Length > TeamIndex + 1))
            {
                return;
            }
            List<BattleAvatar> factionRoles = Scene.Query(deathRole.Faction, null, null);
            bool allDead = true;
            for (int i = 0; i < factionRoles.Count; i++)
            {
                if (factionRoles[i].Data[BattleRoleDef.eRoleProp.Hp] > 0)
                {
                    allDead = false;
                    break;
                }
            }
            if (allDead)
            {
                for (int j = 0; j < Scene.RolesDic.Length; j++)
                {
                    foreach (BattleRole item in Scene.RolesDic[j].Values)
                    {
                        item.Data.Set(BattleRoleDef.eRoleProp.God, 15L, false);
                    }
                }

                for (int k = 0; k < Scene.RolesDic.Length; k++)
                {
                    foreach (BattleRole item in Scene.RolesDic[k].Values)
                    {
                        item.SetAIEnable(false);
                        item.DoBehavior(new IdleBehavior(), false);
                    }
                }
            }
        }
        /// <summary>
        /// In BOSSFIGHT scenes, a boss death applies a DeathEffect to every enemy role in every
        /// company and team, through each data entry's Role.
        /// </summary>
        private void onBossDie(params object[] args)
        {
            if (Scene.DB.type == eSceneType.BOSSFIGHT)
            {
                BattleRole deathRole = args[0] as BattleRole;
                for (int i = 0; i < Scene.EnemyRoles.Length; i++)
                {
                    for (int j = 0; j < Scene.EnemyRoles[i].Length; j++)
                    {
                        for (int k = 0; k < Scene.EnemyRoles[i][j].Length; k++)
                        {
                            BattleRole role = Scene.EnemyRoles[i][j][k].Role;
                            DeathEffect effect = new DeathEffect();
                            effect.Init(role);
                            role.AddEffects(new BattleEffect[] { effect });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Settles the outcome once a side's last role is disposed. It returns early while the
        /// disposed role's faction still has any active role other than the DRAGON_ID role. In
        /// MultiArena it also waits while a replacement is queued or any bench role of that side is
        /// unused. In activity, artifact and FighterEx scenes, a player loss or the last enemy team
        /// ends the game through checkWin. Otherwise a player loss ends the game, and an enemy wipe
        /// either advances to the next team through nextEnemy or ends the game with faction 1
        /// defeated.
        /// </summary>
        protected virtual void onRoleDispose(object[] args)
        {
            if (Scene.GameOverDefeatCamp != -1)
            {
                return;
            }
            BattleRole disposedRole = args[0] as BattleRole;
            foreach (var item in Scene.RolesDic[disposedRole.Faction].Values)
            {
                //特殊角色白骑士
                if (!item.Data.Sid.Equals(BattleRole.DRAGON_ID) && item.Active)
                {
                    return;
                }
            }
            if (Scene.DB.type == eSceneType.MultiArena)
            {
                if (Scene.BenchRoleQueue.Count > 0)
                {
                    return;
                }
                BattleRoleData[][] benchRoles = disposedRole.Faction == 0 ? Scene.MyBenchRoles[0] : Scene.EnemyBenchRoles[CompanyIndex];
                for (int i = 0; i < benchRoles[0].Length; i++)
                {
                    if (!usedBenchQueue.Contains(benchRoles[0][i].Uid))
                    {
                        return;
                    }
                }
            }
            if (Scene.DB.type == eSceneType.ACTIVITY_BATTLE || Scene.DB.type == eSceneType.ARTIFACT_FIGHT || Scene.DB.type == eSceneType.FighterEx)
            {
               
                // && binds tighter than ||, so this is true for any player loss, or for an enemy
                // loss when both the company and the team are the last ones.
                if (disposedRole.Faction == 0 || Scene.EnemyRoles.Length <= CompanyIndex + 1 && Scene.EnemyRoles[CompanyIndex].Length <= TeamIndex + 1)
                {
                    Scene.GameOver(checkWin(disposedRole.Faction));

                    return;
                }
            }
            if (disposedRole.Faction == 0)
            {
                Scene.GameOver(disposedRole.Faction);

            }
            else
            {
                // True whenever a later company or a later team exists. When only a later company
                // exists, TeamIndex goes past the end and nextEnemy moves on to the next company.
                if (Scene.EnemyRoles.Length > CompanyIndex + 1 || Scene.EnemyRoles[CompanyIndex].Length > TeamIndex + 1)
                {
                    Scene.DispatchEvent(BattleDef.eEvent.SceneTeamEnd, new object[] { TeamIndex });
                    TeamIndex++;
                    nextEnemy(new object[0]);
                    return;
                }
                Scene.GameOver(disposedRole.Faction);
            }
        }
        /// <summary>
        /// 存活时间判断
        /// </summary>
        public void checkAliveTime()
        {
            // When the survival-time condition is met, every faction 1 role on the field is set to
            // 0 Hp. Only UpdateRemainingTime calls this, and only in activity and artifact scenes.
            if (survivalTimeCondition != null)
            {
                if (survivalTimeCondition.checkCondition(Scene))
                {
                        Dictionary<string, BattleRole> roles = Scene.RolesDic[1];
                        foreach (BattleRole battleRole in roles.Values)
                        {
                            battleRole.Data.Set(BattleRoleDef.eRoleProp.Hp, 0L, false);
                        }
                }

            }

        }

        /// <summary>
        /// 胜利条件判断
        /// </summary>
        /// <param name="faction"></param>
        /// <returns></returns>
        private int checkWin(int faction)
        {
            // Rebuilds the conditions on every call and tests them in order, logging each result.
            // The first failure returns 0, so the player side is passed to GameOver. If all pass,
            // or no conditions exist, the faction that was wiped is returned.
            BattleConditions = ConditionFactory.CreateCondition(Scene);
            if (BattleConditions != null)
            {
                bool passed = true;
                foreach (ICondition item in BattleConditions)
                {

                    passed = item.checkCondition(Scene);
                    Scene.DispatchEvent(BattleDef.eEvent.Log, "[Condition]", item.GetType().Name, passed);
                    if (!passed)
                    {
                        return 0;
                    }
                }
                return faction;
            }
            else
            {
                return faction;
            }
        }

        /// <summary>
        /// Called after TeamIndex has been advanced. If the company has no team at that index, the
        /// company ends, CompanyIndex advances, TeamIndex resets to 0, and after 0.1 s the player
        /// roles are healed before the next company fires. Otherwise the next team of the same
        /// company fires after 0.3 s.
        /// </summary>
        private void nextEnemy(params object[] args)
        {
            if (Scene.EnemyRoles[CompanyIndex].Length <= TeamIndex)
            {
                Scene.DispatchEvent(BattleDef.eEvent.SceneCompanyEnd, new object[] { CompanyIndex });
                CompanyIndex++;
                TeamIndex = 0;
                Scene.DelayFrameRun.AddSeconds(0.1f, delegate
                {
                    ResetMyRoles();
                    fire(true);
                });

            }
            else
            {
                Scene.DelayFrameRun.AddSeconds(0.3f, delegate
                {
                    fire(false);
                });
            }

        }

        /// <summary>
        /// Per-frame entry point for the scene; the base version only runs the countdown.
        /// </summary>
        public virtual void Update()
        {
            UpdateRemainingTime();
        }
        /// <summary>
        /// 时间到，判断剩余血量玩家胜利
        /// </summary>
        public virtual void timeLoser()
        {
            int myCount = 0, enemyCount = 0, defeatCamp = 0;

            foreach (BattleRole role in Scene.RolesDic[0].Values)
            {
                if (!role.Data.Sid.Equals(BattleRole.DRAGON_ID) && role.Data[BattleRoleDef.eRoleProp.Hp] > 0L)
                {
                    myCount++;
                }
            }
            foreach (BattleRole role in Scene.RolesDic[1].Values)
            {
                if (!role.Data.Sid.Equals(BattleRole.DRAGON_ID) && role.Data[BattleRoleDef.eRoleProp.Hp] > 0L)
                {
                    enemyCount++;
                }
            }

            defeatCamp = 0;
            if (myCount > enemyCount) defeatCamp = 1;
            if (myCount < enemyCount) defeatCamp = 0;
            if (myCount == enemyCount)
            {
                defeatCamp = 1;
            }
            Scene.GameOver(defeatCamp);
        }


        /// <summary>
        /// Sets opening cooldowns for every role on the field. HULAO_OFF_ID and DRAGON_ID roles get
        /// 99999 on skill 0. Other roles with more than 3 skill slots and a skill in slot 2 get a
        /// random draw r on that skill, scaled by the role's position class: Near gives r*2, Middle
        /// gives r*1.5+2.5, Far gives r*1.5+4.5, and any other mask gives 0. The value is then
        /// multiplied by cdRatio[1][0], CdFactor and cdRatio[1][1]. Example: a Middle role drawing
        /// 0.4 gets 3.1 before those factors.
        /// </summary>
        private void SetStartCd()
        {
            for (int i = 0; i < Scene.RolesDic.Length; i++)
            {
                foreach (var item in Scene.RolesDic[i].Values)
                {
                    if (item.Data.Sid == BattleRole.HULAO_OFF_ID || item.Data.Sid == BattleRole.DRAGON_ID)
                    {
                        item.CdManager.SetCd((item.Data.Skills[0] as SkillBehaviorConfig).ID, 99999);
                    }
                    else
                    {
                        if (item.Data.Skills.Length > 3 && item.Data.Skills[2] != null)
                        {
                            double startCd = item.Scene.Random.NextDouble();
                            // The switch compares the whole mask against single class values, so a
                            // mask that combines classes falls to the default and gets no delay.
                            switch (item.Data.DB.PosTypeMask())
                            {
                                case (uint)BattleRoleDef.eRolePosType.Near:
                                    startCd *= 2;
                                    break;
                                case (uint)BattleRoleDef.eRolePosType.Middle:
                                    startCd = startCd * 1.5f + 2.5f;
                                    break;
                                case (uint)BattleRoleDef.eRolePosType.Far:
                                    startCd = startCd * 1.5f + 4.5f;
                                    break;
                                default:
                                    startCd = 0;
                                    break;
                            }
                            var cd = startCd * item.Data.cdRatio[1][0] * item.CdFactor * item.Data.cdRatio[1][1];
                            item.CdManager.SetCd((item.Data.Skills[2] as SkillBehaviorConfig).ID, cd);
                        }
                    }
                }
            }
        }

        private void SetPassiveSkill()
        {
            for (int i = 0; i < Scene.RolesDic.Length; i++)
            {
                foreach (var role in Scene.RolesDic[i].Values)
                {
                    SetPassiveSkill(role);
                }
            }
        }

        /// <summary>
        /// Rebuilds the role's skills from slot 4 upward. Passive skills start at once through
        /// DoBehavior. The others, none at all for HULAO_OFF_ID roles, are sorted by ascending AI
        /// use distance and placed in DisposableSkills. The AI's open-skill range is set from the
        /// queue head, so the shortest-range skill sets when the AI opens fire. Every queued skill
        /// must be a SkillConfigBehavior for the sort and the cast to work.
        /// </summary>
        public void SetPassiveSkill(BattleRole role)
        {
            List<BattleBehavior> skills = new List<BattleBehavior>();
            role.DisposableSkills.Clear();
            for (int j = 4; j < role.Data.Skills.Length; j++)
            {
                if (role.Data.Skills[j] != null)
                {
                    BattleBehavior skill = role.Data.Skills[j].CreateInstance(role.Data.SkillLevels[j],0, role.Data.ExtraEffectLevels[j], null) as BattleBehavior;
                    if (skill is PassiveBehavior)
                    {
                        role.DoBehavior(skill, false);
                        continue;
                    }
                    else
                    {
                        if (role.Data.Sid == BattleRole.HULAO_OFF_ID)
                        {
                            continue;
                        }
                        skills.Add(skill);
                    }
                }
            }
            ClassStaticEx.BubbleSort(skills, CompareByAIDistance);
            foreach (BattleBehavior skill in skills)
            {
                role.DisposableSkills.Enqueue(skill);
            }
            if (role.DisposableSkills.Count > 0)
            {
                var nextSkill = ((SkillConfigBehavior)role.DisposableSkills.Peek());
                ((BattleAI)role.AI).SetOpenSkillRange(nextSkill.Config.AIUseDistance.Get(nextSkill.Level));
            }
        }

        /// <summary>
        /// Orders skills by ascending AIUseDistance at each skill's level and returns 1, 0 or -1.
        /// Both arguments must be SkillConfigBehavior instances.
        /// </summary>
        static int CompareByAIDistance(BattleBehavior x, BattleBehavior y)
        {
            SkillConfigBehavior xSkill = x as SkillConfigBehavior;
            SkillConfigBehavior ySkill = y as SkillConfigBehavior;
            if (xSkill.Config.AIUseDistance.Get(xSkill.Level) > ySkill.Config.AIUseDistance.Get(ySkill.Level))
            {
                return 1;
            }
            else
                if (xSkill.Config.AIUseDistance.Get(xSkill.Level) == ySkill.Config.AIUseDistance.Get(ySkill.Level))
                {
                    return 0;
                }
                else
                    return -1;
        }

        /// <summary>
        /// Depth of each position class from the front line, used to place a replacement relative
        /// to the role it replaces: Near is 4, Middle is 2, and Far or any other class is 0.
        /// </summary>
        int GetBenchPosOffset(BattleRoleDef.eRolePosType posType)
        {
            if (posType == BattleRoleDef.eRolePosType.Near || posType == BattleRoleDef.eRolePosType.NearNpc)
                return 2 * 2;
            else if (posType == BattleRoleDef.eRolePosType.Middle || posType == BattleRoleDef.eRolePosType.MiddleNpc)
                return 1 * 2;
            else if (posType == BattleRoleDef.eRolePosType.Far || posType == BattleRoleDef.eRolePosType.FarNpc)
                return 0;
            return 0;
        }

        /// <summary>
        /// Handles RoleSkillUse. args[0] is the role and args[1] the skill used. For faction 1
        /// roles, a skill whose ID matches the role's current Skill or SuperSkill behavior adds one
        /// to SkillNum or SuperSkillNum.
        /// </summary>
        private void CacheSkillUseNum(params object[] args)
        {
            BattleRole role = args[0] as BattleRole;
            BattleBehavior skill = args[1] as BattleBehavior;
            BattleBehavior normalSkill = role.BattleBehaviors[BattleRole.eBehaviorType.Skill];
            BattleBehavior superSkill = role.BattleBehaviors[BattleRole.eBehaviorType.SuperSkill];
            if (role.Faction == 1)
            {
                if (normalSkill != null && skill.ID == normalSkill.ID)
                {
                    SkillNum++;
                }
                if (superSkill != null && skill.ID == superSkill.ID)
                {
                    SuperSkillNum++;
                }
            }
        }
        /// <summary>
        /// Runs the countdown only while time remains, so the time-out branch runs once: after it,
        /// RemainingTime is no longer positive. On time-out, defeatCamp is 0 unless MultiArena
        /// scoring chooses otherwise, and every role of the defeated camp has its effects cleared
        /// and is set to 0 Hp.
        /// </summary>
        protected virtual void UpdateRemainingTime()
        {
            if (Scene.RemainingTime > 0.0)
            {
                Scene.RemainingTime = Scene.DB.time - Scene.Time;
                if (Scene.DB.type == eSceneType.ACTIVITY_BATTLE || Scene.DB.type == eSceneType.ARTIFACT_FIGHT )
                {
                    checkAliveTime();
                }
                int defeatCamp = 0;
                if (Scene.RemainingTime <= 0.0)
                {
                    // MultiArena scoring: each living field role other than DRAGON_ID adds 1 to
                    // its side's count and adds its Hp/MaxHp to the side's Hp ratio. Each unused
                    // bench role with Hp and each queued replacement adds 1 to both. The side with
                    // the lower count loses, then the side with the lower ratio, and a full tie
                    // defeats the player. Example: counts 3 and 3, with ratios 2.0 and 2.5, gives
                    // defeatCamp 0.
                    if (Scene.DB.type == eSceneType.MultiArena)
                    {
                        int myCount = 0;
                        int enemyCount = 0;
                        double myHpRatio = 0.0;
                        double enemyHpRatio = 0.0;
                        for (int i = 0; i < 2; i++)
                        {
                            int count = 0;
                            double hpRatio = 0.0;
                            BattleRoleData[][][] benchRoles;
                            foreach (BattleRole battleRole in Scene.RolesDic[i].Values)
                            {
                                if (!battleRole.Data.Sid.Equals(BattleRole.DRAGON_ID) && battleRole.Data[BattleRoleDef.eRoleProp.Hp] > 0L)
                                {
                                    count++;
                                    hpRatio += (float)battleRole.Data[BattleRoleDef.eRoleProp.Hp] / (float)battleRole.Data[BattleRoleDef.eRoleProp.MaxHp];
                                }
                            }
                            benchRoles = i == 0 ? Scene.MyBenchRoles : Scene.EnemyBenchRoles;
                            // Both sides read bench group [0][0], so the enemy tally counts only
                            // the first company's bench.
                            foreach (BattleRoleData roleData in benchRoles[0][0])
                            {
                                if (roleData != null && !usedBenchQueue.Contains(roleData.Uid) && !roleData.Sid.Equals(BattleRole.DRAGON_ID) && roleData[BattleRoleDef.eRoleProp.Hp] > 0L)
                                {
                                    count++;
                                    hpRatio++;
                                }
                            }

                            if (i == 0) { myCount = count; myHpRatio = hpRatio; }
                            else if (i == 1) { enemyCount = count; enemyHpRatio = hpRatio; }
                        }

                        foreach (BenchRole benchRole in Scene.BenchRoleQueue)
                        {
                            if (benchRole.faction == 0)
                            {
                                myCount++;
                                myHpRatio += 1.0;
                            }
                            else if (benchRole.faction == 1)
                            {
                                enemyCount++;
                                enemyHpRatio += 1.0;
                            }
                        }

                        if (myCount < enemyCount) defeatCamp = 0;
                        else if (enemyCount < myCount) defeatCamp = 1;
                        else if (myHpRatio < enemyHpRatio) defeatCamp = 0;
                        else if (enemyHpRatio < myHpRatio) defeatCamp = 1;
                        else defeatCamp = 0;
                    }

                    foreach (BattleRole battleRole in Scene.RolesDic[defeatCamp].Values)
                    {
                        battleRole.ClearEffects(true, false, 0u);
                        battleRole.Data.Set(BattleRoleDef.eRoleProp.Hp, 0L, false);
                    }
                }
            }
        }
    }
}
