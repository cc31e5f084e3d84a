/*
 * Holds the shared vocabulary of the battle code: enums for scene, skill, bullet, buff, condition
 * and event kinds, bit flags for role status and damage results, and the command records that can
 * be queued to run on a given logic frame. Members written without an initializer take the
 * previous value plus one. Several flag values are copied from BattleRole.eRoleStatus, so one uint
 * mask can be tested against either enum.
 */
using System;
namespace BattleSystem
{
    // 场景类型
    public enum eSceneType
    {
        /// <summary>
        /// Values skip 2, 12, 16 and 27, so casting those ints gives an unnamed value. Counting on
        /// from each explicit value gives PVP 4, CLOTHFIGHT 11, MultiArena 14, ARMY_BOSS 15,
        /// HONOURWAR_FIGHT 21 and ServerWar 29.
        /// </summary>
        PVE = 1	// PVE
        ,GuardAthena = 3//守护雅典娜
        ,PVP
        ,Stroy //剧情
        ,SHARASOJYU //沙罗双树
        ,BOSSFIGHT
        ,JIBAN//羁绊
        ,CLOTHTRIAL //圣衣试练
        ,GUIDE//新手关卡
        ,CLOTHFIGHT //圣衣活动
        ,MAZE = 13   //迷宫活动
        ,MultiArena//多人竞技场
        ,ARMY_BOSS//军团boss
        ,GALAXY_FIGHT = 17 //银河战场
        ,ARTIFACT_FIGHT //神器战场
        ,ACTIVITY_BATTLE //通用活动战场
        ,ARMY_FIGHT //军团战
        ,HONOURWAR_FIGHT //荣耀战场
        ,HONOURWAR_FIGHT_FINAL //荣耀战场复盘
        ,GodTrial//神位试炼
        ,THREE_WORLD_FIGHT //三界战场
        , GUILDDEFINITELY //公会战 
        , FighterEx //竞技场
        , HadesInvasion = 28//冥界入侵
        , ServerWar,  //区域争霸
        /// <summary>
        /// Follows ServerWar (29), so SLG is 30.
        /// </summary>
        SLG,
    }

    /// <summary>
    /// Values are 1 and then steps of ten up to 50, so code cannot loop over them as a 0..n index;
    /// Enum.GetValues lists all six members.
    /// </summary>
    public enum eBattleSkillUseType
    {
        AtkSkill = 1,

        AutoSkill = 10,
        KillSkill = 20,

        StartSkill = 30,
        SuperSkill=40,
        CooperationSkill=50
    }

    public enum eBattleSkillType
    {
        /// <summary>
        /// Null is 0, the value an unset field of this type holds.
        /// </summary>
        Null = 0,
        Range = 1,
        PassiveSkill = 2,
        PassivePropSkill = 3,
    }

    public enum eBattleSkillBulletType
    {
        /// <summary>
        /// Values are grouped by tens digit as the comments show: 1x act on self, 2x act on the
        /// target, 3x move in a line, and each explode variant ends in 2.
        /// </summary>
        None = 0,
        MoveToTarget = 21,               //作用于目标
        HitOnce = 11,               //作用于自身
        LineMoveToMax=31,            //直线运动
        MoveToTargetExplode = 22,    //作用于目标-爆炸
        HitOnceExplode = 12          //作用于自身-爆炸
    }

    /// <summary>
    /// buff添加方式
    /// </summary>
    public enum eBuffAddType
    {
        /// <summary>
        /// Implicit values run 0 to 3, so an unset field means Add.
        /// </summary>
        Add,		//增加Buff不管是否会增加
        Override,	//增加Buff
        SameNoAdd,	//不时增加
        Superposition//叠加
    }

    /// <summary>
    /// Buff互斥类别
    /// </summary>
    public enum eBuffMutexType
    {
        None	  // 无任何互斥
        , Resist  // 抵抗增益
        , Subdue  // 抑制减益
        , Dispel  // 驱散
    }

