/*
 * Shared enumerations and small data carriers for battle roles. Many values are indices into role
 * arrays or bits in masks. Several enums copy BattleRole values or depend on declaration order, so
 * the numbers themselves are what other code relies on.
 */
namespace BattleSystem
{
    public class BattleRoleDef
    {
        // 角色属性, 下标 BattleRoleData.InitProps/NowProps.
        // 1..LENGTH-1: 数据包属性顺序 (pack[2+k] -> k+1), 各有一个同名 BattleSummonConfig 字段 (按名字反射读取).
        // 注意: 别名(Critical, CurHp, Max)紧跟在原名之后, ToString 才得到原名 Crit, Hp (召唤物按名字读字段), 不要调换顺序
        public enum eRoleProp
        {
            /// <summary>
            /// Null takes 0, so the first packet property lands at index 1.
            /// </summary>
            Null,
            God,
            ResistForce,
            ResistCrit,
            Attack,
            PAttackStrength,
            MAttackStrength,
            PArmor,
            MArmor,
            PPiercing,
            MPiercing,
            Hit,
            Dodge,
            Block,
            BreakHit,
            Crit,
            /// <summary>
            /// The alias takes Crit's value 15, so CritHurt continues at 16 with no gap.
            /// </summary>
            Critical = Crit,    // 旧名 (Battle.parseRole)
            CritHurt,
            HealAdd,
            BeHealAdd,
            Blood,
            BePHurtAttackAdd,
            BeMHurtAttackAdd,
            PHurtAdd,
            MHurtAdd,
            RecoverHp,
            RecoverXp,
            MaxHp,
            Hp,
            /// <summary>
            /// CurHp shares 27 with Hp, and MaxXp resumes at 28.
            /// </summary>
            CurHp = Hp,         // 旧名 (Battle.parseRole: MaxHp 加成也加到它)
            MaxXp,
            Xp,
            MoveSpeed,
            Hate,
            HurtTime,
            /// <summary>
            /// LENGTH is 33, so packet properties occupy indices 1 to 32.
            /// </summary>
            LENGTH,
            Max = LENGTH,   // Battle.PropNameStr: 以上属性的名字
            /// <summary>
            /// Camp, Model, MP and Swing follow at 34 to 37, outside the packet range, and
            /// EnumCount is 38.
            /// </summary>
            Camp,
            Model,
            MP,
            Swing,
            EnumCount,
        }

        // 阵营关系, 下标 BattleRole.GetScenePosMask()
        public enum eRoleRelationType
        {
            /// <summary>
            /// Values run from 0 to 5 in declaration order and are used as indices, so the order
            /// must not change.
            /// </summary>
            Self,
            Allies,
            AlliesExceptSelf,
            All,
            AllExceptSelf,
            Enemy,
        }

        // 以下类型按位组合 (ReadEnumMask)
        public enum eRoleAtkType
        {
            Physical = 1,
            Magic = 2,
            /// <summary>
            /// Magical aliases Magic (2), so both names set the same bit; Physical combined with
            /// Magic is 3.
            /// </summary>
            Magical = Magic,
        }

        public enum eRoleUnitType
        {
            /// <summary>
            /// Each unit type is one bit, so a filter for Enemy and BOSS is 0x06.
            /// </summary>
            HeroRole = 0x01,
            Enemy = 0x02,
            BOSS = 0x04,
            Building = 0x08,
            Summonm = 0x10,
            RangedBuilding = 0x20,
        }

        // Near/Middle/Far 也是 NPC 站位的位 (BattleRoleConfig.PosTypeMask)
        public enum eRolePosType
        {
            /// <summary>
            /// Near, Middle and Far are the 1, 2 and 4 that BattleTeam maps to its three columns;
            /// any other mask goes to the middle column.
            /// </summary>
            None = 0,
            Near = 0x01,
            Middle = 0x02,
            Far = 0x04,
            Gurad = 0x08,
            NearNpc = 0x10,
            MiddleNpc = 0x20,
            FarNpc = 0x40,
            Dragon = 0x80,
        }

