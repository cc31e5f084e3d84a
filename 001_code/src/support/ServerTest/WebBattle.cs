/*
 * Replays a recorded battle on the server and reports its outcome. Create reads an Erlang
 * key-value message (role uids, recorded commands, scene format, version, log flag), optionally
 * flags commands not allowed in safe mode, and builds and initializes a BattleScene. A WebScene
 * then wraps that scene and subscribes to its skill-use, kill and role-add events to fill a
 * BattleRTData with per-role records. getResult or getWebResult steps the scene frame by frame
 * until a camp is defeated. It then encodes a JSON result holding the winner, data specific to the
 * scene type and an MD5 digest of the battle log. The WebScene must be constructed before the
 * scene is stepped, or early events are not recorded.
 */
using BattleSystem;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
public class WebScene
{
    public BattleSystem.BattleScene Scene;
    /// <summary>
    /// In safe mode, a command whose body is in AllCmd but not in this set marks the input illegal.
    /// Bodies outside AllCmd pass unchecked. So here only KillEmemy, Hp99999999 and damage1E are
    /// rejected.
    /// </summary>
    public static HashSet<BattleDef.eBattleCmdBody> SafeModeCmd = new HashSet<BattleDef.eBattleCmdBody>()
    {
        BattleDef.eBattleCmdBody.RoleSkillUse,
        BattleDef.eBattleCmdBody.RoleAIAutoBattle
    };
    /// <summary>
    /// Command bodies the safe-mode check inspects; any body missing from this set is never treated
    /// as illegal.
    /// </summary>
    public static HashSet<BattleDef.eBattleCmdBody> AllCmd = new HashSet<BattleDef.eBattleCmdBody>()
    {
        BattleDef.eBattleCmdBody.RoleSkillUse,
        BattleDef.eBattleCmdBody.RoleAIAutoBattle,
        BattleDef.eBattleCmdBody.KillEmemy,
        BattleDef.eBattleCmdBody.Hp99999999,  //[秒杀当回合所有敌方]
        BattleDef.eBattleCmdBody.damage1E  // [秒杀敌方1人]
    };
    public BattleRTData RtData;
    private int mSuperSkillFrame = -1;
    /// <summary>
    /// 运行时数据
    /// </summary>
    public Dictionary<int, List<string>> RecordDic;
    /// <summary>
    /// Pairs of [skill ID, use count] filled by onRoleAllSkillRecord and emitted as "useAbility"
    /// for GuardAthena and MultiArena scenes.
    /// </summary>
    private List<uint[]> mSkillUseCount = new List<uint[]>();
    public ErlKVMessage Msg;

    /// <summary>
    /// Pre-registers the roles stored under RolesDic key 0 in RtData, then subscribes to scene
    /// events. Enemy roles are added later, on their first kill or skill event, through checkInDic.
    /// </summary>
    public WebScene(BattleSystem.BattleScene scene)
    {
        RtData = new BattleRTData();
        Scene = scene;
        foreach (var item in Scene.RolesDic[0].Values)
        {
            checkInDic(item);
        }
        scene.AddEvent(BattleDef.eEvent.RoleSkillUse, new GameEventHandler(onUseSkill), false, false);
        scene.AddEvent(BattleDef.eEvent.RoleKillTarget, new GameEventHandler(onKillTarget), false, false);
        scene.AddEvent(BattleDef.eEvent.RoleHitEnemy, new GameEventHandler(onHitEnemy), false, false);
        scene.AddEvent(BattleDef.eEvent.RoleAdd, new GameEventHandler(onAddRole), false, false);
        // Roles already in the scene raised no RoleAdd event, so onAddRole is called by hand to
        // hook BehaviorStart on each of them. Roles added later get the hook through the RoleAdd
        // subscription.
        foreach (var roles in Scene.RolesDic)
            foreach (var item in roles.Values)
                onAddRole(new object[] { item });
       
    }