    public enum eBuffPropChangeType
    {
        /// <summary>
        /// No member is 0, so default(eBuffPropChangeType) has no name; Permanent is 2.
        /// </summary>
        Temp = 1,		//临时属性的改变，回合结束自动归复
        Permanent		//永久属性的改变，不会归复
    }

    public enum eBattleSkillHurtType
    {
        None,
        Physical,
        Magic,
        Heal

    }
    /// <summary>
    /// 技能伤害方向
    /// </summary>
    public enum eBattleSkillHurtDir
    {
        Forward	//向前攻击
        , Back		//向后攻击
        , ForwardAndBack  //来回攻击
    }

    public enum eStarConditionType
    {
        /// <summary>
        /// Numbered 1 to 10, with DeadNumber the tenth; 0 is unnamed.
        /// </summary>
        SurviveRole = 1,  //存活武将数量
        RoleHpRate, //角色血量
        HaveRole, //拥有武将
        RoleCount, //武将个数
        BatterCount, //回合数
        PassTime,//战斗时间
        NotUsedKillSkill,//未开绝技
        NotUsedSuperSkill,//未开超技
        RoleNotDeath,        
        DeadNumber,         //死亡数量

    }

    public enum eBattleLevelCondtionType
    {
        /// <summary>
        /// Runs 1 to 12, ending at SurvivalTime; the trailing comma adds no member.
        /// </summary>
        FightEndRoleNum=1           //战斗结束的时候存活角色
        , UseRoleNum                //出战角色数目
        , SurvivalRoleHP            //存活角色血量
        , SpeciallyRole             //出战特定角色 需要配置key值
        , PassTime                  //战斗耗时
        , RoleOverplusHp            //剩余生命值
        , UserSkillNum              //释放技能数量
        , UserSuperSkillNum         //释放超技数量
        , UsePhysicsRoleNum         //使用物种职业数量
        , UseMagicRoleNum           //使用魔种职业数量
        , UsePosRoleNum             //使用特定站位的数量
        , SurvivalTime            //存活天数
        ,
    }

    public enum eUseSkillCondtionType
    {           
        eEnemyPerHp=1           //目标血量<=v1
    }

    public class BattleDef
    {
        // 逻辑帧时长 (30帧/秒), 与 WebScene 每帧 Scene.Update 的时长相同
        public const double SecondsPerFrame = 0.03333333507180214;

        // 角色状态位 (BattleAvatar.StatusCheck / EffectStatusMask), 与 BattleRole.eRoleStatus 同值
        public enum eEffectStatus : uint
        {
            ShieldChange = (uint)BattleRole.eRoleStatus.Shield,
            ANGRY = (uint)BattleRole.eRoleStatus.Revive,                // 复活效果的状态位: BattleRole 只在有 Revive 时复活
            FASCINATE = (uint)BattleRole.eRoleStatus.Fascinate,
            FitPhyloParam = (uint)BattleRole.eRoleStatus.Reserved,      // 伤害效果的标记, 不是状态: 用空闲的 Reserved 位
            Burn = (uint)BattleRole.eRoleStatus.Burn,
            Poison = (uint)BattleRole.eRoleStatus.Poison,
            Bleed = (uint)BattleRole.eRoleStatus.Bleed,
            Palsy = (uint)BattleRole.eRoleStatus.Palsy,
            Dizzy = (uint)BattleRole.eRoleStatus.Stun,                  // 眩晕
            PreventDeath = (uint)BattleRole.eRoleStatus.ShallowGrave,   // 假死: 生命保持为 1
            // eRoleStatus 中没有的控制状态: 用空闲的位
            Sleep = 0x00000008U,
            /// <summary>
            /// Each of these literals, Sleep included, is a single bit, so states combine with |:
            /// Sleep | Confine gives 0x18, and (mask &amp; (uint)Confine) != 0 tests one state.
            /// </summary>
            Confine = 0x00000010U,
            Impacted = 0x00000020U,
            Whoosh = 0x00000040U,
            Flyup = 0x02000000U,
            Steady = 0x04000000U,
        }