        public enum eRoleSexType
        {
            /// <summary>
            /// Single bits, so a mask of 3 accepts both Boy and Girl.
            /// </summary>
            Boy = 1,
            Girl = 2,
            NoNoNoNo = 4,
        }

        // 属性 God 的位, God = 15 全部无敌
        public enum eRoleGodType
        {
            /// <summary>
            /// A God value of 12 (4 plus 8) blocks both damage kinds but leaves the role targetable
            /// and still able to enter hit stiffness.
            /// </summary>
            All = 1,            // 不可被选为目标
            NoHurtAction = 2,   // 不进入受击硬直
            SuperPhysical = 4,  // 免疫物理伤害
            SuperMagic = 8,     // 免疫法术伤害
        }

        public enum eRoleCamp
        {
            LEFT = 1, // 属性 Camp 为 0 表示未设置, 只有标为 LEFT 的角色拒绝修改 God
        }

        public enum eNonDirectivityFaceType
        {
            Aggro,
            EnemyCenter,
            AlliesCenter,
            EnemyDirection,
        }

        public enum eTargetSelectType
        {
            Aggro,
            Random,
        }

        public enum eSortType
        {
            HightToLow,
        }

        public enum eSkillLimit
        {
            Max = 6, // 技能槽位下限: Attack, AttackEx, Skill, SuperSkill 及被动 (召唤物同为 6)
        }

        // 行为ID, 与 BattleRole.eBehaviorType 同值
        public enum eBehaviorType
        {
            /// <summary>
            /// Each value copies BattleRole.eBehaviorType, so casts between the two keep their
            /// meaning.
            /// </summary>
            Idle = (int)BattleRole.eBehaviorType.Idle,
            Move = (int)BattleRole.eBehaviorType.Move,
            Stiff = (int)BattleRole.eBehaviorType.Stiff,
            Death = (int)BattleRole.eBehaviorType.Death,
            Attack = (int)BattleRole.eBehaviorType.Attack,
        }

        // 特殊属性, 下标 BattleRoleData.SpecialProps/SpecialFactor.
        // 5 和 20 按数字读取 (ConfigurableEffect.TimeScale, RageEffect), 这里空着
        public enum SpecialProp
        {
            None,
            FinalDamageAdd,
            FinalDamageReduce,
            AbnormalControl,
            BurningDamage,
            /// <summary>
            /// Skipping 5 puts PoisonDamageAdd at 6, and the implicit values count on to
            /// VampireRate at 18, leaving 19 and 20 unnamed.
            /// </summary>
            PoisonDamageAdd = 6,
            BleedDamage,
            PhysicsDamage,
            MagicDamage,
            MaleDamage,
            FemaleDamage,
            WeiDamage,
            ShuDamage,
            WuDamage,
            TaDamage,
            ControlDamage,
            PhyloAtkRate,
            VampireRate,
        }

        // 治疗特殊属性, 同一数组中 SpecialProp 与 20 之后
        public enum eSpecialProp
        {
            /// <summary>
            /// MdDhRate equals VampireRate, so it shares index 18.
            /// </summary>
            MdDhRate = (int)SpecialProp.VampireRate, // 吸血: 唯一初始为 0 的系数, DamageEffect 的 VampireRate 需要如此
            /// <summary>
            /// Starting at 21 skips the slots 19 and 20, so HealerAdd is 22, TargetAdd is 23 and
            /// EnumCount is 24, one past the last index.
            /// </summary>
            CasterAdd = 21,
            HealerAdd,
            TargetAdd,
            EnumCount,
        }

        public class HitRoleInfo
        {
        }

        // 初始状态 (数据包 "b<effectId>")
        public class InitBuffInfo
        {
            public string Sid;
            public object[] Args;
        }

        // 受击数据 (eEvent.RoleBeHit)
        public class BattleRoleHurtData
        {
            public BattleAvatar Attacker;
            public BattleEffect HurtEffect;
            public int Value;
            public bool IsCrit;
            public bool IsBlock;
        }
    }
}