    /// <summary>
    /// Loads the table configs into Config's cache and passes the XML behavior configs to
    /// Battle.initSystem. It returns at once when Battle.getIsInit reports the system ready. A
    /// missing file makes File.ReadAllText throw, which aborts initialization.
    /// </summary>
    public static void InitBattleSystem()
    {
        if (Battle.getIsInit()) return;

        // Holds only the XML texts; the table configs loaded below are cached separately by
        // Config.parseExcelAndCache.
        Dictionary<ConfigManager.eConfigType, string> dic = new Dictionary<ConfigManager.eConfigType, string>();

        loadBattleSystemConfig<BattlePropAdditionalConfig>();
        loadBattleSystemConfig<BattleSkillConfig>();
        loadBattleSystemConfig<BattleSceneConfig>();
        loadBattleSystemConfig<BattleSkillUpConfig>();
        loadBattleSystemConfig<BattleRoleConfig>();
        loadBattleSystemConfig<BattleSummonConfig>();
        loadBattleSystemConfig<BattleSceneStarCalculateConfig>();
        loadBattleSystemConfig<BattleLevelConditionConfig>();
        loadBattleSystemConfig<SkillConditionConfig>();

        string dir = AppDomain.CurrentDomain.BaseDirectory + "Config/";
        dic[ConfigManager.eConfigType.BattleEffectConfig] = File.ReadAllText(dir + "EffectConfig.xml");
        dic[ConfigManager.eConfigType.BulletConfig] = File.ReadAllText(dir + "BulletConfig.xml");
        dic[ConfigManager.eConfigType.SkillBehaviorConfig] = File.ReadAllText(dir + "SkillConfig.xml");
        dic[ConfigManager.eConfigType.SkillLevelConfig] = File.ReadAllText(dir + "ConfigLevel.xml");
        dic[ConfigManager.eConfigType.SkillSoundConfig] = File.ReadAllText(dir + "SoundConfig.xml");
        Battle.initSystem(dic);
    }

    /// <summary>
    /// When no name is given, the file is named after the type. For example, BattleSkillConfig
    /// reads Config/BattleSkillConfig.txt under the application base directory.
    /// </summary>
    private static void loadBattleSystemConfig<T>(string name = null) where T : ConfigData, new()
    {
        if (name.IsNullOrEmpty()) name = typeof(T).Name;

        string dir = AppDomain.CurrentDomain.BaseDirectory + "Config/";
        string info = File.ReadAllText(dir + name + ".txt");
        Config.parseExcelAndCache<T>(name, info);
    }


    /// <summary>
    /// Reads role_uid, fight_cmd, format, battle_version and battleLog from Msg. Illegal commands
    /// are reported through isIllegal, but the scene is still built, with a null command array in
    /// that case.
    /// </summary>
    public static BattleSystem.BattleScene Create(ErlKVMessage Msg, bool IsSafeMode, out int version, out bool isIllegal)
    {
        InitBattleSystem();

        // uids stays empty when role_uid is absent or not an ErlArray, and the loop below then
        // does nothing.
        string[] uids = new string[0];
        ErlArray uid_arr = Msg.getValue("role_uid") as ErlArray;
        if (uid_arr != null)
        {
            uids = new string[uid_arr.Value.Length];
        }
        string uidStr = "";
        for (int i = 0; i < uids.Length; i++)
        {
            uids[i] = uid_arr.Value[i].getValueString();
            uidStr = uidStr + uids[i] + "_";
        }
        // Drops the trailing separator, so uids ["a","b"] give "a_b".
        if (!uidStr.IsNullOrEmpty())
            uidStr = uidStr.Substring(0, uidStr.Length - 1);

        // 生成战报 record
        var fightCmd = Msg.getValue("fight_cmd") as ErlType;
        isIllegal = false;
        // fight_cmd comes either as one packed byte buffer or as a nested Erlang array; each shape
        // has its own parser.
        var cmds = (fightCmd is ErlByteArray) ? getCmds(IsSafeMode, (fightCmd as ErlByteArray).Value, uids, uidStr, out isIllegal) : getCmds(IsSafeMode, fightCmd as ErlArray, uids, uidStr, out isIllegal);
        ErlArray format = (ErlArray)Msg.getValue("format");

        version = (Msg.getValue("battle_version") as ErlType).getValueString().ToInt();
        BattleSystem.BattleScene res = Battle.createBattleScene(format, true, cmds, null);

        // Recording is enabled only when battleLog parses to exactly 1; it is set before Init
        // runs.
        res.BattleRecordEnable = (Msg.getValue("battleLog") as ErlType).getValueString().ToInt() == 1;

        res.Init();
        return res;
    }