        // 状态位常量, 直接传给 StatusCheck(uint)
        public static class BattleStatus
        {
            public const uint Rejuvenate = (uint)BattleRole.eRoleStatus.Rejuvenate;
        }

        // 阵营, 下标 Scene.RolesDic
        public static class eAvatarCamp
        {
            public const int Self = 0;
            public const int Enemy = 1;
        }

        // BattleUtils.CorrectionDamage 的判定结果位, 与伤害配置的判定忽略位相同
        public enum eDamageCollisionType : uint
        {
            /// <summary>
            /// Results are ORed together, so a critical hit that is also blocked is Crit | Block =
            /// 0x06.
            /// </summary>
            Dodge = 0x01,
            Crit = 0x02,
            Block = 0x04,
        }

        // 伤害配置 判定忽略 (IgnorMask) 的位
        public enum eDamageIgnorType : uint
        {
            /// <summary>
            /// These bits continue after Block (0x04), so judge and ignore bits share one uint
            /// without overlap: 0x12 means Crit plus IgnoreShield.
            /// </summary>
            IgnoreReflex = 0x08,    // BackDamage
            IgnoreShield = 0x10,    // Shield
        }

        /// <summary>
        /// Implicit values start at Log = 0 and are positional, so inserting a member renumbers
        /// every member after it.
        /// </summary>
        public enum eEvent
        {
            Log,
            RoleAdd,
            RoleDispose,
            RoleDeath,
            BOSSDeath,
            Revive,
            RoleChangeProp,
            HpChange,
            XpChange,
            ResistCritChange,
            RoleSkillUse,
            RoleHitEnemy,
            RoleKillTarget,
            RoleBeHit,
            BeHit,
            RoleBeHitDodge,
            AtkBeDodge,
            RoleBlock,
            AtkBeBlock,
            RoleBeCrit,
            AtkBeCrit,
            RoleAbsorb,
            RoleRecover,
            RoleFascinate,
            RoleVisible,
            RoleViewMove,
            RoleViewBack,
            ShieldAdd,
            ShieldRemove,
            BulletAdd,
            BulletDispose,
            SummonedBirth,
            SummonedDeath,
            IntervalGo,
            SceneCompanyStart,
            SceneCompanyEnd,
            SceneTeamStart,
            SceneTeamEnd,
        }

        public enum eBattleAvatarEvent
        {
            BehaviorStart,
            BehaviorEnd,
            EffectStart,
            EffectCountChange,
            ShowEffectChange,
            RgbChanged,
        }

        public enum eBattleCmdHead
        {
            Role,
        }

        public enum eBattleCmdBody
        {
            /// <summary>
            /// Picks the action for a command; Role is the only head defined, so every command has
            /// that head.
            /// </summary>
            RoleSkillUse,
            RoleAIAutoBattle,
            KillEmemy,
            Hp99999999, // 秒杀当回合所有敌方
            damage1E,   // 秒杀敌方1人
        }

        // 战斗指令
        public class BattleCmdData
        {
            public eBattleCmdHead CmdHead;
            public eBattleCmdBody CmdBody;
            public string RoleUid;
            public string Args;

            // 场景技能 (龙/虎牢关) 指令
            public int casterFaction;
            public int casterType;
            public string casterUid;
            public uint skillId;
            public int comboIndex;
            public string sid;
            public int targetFaction;
            public uint skillLevel;
            public int selectPos;
        }

        // 预设指令: 在 ExecuteFrame 帧执行
        public class BattleCmdRecordData
        {
            /// <summary>
            /// Index of the logic frame to run on; at SecondsPerFrame per frame, frame 90 is about
            /// 3 seconds into the battle.
            /// </summary>
            public int ExecuteFrame;
            public BattleCmdData CmdData;
        }
    }
}
