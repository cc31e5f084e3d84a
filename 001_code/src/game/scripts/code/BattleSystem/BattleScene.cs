/*
 * Runs one battle as a fixed sequence per Update call: recorded commands for the current Frame,
 * queued scene-skill casts, waiting bench roles, every role on the field, bullets, delayed
 * callbacks, removal of disposed roles, then the scene script and the time-limit check. Roles join
 * through AddRole or AddSummon, which build their skill behaviors and AI, add them to RolesDic by
 * faction and uid, and hook watch to turn role events into scene events and log lines. Init must
 * run before the first Update, because it seeds Random from LogData and creates the scene script.
 * Every log line starts with Frame, which advances once per Update.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace BattleSystem
{
    /// <summary>
    /// 战斗场景: 双方角色, 子弹, 召唤物, 延迟执行, 预设指令, 场景脚本(出场, 波次, 替补, 结束), 战斗记录。
    /// 每帧 Update(1/30 秒), 直到 GameOverDefeatCamp 不为 -1
    /// </summary>
    public class BattleScene
    {
        public BattleSceneConfig DB;
        public BattleSceneScriptBase SceneScript;

        /// <summary>
        /// Sum of the dt values passed to Update.
        /// </summary>
        public double Time;
        /// <summary>
        /// Number of finished Update calls. It is the key used to look up recorded commands and the
        /// first field of each log line.
        /// </summary>
        public int Frame;
        /// <summary>
        /// Starts at db.time. It is only refreshed here when the scene script is a
        /// GalaxySceneScript.
        /// </summary>
        public double RemainingTime;

        /// <summary>
        /// 失败的阵营, -1 表示未结束
        /// </summary>
        public int GameOverDefeatCamp = -1;

        public bool Pause;
        /// <summary>
        /// Starts from db.autoBattle and is changed by the RoleAIAutoBattle command.
        /// </summary>
        public bool AutoFight;
        public bool SuperSkillActive;
        public bool SuperSkillActiveAI;

        public int MyRolesCount;
        public int EnemyRolesCount;

        /// <summary>
        /// Created in Init, so it is null until Init runs.
        /// </summary>
        public RandomEx Random;

        // 角色数据 [编队/波次][列][行]
        public BattleRoleData[][][] MyRoles;
        public BattleRoleData[][][] EnemyRoles;
        public BattleRoleData[][][] MyBenchRoles;
        public BattleRoleData[][][] EnemyBenchRoles;

        /// <summary>
        /// 剩余替补数 [阵营][编队][0][近战, 中间, 远程]
        /// </summary>
        public int[][][][] BenchCountArr;

        /// <summary>
        /// 等待上场的替补, 在下一帧加入
        /// </summary>
        public Queue<BenchRole> BenchRoleQueue = new Queue<BenchRole>();

        /// <summary>
        /// 场上角色 [阵营][uid]
        /// </summary>
        public Dictionary<string, BattleRole>[] RolesDic = { new Dictionary<string, BattleRole>(), new Dictionary<string, BattleRole>() };

        /// <summary>
        /// 怒气已满的角色, 自动战斗时按此顺序放大招
        /// </summary>
        public List<BattleRole> SuperSkillOrder = new List<BattleRole>();

        /// <summary>
        /// 场景技能指令 [施放者 uid], 在下一帧执行
        /// </summary>
        public Dictionary<string, BattleDef.BattleCmdData> DragonCmdQueue = new Dictionary<string, BattleDef.BattleCmdData>();

        /// <summary>
        /// Advanced with the same dt as the scene, after roles and bullets have updated.
        /// </summary>
        public DelayFrameRunner DelayFrameRun = new DelayFrameRunner();
        public BulletManager BulletManager = new BulletManager();

        public HashSet<string> ConfigAssetCache;
        public Dictionary<string, List<string>> AssetCacheEffect;
        public bool isReversal;

        /// <summary>
        /// 战斗数据的字符串形式(Battle.BattleDataErlArrToStr), 也是随机种子的来源
        /// </summary>
        public string LogData;

        /// <summary>
        /// 是否记录战斗记录(GetBattleLog)
        /// </summary>
        public bool BattleRecordEnable;

        /// <summary>
        /// Frame number to the commands recorded for that frame. It may be null, in which case no
        /// commands run.
        /// </summary>
        private readonly Dictionary<int, List<BattleDef.BattleCmdRecordData>> cmds;
        private readonly BattleEventTable<BattleDef.eEvent> events = new BattleEventTable<BattleDef.eEvent>();
        /// <summary>
        /// Snapshot of the roles taken at the start of each role pass. It is reused across frames.
        /// </summary>
        private readonly List<BattleRole> updateRoles = new List<BattleRole>();
        private readonly StringBuilder battleLog = new StringBuilder();

        public BattleScene(BattleSceneConfig db, BattleRoleData[][][] campAR, BattleRoleData[][][] campAA, BattleRoleData[][][] campBR,
            BattleRoleData[][][] campBA, int way, Dictionary<int, List<BattleDef.BattleCmdRecordData>> cmds, bool serverCheck)
        {
            DB = db;
            MyRoles = campAR;
            MyBenchRoles = campAA;
            EnemyRoles = campBR;
            EnemyBenchRoles = campBA;
            this.cmds = cmds;
            RemainingTime = db.time;
            AutoFight = db.autoBattle != 0;

            BenchCountArr = new int[2][][][];
            for (int f = 0; f < 2; f++)
            {
                BattleRoleData[][][] bench = f == 0 ? MyBenchRoles : EnemyBenchRoles;
                // Each side gets one entry per formation index, up to the longer of its bench and
                // main arrays, so formations without a bench count as zero.
                BenchCountArr[f] = new int[Math.Max(bench.Length, (f == 0 ? MyRoles : EnemyRoles).Length)][][];
                for (int c = 0; c < BenchCountArr[f].Length; c++)
                {
                    // Each entry holds a single row of three counters.
                    BenchCountArr[f][c] = new int[][] { new int[3] };
                    if (c < bench.Length)
                    {
                        // Only the first column of each bench formation is counted.
                        foreach (BattleRoleData role in bench[c][0])
                        {
                            // PosTypeMask: 1 近战, 2 中间, 4 远程
                            uint mask = role.DB.PosTypeMask();
                            // Only a single-bit mask is counted; combined masks and 0 are skipped.
                            if (mask == 1 || mask == 2 || mask == 4)
                            {
                                // mask / 2 maps 1 to 0, 2 to 1 and 4 to 2, the counter slots for
                                // melee, middle and ranged.
                                BenchCountArr[f][c][0][mask / 2]++;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 开始战斗: 按战斗数据定随机种子, 由场景脚本(DB.script, 默认 BattleSceneScriptBase)放置角色
        /// </summary>
        public void Init()
        {
            // The first 7 characters of FUtils.GetMD5(LogData) are read as hexadecimal, with a
            // null LogData treated as "". Seven hex digits are at most 0xFFFFFFF (268435455), so
            // the seed fits in an int and is not negative. The same LogData always gives the same
            // seed.
            Random = new RandomEx(Convert.ToInt32(FUtils.GetMD5(LogData ?? "").Substring(0, 7), 16));
            // DB.script is a class name inside the BattleSystem namespace.
            Type type = DB.script.IsNullOrEmpty() ? typeof(BattleSceneScriptBase) : Type.GetType("BattleSystem." + DB.script);
            SceneScript = (BattleSceneScriptBase)Activator.CreateInstance(type);
            // 场景脚本的日志(波次出场, 过关条件结果)写入战斗记录
            AddEvent(BattleDef.eEvent.Log, args => Log("LOG", args));
            // 子弹发射与结束: 发射者, 子弹 ID, 位置, 命中数
            AddEvent(BattleDef.eEvent.BulletAdd, args => logBullet("SHOT", (Bullet)args[0]));
            AddEvent(BattleDef.eEvent.BulletDispose, args => logBullet("BEND", (Bullet)args[0]));
            // The log listeners are added before the script's Init, so anything the script logs
            // while it initialises is recorded.
            SceneScript.Init(this, DB.scriptArgs);
        }

        public void Update(double dt)
        {
            List<BattleDef.BattleCmdRecordData> frameCmds;
            // Frame has not yet been incremented, so the first Update runs the commands recorded
            // for frame 0.
            if (cmds != null && cmds.TryGetValue(Frame, out frameCmds))
            {
                foreach (BattleDef.BattleCmdRecordData cmd in frameCmds)
                {
                    executeCmd(cmd.CmdData);
                }
            }
            // Scene skills queued during the previous frame are cast here, before any role
            // updates.
            runSceneSkills();

            // Bench roles queued during the previous frame join here, before the role pass, so
            // they also update in this frame.
            while (BenchRoleQueue.Count > 0)
            {
                BenchRole bench = BenchRoleQueue.Dequeue();
                BattleRole role = AddRole(bench.data, bench.faction, bench.pos);
                // An empty deathRoleId is logged as "-", so every log field stays a single token.
                Log("BENCH", bench.data.Uid, bench.deathRoleId == "" ? "-" : bench.deathRoleId);
                if (bench.deathCallback != null)
                {
                    // 与脚本里 RemoveEvent(RoleDeath, onRoleDeath) 的监听相等
                    role.AddEvent(BattleDef.eEvent.RoleDeath, (GameEventHandler)Delegate.CreateDelegate(typeof(GameEventHandler), bench.deathCallback.Target, bench.deathCallback.Method));
                }
                // Passive skills are set after the death hook, on a role that has already joined.
                SceneScript.SetPassiveSkill(role);
            }

            // Roles that join or leave while other roles update, such as summons, do not disturb
            // this loop. New roles first update in the next frame.
            updateRoles.Clear();
            foreach (Dictionary<string, BattleRole> roles in RolesDic)
            {
                updateRoles.AddRange(roles.Values);
            }
            foreach (BattleRole role in updateRoles)
            {
                if (!role.IsDispose)
                {
                    role.Update();
                }
            }
            BulletManager.Update();
            DelayFrameRun.Update(dt);
            // 自行销毁的角色离场
            foreach (BattleRole role in updateRoles)
            {
                // A role that disposed itself stays in RolesDic until this point, after bullets
                // and delayed callbacks have run for the frame.
                if (role.IsDispose)
                {
                    RemoveRoleByUid(role.Data.Uid);
                }
            }
            SceneScript.Update();

            // Frame advances only after everything else, so all log lines from this Update carry
            // the old frame number.
            Frame++;
            Time += dt;
            // 剩余时间由场景脚本的 UpdateRemainingTime 更新(时间到时击杀败方); GalaxySceneScript.Update 不调用它, 由场景更新
            if (SceneScript is GalaxySceneScript && RemainingTime > 0)
            {
                // For example, with DB.time 90 and Time 30, RemainingTime becomes 60.
                RemainingTime = DB.time - Time;
            }
            // DB.time 0 means no time limit. The GameOverDefeatCamp check makes the time-out
            // handling run only once.
            if (DB.time > 0 && RemainingTime <= 0 && GameOverDefeatCamp == -1)
            {
                // If timeLoser already calls GameOver, the following GameOver(0) is ignored,
                // because only the first call counts.
                SceneScript.timeLoser();
                // 时间到战斗结束: GalaxySceneScript 在前两局只记下己方输掉余下各局
                GameOver(0);
            }
        }

        public void GameOver(int defeatCamp)
        {
            // Only the first result counts; later calls neither change it nor log it.
            if (GameOverDefeatCamp != -1)
            {
                return;
            }
            GameOverDefeatCamp = defeatCamp;
            Log("OVER", defeatCamp);
        }

        public void AddEvent(BattleDef.eEvent e, GameEventHandler h, bool a = false, bool b = false)
        {
            events.Add(e, h);
        }

        public void RemoveEvent(BattleDef.eEvent e, GameEventHandler h = null)
        {
            events.Remove(e, h);
        }

        public void DispatchEvent(BattleDef.eEvent e, params object[] args)
        {
            events.Dispatch(e, args);
        }

        /// <summary>
        /// 角色上场: 技能(普攻, 强化普攻, 技能, 大招)成为行为, 按 DB.AI 加 AI
        /// </summary>
        public BattleRole AddRole(BattleRoleData data, int faction, Vector2f pos)
        {
            BattleRole role = new BattleRole();
            role.Data = data;
            // Links the data back to its role.
            data.Role = role;
            role.Faction = faction;
            role.Scene = this;
            role.Pos = pos;
            // The IdleBehavior starts inside Init, before watch has subscribed, so that first
            // BehaviorStart event is not turned into a log line.
            role.Init(new IdleBehavior());
            join(role);
            return role;
        }

        public void AddSummon(BattleSummonedUnit unit)
        {
            // The unit's Data and Faction must already be set, because join reads both.
            join(unit);
            Log("SUMMON", unit.Data.Uid, unit.Master.Data.Uid, unit.LifeTime);
        }

        /// <summary>
        /// Removes the role from the first faction that holds the uid. An unknown uid does nothing.
        /// </summary>
        public void RemoveRoleByUid(string uid)
        {
            for (int f = 0; f < RolesDic.Length; f++)
            {
                BattleRole role;
                if (RolesDic[f].TryGetValue(uid, out role))
                {
                    RolesDic[f].Remove(uid);
                    SuperSkillOrder.Remove(role);
                    // The role is already out of RolesDic and SuperSkillOrder when it is disposed
                    // and when RoleDispose is sent.
                    role.Dispose();
                    Log("REMOVE", uid);
                    DispatchEvent(BattleDef.eEvent.RoleDispose, role);
                    return;
                }
            }
        }

        /// <summary>
        /// Linear search over both factions in order, comparing Sid as text, and returning the
        /// first match.
        /// </summary>
        public BattleRole GetRoleBySid(uint sid)
        {
            string s = sid.ToString();
            foreach (Dictionary<string, BattleRole> roles in RolesDic)
            {
                foreach (BattleRole role in roles.Values)
                {
                    if (role.Data.Sid == s)
                    {
                        return role;
                    }
                }
            }
            return null;
        }

        public BattleRole GetOrderFirst()
        {
            return SuperSkillOrder.Count > 0 ? SuperSkillOrder[0] : null;
        }

        /// <summary>
        /// 查询阵营 faction 中满足 predicate 的角色; 传入的 buffer 先被清空
        /// </summary>
        public List<BattleAvatar> Query(int faction, List<BattleAvatar> buffer = null, Func<BattleRole, bool> predicate = null)
        {
            // Any buffer passed in is cleared first, so it can be reused across calls.
            buffer = buffer ?? new List<BattleAvatar>();
            buffer.Clear();
            query(faction, buffer, predicate);
            return buffer;
        }

        /// <summary>
        /// 查询双方满足 predicate 的角色
        /// </summary>
        public List<BattleAvatar> Query(List<BattleAvatar> buffer, Func<BattleRole, bool> predicate)
        {
            buffer = buffer ?? new List<BattleAvatar>();
            buffer.Clear();
            // Faction 0 roles come before faction 1 roles in the result.
            for (int f = 0; f < RolesDic.Length; f++)
            {
                query(f, buffer, predicate);
            }
            return buffer;
        }

        /// <summary>
        /// 战斗记录: 每行 "帧 类型 内容", 记录指令, 上场, 技能, 伤害, 回复, 死亡, 离场, 结束。
        /// BattleRecordEnable 为 false 时为空。clear: 取出后清空
        /// </summary>
        public string GetBattleLog(bool clear)
        {
            string log = battleLog.ToString();
            if (clear)
            {
                battleLog.Clear();
            }
            return log;
        }

        /// <summary>
        /// 指令字符串 "帧`CmdHead`CmdBody`RoleUid`Args"(Battle.ParseBattleCMD 的一条), 枚举可写名字或数值
        /// </summary>
        public static BattleDef.BattleCmdData ParseStringToCmdData(string s)
        {
            // fields[0], the frame, is not read. Enum.Parse accepts names or numeric text, so
            // "12`1`2`u1`1001" gives CmdHead 1, CmdBody 2, RoleUid "u1" and Args "1001". At least
            // three fields are required.
            string[] fields = s.Split('`');
            return new BattleDef.BattleCmdData()
            {
                CmdHead = (BattleDef.eBattleCmdHead)Enum.Parse(typeof(BattleDef.eBattleCmdHead), fields[1]),
                CmdBody = (BattleDef.eBattleCmdBody)Enum.Parse(typeof(BattleDef.eBattleCmdBody), fields[2]),
                RoleUid = fields.Length > 3 ? fields[3] : "",
                Args = fields.Length > 4 ? fields[4] : "",
            };
        }

        private void query(int faction, List<BattleAvatar> buffer, Func<BattleRole, bool> predicate)
        {
            foreach (BattleRole role in RolesDic[faction].Values)
            {
                if (predicate == null || predicate(role))
                {
                    buffer.Add(role);
                }
            }
        }

        private void join(BattleRole role)
        {
            BattleRoleData data = role.Data;
            role.Uid = data.Uid;
            // Faction 0 faces +x and faction 1 faces -x.
            role.Dir = new Vector2f(role.Faction == 0 ? 1 : -1, 0);

            // Skill slots 0 to 3 always map to Attack, AttackEx, Skill and SuperSkill. A missing
            // slot stores null.
            role.BattleBehaviors[BattleRole.eBehaviorType.Attack] = createSkill(data, 0);
            role.BattleBehaviors[BattleRole.eBehaviorType.AttackEx] = createSkill(data, 1);
            role.BattleBehaviors[BattleRole.eBehaviorType.Skill] = createSkill(data, 2);
            role.BattleBehaviors[BattleRole.eBehaviorType.SuperSkill] = createSkill(data, 3);
            if (data.Sid == BattleRole.HULAO_OFF_ID)
            {
                // 虎牢关的后续技能是场景技能, 条件满足时由 DragonCmdQueue 施放
                for (int i = 4; i < data.Skills.Length; i++)
                {
                    SkillConfigBehavior skill = createSkill(data, i) as SkillConfigBehavior;
                    if (skill != null)
                    {
                        // The skill is stored under its behavior ID, together with the use limit
                        // from the same slot index.
                        role.HulaoOffSceneSkill[skill.ID] = new BattleRole.SceneSkillInfo(skill, data.SkillUseLimit[i]);
                    }
                }
            }

            // An empty DB.AI uses the base BattleAI class. Otherwise DB.AI is a class name inside
            // the BattleSystem namespace.
            BattleAI ai = (BattleAI)Activator.CreateInstance(data.DB.AI.IsNullOrEmpty() ? typeof(BattleAI) : Type.GetType("BattleSystem." + data.DB.AI));
            // SetAI runs before ai.Init, so the role already refers to its AI while the AI
            // initialises.
            role.SetAI(ai);
            ai.Init(role);
            SkillConfigBehavior skillBehavior = role.BattleBehaviors[BattleRole.eBehaviorType.Attack] as SkillConfigBehavior;
            if (skillBehavior != null)
            {
                // Each range is the skill's AIUseDistance at its level, and it is set only when
                // the slot holds a SkillConfigBehavior.
                ai.SetAttackRange(skillBehavior.Config.AIUseDistance.Get(skillBehavior.Level));
            }
            skillBehavior = role.BattleBehaviors[BattleRole.eBehaviorType.Skill] as SkillConfigBehavior;
            if (skillBehavior != null)
            {
                ai.SetSkillRange(skillBehavior.Config.AIUseDistance.Get(skillBehavior.Level));
            }
            skillBehavior = role.BattleBehaviors[BattleRole.eBehaviorType.SuperSkill] as SkillConfigBehavior;
            if (skillBehavior != null)
            {
                ai.SetSuperSkillRange(skillBehavior.Config.AIUseDistance.Get(skillBehavior.Level));
            }

            // Event hooks are attached before the role appears in RolesDic and before RoleAdd is
            // sent.
            watch(role);
            // A uid that is already present in the same faction makes Dictionary.Add throw
            // ArgumentException.
            RolesDic[role.Faction].Add(data.Uid, role);
            Log("ADD", data.Uid, role.Faction, data[BattleRoleDef.eRoleProp.Hp]);
            DispatchEvent(BattleDef.eEvent.RoleAdd, role);
        }

        private static BattleBehavior createSkill(BattleRoleData data, int index)
        {
            // Returns null when the slot index is past the end of the skills array or the slot is
            // empty.
            if (index >= data.Skills.Length || data.Skills[index] == null)
            {
                return null;
            }
            // The instance is made with passive level 0 and no parent skillDB.
            return data.Skills[index].CreateInstance(data.SkillLevels[index], 0, data.ExtraEffectLevels[index], null) as BattleBehavior;
        }

        // 角色事件转为场景事件和战斗记录
        private void watch(BattleRole role)
        {
            role.AddEvent(BattleDef.eBattleAvatarEvent.BehaviorStart, args =>
            {
                // startBehavior sends (avatar, behavior), so args[1] is the behavior that started.
                BattleBehavior behavior = args[1] as BattleBehavior;
                // Config-driven behaviors are logged as SKILL. Other behaviors log STATE only when
                // their ID is at or above Stiff, so idle and move starts are not logged.
                if (behavior is ConfigurableBehavior)
                {
                    Log("SKILL", role.Data.Uid, behavior.ID);
                    DispatchEvent(BattleDef.eEvent.RoleSkillUse, role, behavior);
                }
                else if (behavior.ID >= (uint)BattleRoleDef.eBehaviorType.Stiff)
                {
                    // 受控/死亡行为: 硬直, 死亡, 眩晕, 冰冻, 魅惑
                    Log("STATE", role.Data.Uid, behavior.GetType().Name);
                }
            });
            // 一段移动结束: 停下的位置, 与仇恨目标的距离
            role.AddEvent(BattleDef.eBattleAvatarEvent.BehaviorEnd, args =>
            {
                if (args[1] is MoveBehavior)
                {
                    Log("MOVE", role.Data.Uid, Math.Round(role.Pos.x, 2), Math.Round(role.Pos.y, 2),
                        role.Aggro.Target == null ? "-" : (object)Math.Round(role.Pos.Distance(role.Aggro.Target.Pos), 2));
                }
            });
            role.AddEvent(BattleDef.eEvent.RoleBeHit, args =>
            {
                // The hurt data is args[1]. Attacker, target and the hurt data are then re-sent as
                // the scene-level RoleHitEnemy event.
                BattleRoleDef.BattleRoleHurtData hurt = (BattleRoleDef.BattleRoleHurtData)args[1];
                Log("HIT", hurt.Attacker.Data.Uid, role.Data.Uid, hurt.Value, hurt.IsCrit ? 1 : 0, hurt.IsBlock ? 1 : 0);
                DispatchEvent(BattleDef.eEvent.RoleHitEnemy, hurt.Attacker, role, hurt);
            });
            // 效果开始/结束: 效果 ID, 同 ID 层数, 角色状态位, 生命, 怒气
            role.AddEvent(BattleDef.eBattleAvatarEvent.EffectCountChange, args =>
            {
                // args[1] is the effect ID and args[2] is its layer count. The status mask is
                // logged in hex.
                Log("EFFECT", role.Data.Uid, args[1], args[2], role.StatusMask.ToString("X"), role.Data[BattleRoleDef.eRoleProp.Hp], role.Data[BattleRoleDef.eRoleProp.Xp]);
            });
            role.AddEvent(BattleDef.eEvent.RoleRecover, args =>
            {
                Log("RECOVER", role.Data.Uid, args[1], args[2]);
            });
            role.AddEvent(BattleDef.eEvent.RoleDeath, args =>
            {
                BattleAvatar killer = role.KilledBy;
                Log("DEATH", role.Data.Uid, killer == null ? "-" : killer.Data.Uid);
                if (killer != null)
                {
                    // The kill is sent both to the killer and to the scene.
                    killer.DispatchEvent(BattleDef.eEvent.RoleKillTarget, killer, role);
                    DispatchEvent(BattleDef.eEvent.RoleKillTarget, killer, role);
                }
                if (role.Data.DB.RoleUnitType == BattleRoleDef.eRoleUnitType.BOSS)
                {
                    DispatchEvent(BattleDef.eEvent.BOSSDeath, role);
                }
            });
            role.AddEvent(BattleDef.eEvent.SummonedDeath, args => Log("GONE", role.Data.Uid));
            // 冲刺/后撤只通知表现: 目标点与时间
            role.AddEvent(BattleDef.eEvent.RoleViewMove, args => Log("DASH", role.Data.Uid, Math.Round(((Vector2f)args[0]).x, 2), Math.Round(((Vector2f)args[0]).y, 2), args[1]));
            role.AddEvent(BattleDef.eEvent.RoleViewBack, args => Log("BACK", role.Data.Uid, args[0]));
            // 换特效(ChangeShow): 特效路径, 清除时为 -
            role.AddEvent(BattleDef.eBattleAvatarEvent.ShowEffectChange, args => Log("SHOW", role.Data.Uid, (bool)args[1] ? "-" : args[0]));
            // A role is in SuperSkillOrder exactly when its Xp is at or above MaxXp and it has a
            // super skill. Roles are appended when they become full, so GetOrderFirst returns the
            // role that became full earliest. For example, if A fills before B, the order is [A,
            // B]; once A spends its Xp, it is [B].
            role.AddEvent(BattleDef.eEvent.XpChange, args =>
            {
                bool full = role.Data[BattleRoleDef.eRoleProp.Xp] >= role.Data[BattleRoleDef.eRoleProp.MaxXp]
                    && role.BattleBehaviors[BattleRole.eBehaviorType.SuperSkill] != null;
                if (!full)
                {
                    SuperSkillOrder.Remove(role);
                }
                else if (!SuperSkillOrder.Contains(role))
                {
                    SuperSkillOrder.Add(role);
                }
            });
        }

        /// <summary>
        /// 执行预设指令。RoleSkillUse: Args 为技能 id; RoleAIAutoBattle: Args 为 "阵营,0关|1开|2切换";
        /// 作弊: KillEmemy 击杀 RoleUid 角色, Hp99999999 对当前所有敌方造成 99999999 伤害, damage1E 对第一个敌方造成 1 亿伤害
        /// (敌方 = RoleUid 角色的对方, 无此角色时为阵营 1)
        /// </summary>
        private void executeCmd(BattleDef.BattleCmdData cmd)
        {
            // The command is logged before it runs, with its fields joined by backticks as in the
            // command string.
            Log("CMD", cmd.CmdHead + "`" + cmd.CmdBody + "`" + cmd.RoleUid + "`" + cmd.Args);
            BattleRole role = getRole(cmd.RoleUid);
            // enemy is 0 for a faction 1 role, and 1 when the role is in faction 0 or not found.
            int enemy = role != null && role.Faction == 1 ? 0 : 1;
            switch (cmd.CmdBody)
            {
                case BattleDef.eBattleCmdBody.RoleSkillUse:
                    // A role with the Death status bit is skipped. Args must be a numeric skill
                    // ID, or uint.Parse throws. The first behavior with that ID is started with a
                    // forced interrupt.
                    if (role != null && !role.StatusCheck((uint)BattleRole.eRoleStatus.Death))
                    {
                        uint id = uint.Parse(cmd.Args);
                        foreach (BattleBehavior behavior in role.BattleBehaviors.Values)
                        {
                            if (behavior != null && behavior.ID == id)
                            {
                                role.DoBehavior(behavior, true);
                                break;
                            }
                        }
                    }
                    break;
                case BattleDef.eBattleCmdBody.RoleAIAutoBattle:
                    string[] args = cmd.Args.Split(',');
                    // args[1] selects the mode: "0,1" turns AutoFight on, "0,0" turns it off, and
                    // "0" alone toggles it.
                    int mode = args.Length > 1 ? args[1].ToInt() : 2;
                    AutoFight = mode == 2 ? !AutoFight : mode == 1;
                    break;
                case BattleDef.eBattleCmdBody.KillEmemy:
                    if (role != null)
                    {
                        // KillEmemy sets the Hp of the RoleUid role itself to 0, not the Hp of its
                        // enemy.
                        role.Data.Set(BattleRoleDef.eRoleProp.Hp, 0);
                    }
                    break;
                case BattleDef.eBattleCmdBody.Hp99999999:
                    foreach (BattleRole target in RolesDic[enemy].Values)
                    {
                        // Hp is clamped at 0, so it cannot go negative.
                        target.Data.Set(BattleRoleDef.eRoleProp.Hp, Math.Max(0, target.Data[BattleRoleDef.eRoleProp.Hp] - 99999999));
                    }
                    break;
                case BattleDef.eBattleCmdBody.damage1E:
                    foreach (BattleRole target in RolesDic[enemy].Values)
                    {
                        // Only the first enemy, in dictionary order, that still has Hp above 0 is
                        // hit.
                        if (target.Data[BattleRoleDef.eRoleProp.Hp] > 0)
                        {
                            target.Data.Set(BattleRoleDef.eRoleProp.Hp, Math.Max(0, target.Data[BattleRoleDef.eRoleProp.Hp] - 100000000));
                            break;
                        }
                    }
                    break;
            }
        }

        // 场景技能(虎牢关)指令
        private void runSceneSkills()
        {
            if (DragonCmdQueue.Count == 0)
            {
                return;
            }
            // DragonCmdQueue is keyed by caster uid, so each caster casts at most one queued scene
            // skill per frame.
            foreach (BattleDef.BattleCmdData cmd in DragonCmdQueue.Values)
            {
                BattleRole role = getRole(cmd.casterUid);
                BattleRole.SceneSkillInfo info;
                // HulaoOffSceneSkill is checked before DragonSceneSkill. The CD and the cast count
                // only change when DoBehavior accepts the skill.
                if (role != null && (role.HulaoOffSceneSkill.TryGetValue(cmd.skillId, out info) || role.DragonSceneSkill.TryGetValue(cmd.skillId, out info))
                    && role.DoBehavior(info.Skill, true))
                {
                    // 施放条件(CheckCastCondition)要求不在 CD; 施放次数供使用次数限制(UseLimit)
                    role.CdManager.SetCd(info.Skill.ID, info.Skill.Config.CD.Get(info.Skill.Level));
                    // The counter is per skill config ID and is kept in the role's user data.
                    string key = string.Format("dragon_cast_{0}_count", info.Skill.Config.ID);
                    role.Data.SetUserData(key, role.Data.GetUserData(key) + 1);
                }
            }
            // The queue is cleared even for casts that failed, so failed commands are not retried.
            DragonCmdQueue.Clear();
        }

        private BattleRole getRole(string uid)
        {
            BattleRole role = null;
            // The loop stops at the first faction that has the uid. A null uid is looked up as "".
            for (int f = 0; f < RolesDic.Length && role == null; f++)
            {
                RolesDic[f].TryGetValue(uid ?? "", out role);
            }
            return role;
        }

        private void logBullet(string kind, Bullet bullet)
        {
            Log(kind, bullet.Data.Uid, ((ConfigurableBullet)bullet).Config.ID, Math.Round(bullet.Pos.x, 2), Math.Round(bullet.Pos.y, 2), bullet.HitCount);
        }

        public void Log(string kind, params object[] fields)
        {
            // When recording is off, logging costs nothing, and GetBattleLog returns "".
            if (!BattleRecordEnable)
            {
                return;
            }
            battleLog.Append(Frame).Append(' ').Append(kind);
            foreach (object field in fields)
            {
                // InvariantCulture makes decimals use '.' on every locale, so the logs compare the
                // same across machines.
                battleLog.Append(' ').Append(Convert.ToString(field, CultureInfo.InvariantCulture));
            }
            battleLog.Append('\n');
        }
    }
}