    /// <summary>
    /// Reads a short command count, then for each command an int frame, int head, int body, uid
    /// string and args string, in that order. ExecuteFrame is used as read, unlike the array form,
    /// which multiplies it by 3. In safe mode, the first disallowed body stops parsing and returns
    /// null.
    /// </summary>
    private static BattleSystem.BattleDef.BattleCmdRecordData[] getCmds(
        bool isSafeMode, ByteBuffer cmdBuffer,
        string[] uids,
        string uidStr, out bool isIllegal
        )
    {
        BattleSystem.BattleDef.BattleCmdRecordData[] res = new BattleSystem.BattleDef.BattleCmdRecordData[cmdBuffer.readShort()];
        isIllegal = false;
        for (int i = 0; i < res.Length; i++)
        {
            res[i] = new BattleSystem.BattleDef.BattleCmdRecordData();
            res[i].ExecuteFrame = cmdBuffer.readInt();
            BattleDef.BattleCmdData cmd = new BattleSystem.BattleDef.BattleCmdData();
            cmd.CmdHead = (BattleDef.eBattleCmdHead)cmdBuffer.readInt();
            cmd.CmdBody = (BattleDef.eBattleCmdBody)cmdBuffer.readInt();
            cmd.RoleUid = cmdBuffer.readString();
            cmd.Args = cmdBuffer.readString();
            // The buffer is abandoned mid-read here, so nothing after this command is parsed.
            if (isSafeMode && AllCmd.Contains(cmd.CmdBody) && !SafeModeCmd.Contains(cmd.CmdBody))
            {
                isIllegal = true;
                return null;
            }
            res[i].CmdData = cmd;
        }
        return res;
    }

    /// <summary>
    /// Each element of arr is [frame, commands]. Every command inside shares that frame, scaled by
    /// 3 (frame 10 gives ExecuteFrame 30). A command is either a byte buffer holding head, body,
    /// uid and args, with no frame field, or a plain string role uid.
    /// </summary>
    private static BattleSystem.BattleDef.BattleCmdRecordData[] getCmds(bool isSafeMode, ErlArray arr, string[] uids, string uidStr, out bool isIllegal)
    {
        List<BattleSystem.BattleDef.BattleCmdRecordData> res = new List<BattleSystem.BattleDef.BattleCmdRecordData>();
        isIllegal = false;

        for (int i = 0; i < arr.Value.Length; i++)
        {
            ErlArray one = arr.Value[i] as ErlArray;
            int frame = one.Value[0].getValueString().ToInt();
            ErlArray commands = one.Value[1] as ErlArray;
            for (int j = 0; j < commands.Value.Length; j++)
            {
                var cmddata = new BattleDef.BattleCmdRecordData();
                cmddata.ExecuteFrame = frame * 3;
                // Packed command: same field order as the buffer form, minus the leading frame.
                if (commands.Value[j] is ErlByteArray)
                {
                    ByteBuffer cmdBuffer = (commands.Value[j] as ErlByteArray).Value;
                    cmddata.CmdData = new BattleDef.BattleCmdData()
                    {
                        CmdHead = (BattleDef.eBattleCmdHead)cmdBuffer.readInt(),
                        CmdBody = (BattleDef.eBattleCmdBody)cmdBuffer.readInt(),
                        RoleUid = cmdBuffer.readString(),
                        Args = cmdBuffer.readString()
                    };
                    if (isSafeMode && AllCmd.Contains(cmddata.CmdData.CmdBody) && !SafeModeCmd.Contains(cmddata.CmdData.CmdBody))
                    {
                        isIllegal = true;
                        return null;
                    }
                }
                else if (commands.Value[j] is ErlString)
                {
                    string role = commands.Value[j].getValueString();
                    // Side flag: "0" when the uid matches the first uid, otherwise "1". So Args is
                    // "0,2" or "1,2".
                    string val = role == uids[0] ? "0" : "1";
                    cmddata.CmdData = new BattleDef.BattleCmdData()
                    {
                        CmdHead = BattleDef.eBattleCmdHead.Role,
                        CmdBody = BattleDef.eBattleCmdBody.RoleAIAutoBattle,
                        Args = val + "," + "2"
                    };
                }
                res.Add(cmddata);
            }
        }

        return res.ToArray();
    }

