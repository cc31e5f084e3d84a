/*
 * Runs a three-round battle scene ("company" 0 to 2), recording the defeated faction of each round
 * in GameOverCamps, where -1 means undecided. When one faction's non-dragon roles are all gone,
 * onRoleDispose records that faction as the round's loser and either ends the match or sets a
 * flag. Update picks up the flag once no super skill is active and queues a role reset, followed
 * later by NextCompany, which spawns the next round. From round 2 on, a faction with two recorded
 * defeats loses. On timeout, timeLoser fills in results, using surviving role counts and hit
 * totals in the last round.
 */
using System;
using System.Collections.Generic;
using BattleSystem;

namespace BattleSystem
{
    class GalaxySceneScript : BattleSceneScriptBase
    {
        /// <summary>
        /// Index is the round; the value is the faction that lost it (0 or 1), or -1 while
        /// undecided.
        /// </summary>
        public int[] GameOverCamps;
        int myHitNum, enemyHitNum;
        public bool IsAutoNextCompanyPause = true;
        bool isGoNextCompany = false;
        /// <summary>
        /// BattleScene脚本
        /// </summary>
        public GalaxySceneScript(){
            GameOverCamps = new int[] { -1, -1, -1 };
        }

        /// <summary>
        /// Sums hurt values per attacking faction, but only in round 2; timeLoser uses the totals
        /// as a tie-break.
        /// </summary>
        void onHitEnemyGalaxy(object[] args)
        {
            if (CompanyIndex != 2) return;
            var hurt = args[1] as BattleRoleDef.BattleRoleHurtData;
            var attacker = hurt.Attacker;
            if (attacker.Faction == 0) myHitNum += hurt.Value;
            if (attacker.Faction == 1) enemyHitNum += hurt.Value;
        }
        protected override void initMyRoles()
        {
            //1.创建队伍
            team = new BattleTeam(false);
            // The team is first placed at the first birth point so it can compute slot positions
            // for each member.
            team.Pos = new Vector2f(Scene.DB.birthPoint[0], 0);

            //2.向队伍里添加成员
            for (int i = 0; i < Scene.MyRoles[CompanyIndex][0].Length; i++)
            {
                BattleRoleData roleData = Scene.MyRoles[CompanyIndex][0][i];
                team.AddToTeam(roleData.Uid, roleData.DB);
            }

            //3.更新
            team.Update();

            //4.根据队伍实际情况添加单位
            for (int i = 0; i < Scene.MyRoles[CompanyIndex][0].Length; i++)
            {
                BattleRoleData roleData = Scene.MyRoles[CompanyIndex][0][i];
                // Roles spawn in faction 0 at their team slot, each with a death handler attached.
                BattleRole role = Scene.AddRole(roleData, 0, team.GetTeamPos(roleData.Uid));
                role.AddEvent(BattleDef.eEvent.RoleDeath, onRoleDeath);
            }

            //5.根据队伍实际情况为单位站位
            Vector2f pos;
            foreach (BattleRole role in Scene.RolesDic[0].Values)
            {
               
                pos = team.GetTeamPos(role.Data.Uid);
                role.Dir = new Vector2f(1, 0);
                role.Pos = pos;
               
            }

            //6.设置为对方的出生坐标并显示(实现敌方出场显示)
            team.Pos = new Vector2f(Scene.DB.birthPoint[Scene.EnemyRoles.Length], 0);
            //7.更新
            team.Update();
            //8.根据队伍实际情况为单位站位
            foreach (BattleRole role in Scene.RolesDic[0].Values)
            {
                pos = team.GetTeamPos(role.Data.Uid);
                ((BattleAI)role.AI).SetDestination(new Vector2f(pos.x - 8, pos.y));
            }
        }
        protected virtual void ResetAllRoles()
        {
            // Unhooked during removal so these removals don't run the game-over checks in
            // onRoleDispose; hooked again at the end.
            Scene.RemoveEvent(BattleDef.eEvent.RoleDispose, onRoleDispose);
            for (int i = 0; i < Scene.RolesDic.Length; i++)
            {
                // The values are copied to an array first because removing roles changes the
                // dictionary being iterated.
                BattleRole[] roles = new BattleRole[Scene.RolesDic[i].Count];
                Scene.RolesDic[i].Values.CopyTo(roles, 0);
                for (int j = 0; j < roles.Length; j++)
                {
                    Scene.RemoveRoleByUid(roles[j].Data.Uid);
                }
            }
            Scene.AddEvent(BattleDef.eEvent.RoleDispose, onRoleDispose);
        }