    /// <summary>
    /// Hooks BehaviorStart on the role, so every behavior the role starts reaches
    /// onRoleAllSkillRecord.
    /// </summary>
    private void onAddRole(object[] args)
    {
        BattleRole role = args[0] as BattleRole;
        role.AddEvent(BattleDef.eBattleAvatarEvent.BehaviorStart, new GameEventHandler(onRoleAllSkillRecord), false, false);
    }
    /// <summary>
    /// Files the role under MyRoles when its Faction is 0, otherwise under EnemyRoles, keyed by
    /// Uid. A uid already present is left as first recorded.
    /// </summary>
    private void checkInDic(BattleRole battleRole)
    {
        if (battleRole.Faction == 0)
        {
            if (!RtData.MyRoles.ContainsKey(battleRole.Data.Uid))
                RtData.MyRoles.Add(battleRole.Data.Uid, new BattleRTRoleData() { Sid = battleRole.Data.Sid, Role = battleRole });
        }
        else
        {
            if (!RtData.EnemyRoles.ContainsKey(battleRole.Data.Uid))
                RtData.EnemyRoles.Add(battleRole.Data.Uid, new BattleRTRoleData() { Sid = battleRole.Data.Sid, Role = battleRole });
        }
    }

    /// <summary>
    /// Records only kills in which one side has Faction 0. A kill between two non-zero factions is
    /// ignored. Both roles are registered first, so the dictionary lookups below find their keys.
    /// </summary>
    private void onKillTarget(object[] args)
    {
        BattleRole killer = args[0] as BattleRole;
        BattleRole target = args[1] as BattleRole;
        if (killer.Faction == 0)
        {
            checkInDic(killer);
            checkInDic(target);
            RtData.MyRoles[killer.Data.Uid].KillTargetList.Add(target);

            // The target is in EnemyRoles only when its Faction is not 0; a Faction-0 target was
            // filed under MyRoles.
            if (RtData.EnemyRoles.ContainsKey(target.Data.Uid))
            {
                RtData.EnemyRoles[target.Data.Uid].Killer = killer;
            }
        }
        else if (target.Faction == 0)
        {
            checkInDic(killer);
            checkInDic(target);
            RtData.MyRoles[target.Data.Uid].Killer = killer;
            // Same guard for the killer, which may itself have Faction 0.
            if (RtData.EnemyRoles.ContainsKey(killer.Data.Uid))
            {
                RtData.EnemyRoles[killer.Data.Uid].KillTargetList.Add(target);
            }
        }
    }
    private void onHitEnemy(object[] args)
    {
        BattleRole role1 = args[0] as BattleRole;

    }

    /// <summary>
    /// Counts skill uses only for the role whose Sid equals HULAO_OFF_ID, and only for behaviors
    /// listed in its HulaoOffSceneSkill. A linear search finds the skill's pair. For example, two
    /// uses of skill 501 end as [501, 2].
    /// </summary>
    private void onRoleAllSkillRecord(object[] args)
    {
        BattleSystem.BattleRole role = (BattleSystem.BattleRole)args[0];
        BattleSystem.BattleBehavior behavior = (BattleSystem.BattleBehavior)args[1];

        if ((role.Data.Sid == BattleRole.HULAO_OFF_ID) && role.HulaoOffSceneSkill.ContainsKey(behavior.ID))
        {
            uint skillID = behavior.ID;
            for (int i = 0; i < mSkillUseCount.Count; i++)
            {
                if (mSkillUseCount[i][0] == skillID)
                {
                    mSkillUseCount[i][1]++;
                    return;
                }
            }
            mSkillUseCount.Add(new uint[] { skillID, 1 });
        }
    }
    /// <summary>
    /// Registers the role if needed, then appends to its faction's lists: an "ID#milliseconds"
    /// string, the raw time and the ID. Skill 1001 at Scene.Time 2.5 gives "1001#2500"; the cast
    /// truncates fractional milliseconds.
    /// </summary>
    private void onUseSkill(object[] args)
    {
        BattleRole role = args[0] as BattleRole;
        checkInDic(role);
        {
            BattleBehavior behavior = args[1] as BattleBehavior;

            if (role.Faction == 0)
            {
                RtData.MyRoles[role.Data.Uid].UseSkillList.Add(behavior.ID + "#" + (int)(Scene.Time * 1000));
                RtData.MyRoles[role.Data.Uid].UseSkillListTime.Add(Scene.Time);
                RtData.MyRoles[role.Data.Uid].UseSkillListSid.Add(behavior.ID);
            }
            else
            {
                RtData.EnemyRoles[role.Data.Uid].UseSkillList.Add(behavior.ID + "#" + (int)(Scene.Time * 1000));
                RtData.EnemyRoles[role.Data.Uid].UseSkillListTime.Add(Scene.Time);
                RtData.EnemyRoles[role.Data.Uid].UseSkillListSid.Add(behavior.ID);
            }
        }
    }

    /// <summary>
    /// Copies the defeated camp, frame count and elapsed milliseconds into RtData, then snapshots
    /// current Hp and Xp of every recorded role. Each call overwrites the previous snapshot.
    /// </summary>
    private void onGameOver()
    {
        this.RtData.GameOver = Scene.GameOverDefeatCamp;
        this.RtData.TotalFrame = Scene.Frame;
        this.RtData.TotalTime = (int)(Scene.Time * 1000);

        foreach (var item in RtData.MyRoles)
        {
            item.Value.RemainingHp = item.Value.Role.Data[BattleRoleDef.eRoleProp.Hp];
            item.Value.Xp         = item.Value.Role.Data[BattleRoleDef.eRoleProp.Xp];
        }

        foreach (var item in RtData.EnemyRoles)
        {
            item.Value.RemainingHp = item.Value.Role.Data[BattleRoleDef.eRoleProp.Hp];
            item.Value.Xp         = item.Value.Role.Data[BattleRoleDef.eRoleProp.Xp];
        }
    }

    /// <summary>
    /// Takes a snapshot of the current state first, then runs the frame loop in getWebResult, which
    /// takes a fresh snapshot if a camp is defeated.
    /// </summary>
    public string getResult()
    {
        onGameOver();
        return getWebResult();
    }

    /// <summary>
    /// Runs at most 65535 updates of one frame each and stops as soon as GameOverDefeatCamp leaves
    /// -1. If the limit is hit first, RtData keeps whatever values it held before the loop.
    /// </summary>
    public string getWebResult()
    {
        for (var i = 0; i < ushort.MaxValue; i++)
        {
            try
            {
                Scene.Update(BattleDef.SecondsPerFrame);
                if (Scene.GameOverDefeatCamp != -1)
                {
                    onGameOver();
                    break;
                }
            }
            catch (Exception e)
            {
                // Rethrows with the failing frame number, message and stack trace in the text; the
                // caught exception is not attached as the inner exception.
                throw new Exception("\n\nFrameError:" + Scene.Frame + "\n" + e.Message + "\n\n" + e.StackTrace + "");
            }
        }
        Dictionary<string, object> result = new Dictionary<string, object>();
        // These modes span several camps: the winner is decided by how many GameOverCamps entries
        // equal 1. For example, [1,0,1] gives winNum 2, so winner is 1 for HONOURWAR_FIGHT and "1"
        // for GALAXY_FIGHT. One mode writes an int and the other a string.
        if (Scene.DB.type == eSceneType.GALAXY_FIGHT || Scene.DB.type == eSceneType.HONOURWAR_FIGHT)
        {
            GalaxySceneScript gs = (Scene.SceneScript as GalaxySceneScript);
            int winNum = 0;
            for (var i = 0; i < gs.GameOverCamps.Length; i++)
            {
                if (gs.GameOverCamps[i] == 1)
                    winNum++;
            }
            if (Scene.DB.type == eSceneType.HONOURWAR_FIGHT)
                result.Add("winner", winNum < 2 ? 0 : 1);
            else
                result.Add("winner", winNum >= 2 ? "1" : "0");
            result.Add("winNum", winNum);
        }
        else
            result.Add("winner", RtData.GameOver);

        extendsResultData(result);
        // Only the MD5 of the battle log text goes into the result, not the log itself.
        string record = Scene.GetBattleLog(false);
        result.Add("battleLog", FUtils.GetMD5(record));
        return MiniJSON.Json.Encode(result);
    }