        protected override void onRoleDispose(object[] args)
        {
            BattleRole disposedRole = args[0] as BattleRole;
            foreach (BattleRole role in Scene.RolesDic[disposedRole.Faction].Values)
            {
                // Any active non-dragon role in the disposed role's faction means the round is
                // still on.
                if (!role.Data.Sid.Equals(BattleRole.DRAGON_ID) && role.Active) 
                {
                    return;
                }
            }
            // If all three rounds already have a result, the match ends with the disposed faction.
            if (checkGameOver())
            {
                Scene.GameOver( disposedRole.Faction);
            }
            else
            {
                
                // Records this faction as the round's loser; before round 2, CheckGameOverCamp
                // returns -1, so play moves on to the next round.
                GameOverCamps[CompanyIndex] = disposedRole.Faction;
                var defeatCamp = CheckGameOverCamp();
                if (defeatCamp != -1)
                {
                    Scene.GameOver(defeatCamp);
                    
                }
                else
                    isGoNextCompany = true;
                
            }
        }
        public override void Update()
        {
            // Round changes wait until no super skill, player or AI, is active.
            if (isGoNextCompany && 
                !Scene.SuperSkillActive &&
                !Scene.SuperSkillActiveAI
                )
            {
                isGoNextCompany = false;
                Scene.DispatchEvent(BattleDef.eEvent.SceneTeamEnd, TeamIndex);
                // Both steps are queued on DelayFrameRun, ResetAllRoles with 1 and NextCompany
                // with 3, so the old roles are removed before the new round spawns.
                Scene.DelayFrameRun.Add(1, ResetAllRoles);
                Scene.SuperSkillOrder.Clear();
                Scene.DispatchEvent(BattleDef.eEvent.SceneCompanyEnd, CompanyIndex, GameOverCamps[CompanyIndex]);
                Scene.DelayFrameRun.Add(3, NextCompany);
                
            }

           
            
        }
        /// <summary>
        /// Advances the round and spawns its roles; in round 2 every role in both factions also
        /// gets the hit counter.
        /// </summary>
        public void NextCompany()
        {
            CompanyIndex++;
            initMyRoles();
            this.fire(true);
            if (CompanyIndex == 2)
            {
                foreach (var role in Scene.RolesDic[0].Values)
                {
                    role.AddEvent(BattleDef.eEvent.RoleBeHit, onHitEnemyGalaxy);
                }
                foreach (var role in Scene.RolesDic[1].Values)
                {
                    role.AddEvent(BattleDef.eEvent.RoleBeHit, onHitEnemyGalaxy);
                }
            }
        }
        /// <summary>
        /// True only when every round has a recorded loser.
        /// </summary>
        private bool checkGameOver()
        {
            for (int i = 0; i < GameOverCamps.Length; i++)
            {
                if (GameOverCamps[i] == -1)
                    return false;
            }
            return true;
        }

        public override void timeLoser()
        {
            // A timeout in round 0 or 1 records faction 0 as the loser of the current round and
            // every later round; no GameOver call is made here.
            if (CompanyIndex == 0 || CompanyIndex == 1)
            {
                for (int i = CompanyIndex; i < GameOverCamps.Length; i++)
                {
                    GameOverCamps[i] = 0;
                }
            }
            else if (CompanyIndex == 2)
            {
                int myHpRoleNum = 0, enemyHpRoleNum = 0;
                
               
                foreach (BattleRole role in Scene.RolesDic[0].Values)
                {
                    if (!role.Data.Sid.Equals(BattleRole.DRAGON_ID) && role.Data[BattleRoleDef.eRoleProp.Hp] > 0)
                        myHpRoleNum++;
                }
                foreach (BattleRole role in Scene.RolesDic[1].Values)
                {
                    if (!role.Data.Sid.Equals(BattleRole.DRAGON_ID) && role.Data[BattleRoleDef.eRoleProp.Hp] > 0)
                        enemyHpRoleNum++;
                }
                // More surviving non-dragon roles on faction 0 makes faction 1 the loser; with
                // equal counts, the hit totals decide, and ties go against faction 0, e.g. 2 vs 2
                // roles with 50 vs 50 hits gives 0.
                if (myHpRoleNum > enemyHpRoleNum) GameOverCamps[CompanyIndex] = 1;
                if (myHpRoleNum < enemyHpRoleNum) GameOverCamps[CompanyIndex] = 0;
                if (myHpRoleNum == enemyHpRoleNum)
                {
                    if (myHitNum > enemyHitNum) GameOverCamps[CompanyIndex] = 1;
                    else GameOverCamps[CompanyIndex] = 0;
                }
                Scene.GameOver(CheckGameOverCamp());
 
            }
        }

        public int CheckGameOverCamp()
        {
            // Returns -1 before the last round, and otherwise the first faction to reach two
            // defeats, e.g. [0,1,1] gives 1 at the third entry, while [1,1,-1] in round 1 still
            // gives -1.
            if (CompanyIndex < GameOverCamps.Length - 1) return -1;
            int[] defeats = new int[2];
            for (int j = 0; j < GameOverCamps.Length; j++)
            {
                if (GameOverCamps[j] >= 0)
                    defeats[GameOverCamps[j]]++;
                else
                    continue;
                if (defeats[GameOverCamps[j]] >= 2)
                    return GameOverCamps[j];
            }
            return -1;
        }
      
       
    }
}