    /// <summary>
    /// Adds fields that depend on the scene type. Role tables are read from data[0][0] only, the
    /// first entry of the outer two dimensions. Each row is a string array: [id, MaxHp, Hp, Xp] for
    /// GuardAthena, HONOURWAR_FIGHT_FINAL and MultiArena. ARMY_BOSS and HadesInvasion get [id,
    /// receiveHarm]. ARMY_FIGHT, GUILDDEFINITELY and ServerWar get [Sid, MaxHp, Hp, Xp,
    /// receiveHarm].
    /// </summary>
    private void extendsResultData(Dictionary<string, object> result)
    {
        CallBack<BattleRoleData[][][], string> addRoles = null;

        // PVE and GuardAthena get a star rating computed from the scene and this wrapper; PVE
        // matches none of the branches below.
        if (Scene.DB.type == eSceneType.PVE || Scene.DB.type == eSceneType.GuardAthena)
        {
            result.Add("star", SceneStarCalculate.Get(new SceneStarCalculate.Info() { scene = this.Scene, web = this }));
        }

        if (Scene.DB.type == eSceneType.GuardAthena)
        {
            if (addRoles == null)
            {
                addRoles = (data, key) =>
                {
                    var arr = new string[data[0][0].Length][];
                    for (int idx = 0; idx < data[0][0].Length; idx++)
                    {
                        arr[idx] = new[] { data[0][0][idx].DB.id, data[0][0][idx][BattleRoleDef.eRoleProp.MaxHp].ToString(), data[0][0][idx][BattleRoleDef.eRoleProp.Hp].ToString(), (data[0][0][idx][BattleRoleDef.eRoleProp.Xp]).ToString() };
                    }
                    result.Add(key, arr);
                };
            }

            addRoles(Scene.EnemyRoles, "enemyRoles");
            addRoles(Scene.MyRoles, "myRoles");
            // When no skill use was counted, a [0, 0] pair is added, so "useAbility" always holds
            // at least one entry.
            if (mSkillUseCount.Count <= 0)
                mSkillUseCount.Add(new uint[2]);
            result.Add("useAbility", mSkillUseCount);
        }
        else if (Scene.DB.type == eSceneType.MultiArena)
        {
            // Active roles come first and bench roles follow in one table. For example, 3 active
            // and 2 bench give 5 rows, with the bench starting at index 3.
            CallBack<BattleRoleData[][][], BattleRoleData[][][], string> addRolesWithBench = (data, benchData, key) =>
            {
                int len = data[0][0].Length + benchData[0][0].Length;

                var arr = new string[len][];
                int i = 0;
                for (int idx = 0; idx < data[0][0].Length; idx++)
                {
                    arr[i] = new[] { data[0][0][idx].DB.id, data[0][0][idx][BattleRoleDef.eRoleProp.MaxHp].ToString(), data[0][0][idx][BattleRoleDef.eRoleProp.Hp].ToString(), (data[0][0][idx][BattleRoleDef.eRoleProp.Xp]).ToString() };
                    i++;
                }

                for (int idx = 0; idx < benchData[0][0].Length; idx++)
                {
                    arr[i] = new[] { benchData[0][0][idx].DB.id, benchData[0][0][idx][BattleRoleDef.eRoleProp.MaxHp].ToString(), benchData[0][0][idx][BattleRoleDef.eRoleProp.Hp].ToString(), (benchData[0][0][idx][BattleRoleDef.eRoleProp.Xp]).ToString() };
                    i++;
                }

                result.Add(key, arr);
            };

            addRolesWithBench(Scene.EnemyRoles, Scene.EnemyBenchRoles, "enemyRoles");
            addRolesWithBench(Scene.MyRoles, Scene.MyBenchRoles, "myRoles");
            if (mSkillUseCount.Count <= 0)
                mSkillUseCount.Add(new uint[2]);
            result.Add("useAbility", mSkillUseCount);
        }
        else if (Scene.DB.type == eSceneType.ARMY_BOSS || Scene.DB.type == eSceneType.HadesInvasion)
        {
            if (addRoles == null)
            {
                addRoles = (data, key) =>
                {
                    var arr = new string[data[0][0].Length][];
                    for (int idx = 0; idx < data[0][0].Length; idx++)
                    {
                        // Boss-style scenes report only the damage each enemy received, keyed by
                        // its config id.
                        arr[idx] = new[] { data[0][0][idx].DB.id, data[0][0][idx].receiveHarm.ToString() };
                    }
                    result.Add(key, arr);
                };
            }

            addRoles(Scene.EnemyRoles, "enemyRoles");
        }
        else if (Scene.DB.type == eSceneType.ARMY_FIGHT || Scene.DB.type == eSceneType.GUILDDEFINITELY)
        {
            if (addRoles == null)
            {
                addRoles = (data, key) =>
                {
                    var arr = new string[data[0][0].Length][];
                    for (int idx = 0; idx < data[0][0].Length; idx++)
                    {
                        // Rows here use Sid rather than DB.id and append receiveHarm after the Xp
                        // column.
                        arr[idx] = new[] { data[0][0][idx].Sid, data[0][0][idx][BattleRoleDef.eRoleProp.MaxHp].ToString(), data[0][0][idx][BattleRoleDef.eRoleProp.Hp].ToString(), (data[0][0][idx][BattleRoleDef.eRoleProp.Xp]).ToString(), data[0][0][idx].receiveHarm.ToString() };
                    }
                    result.Add(key, arr);
                };
            }

            addRoles(Scene.EnemyRoles, "enemyRoles");
        }
        else if (Scene.DB.type == eSceneType.HONOURWAR_FIGHT_FINAL)
        {
            if (addRoles == null)
            {
                addRoles = (data, key) =>
                {

                    int len = data[0][0].Length;

                    var arr = new string[len][];
                    int i = 0;
                    for (int idx = 0; idx < data[0][0].Length; idx++)
                    {
                        arr[i] = new[] { data[0][0][idx].DB.id, data[0][0][idx][BattleRoleDef.eRoleProp.MaxHp].ToString(), data[0][0][idx][BattleRoleDef.eRoleProp.Hp].ToString(), (data[0][0][idx][BattleRoleDef.eRoleProp.Xp]).ToString() };
                        i++;
                    }

                    result.Add(key, arr);
                };
            }

            addRoles(Scene.EnemyRoles, "enemyRoles");
            addRoles(Scene.MyRoles, "myRoles");
        }
        else if (Scene.DB.type == eSceneType.ServerWar)
        {
            if (addRoles == null)
            {
                addRoles = (data, key) =>
                {
                    var arr = new string[data[0][0].Length][];
                    for (int idx = 0; idx < data[0][0].Length; idx++)
                    {
                        arr[idx] = new[] { data[0][0][idx].Sid, data[0][0][idx][BattleRoleDef.eRoleProp.MaxHp].ToString(), data[0][0][idx][BattleRoleDef.eRoleProp.Hp].ToString(), (data[0][0][idx][BattleRoleDef.eRoleProp.Xp]).ToString(), data[0][0][idx].receiveHarm.ToString() };
                    }
                    result.Add(key, arr);
                };
            }

            addRoles(Scene.EnemyRoles, "enemyRoles");
            addRoles(Scene.MyRoles, "myRoles");
        }

    }
}

/// <summary>
/// Per-role battle record filled by WebScene's event handlers and its game-over snapshot.
/// </summary>
public class BattleRTRoleData
{
    public BattleSystem.BattleRole Role;
    public string Sid;
    public int MaxBatter;
    public long RemainingHp = 0;
    public long Xp = 0;
    public List<BattleSystem.BattleRole> KillTargetList;
    public BattleSystem.BattleRole Killer;
    public List<string> UseSkillList;
    public List<double> UseSkillListTime;
    public List<uint> UseSkillListSid;

    /// <summary>
    /// Lists start empty, so the handlers can append without null checks.
    /// </summary>
    public BattleRTRoleData()
    {
        KillTargetList = new List<BattleSystem.BattleRole>();
        UseSkillList = new List<string>();
        UseSkillListTime = new List<double>();
        UseSkillListSid = new List<uint>();
    }
    /// <summary>
    /// Produces "Sid,MaxBatter,RemainingHp,Xp,kills,killer,skills". Kill Sids and skill strings are
    /// joined with "_", and any empty part is written as "null".
    /// </summary>
    public override string ToString()
    {
        string killTargetSid = "";
        string useSkillString = "";


        string killerSid = Killer == null ? "" : Killer.Data.Sid;
        for (int j = 0; j < KillTargetList.Count; ++j)
        {
            killTargetSid += KillTargetList[j].Data.Sid + "_";
        }
        for (int j = 0; j < UseSkillList.Count; ++j)
        {
            useSkillString += UseSkillList[j] + "_";
        }
        // Removes the trailing "_", so targets "a" and "b" give "a_b".
        if (killTargetSid.Length == 0)
            killTargetSid = "null";
        else
            killTargetSid = killTargetSid.Substring(0, killTargetSid.Length - 1);

        if (useSkillString.Length == 0)
            useSkillString = "null";
        else
            useSkillString = useSkillString.Substring(0, useSkillString.Length - 1);

        if (killerSid.Length == 0)
            killerSid = "null";
        return Sid + "," + MaxBatter + "," + RemainingHp + "," + Xp + "," + killTargetSid + "," + killerSid + "," + useSkillString;
    }
}

/// <summary>
/// Aggregate result of one battle: outcome, duration and per-role records for each side, keyed by
/// role uid.
/// </summary>
public class BattleRTData
{
    public int GameOver;
    public int TotalFrame;
    /// <summary>
    /// Filled with whole milliseconds from Scene.Time, despite the double type.
    /// </summary>
    public double TotalTime;
    public Dictionary<string, BattleRTRoleData> MyRoles;
    public Dictionary<string, BattleRTRoleData> EnemyRoles;

    public BattleRTData()
    {
        MyRoles = new Dictionary<string, BattleRTRoleData>();
        EnemyRoles = new Dictionary<string, BattleRTRoleData>();
    }
    /// <summary>
    /// Produces "GameOver:x|TotalTime:y|MyRoles:r1+r2|EnemyRoles:r3+r4"; TotalFrame is not
    /// included.
    /// </summary>
    public override string ToString()
    {
        string str = "";
        str += "GameOver:" + GameOver + "|";
        str += "TotalTime:" + TotalTime + "|";
        str += "MyRoles:";
        foreach (var item in MyRoles)
        {
            str += item.Value.ToString() + "+";
        }
        // Cuts the last character to drop the trailing "+". With no roles, the character cut is
        // the colon of the "MyRoles:" label.
        str = str.Substring(0, str.Length - 1) + "|";
        str += "EnemyRoles:";
        foreach (var item in EnemyRoles)
        {
            str += item.Value.ToString() + "+";
        }
        str = str.Substring(0, str.Length - 1);
        return str;
    }
}
