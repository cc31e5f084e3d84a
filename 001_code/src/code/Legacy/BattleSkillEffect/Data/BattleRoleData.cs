/*
 * Holds one battle role's numbers and pairs them with events on its role object. Integer props
 * live in InitProps (base) and NowProps (current), both indexed by eRoleProp, with one BuffFactor
 * multiplier per prop. Double-valued special props have their own factors. The Init setters make
 * the current value equal the new base value. Set raises change events and writes only when a Role
 * with a Scene is attached. Get applies the factor and clamps the result at zero. Identity,
 * current props and skills can be written to a '$'-separated string and read back.
 */
using System;
using System.Collections.Generic;

namespace BattleSystem
{
    public class BattleRoleData
    {
        public string Uid;
        public string Sid;

        /// <summary>
        /// 升阶星数 0~5
        /// </summary>
        public int shengBingStar;

        /// <summary>
        /// 角色等级
        /// </summary>
        public int LV;

        /// <summary>
        /// 角色配置数据
        /// </summary>
        public BattleRoleConfig DB;

        /// <summary>
        /// 角色对象
        /// </summary>
        public BattleRole Role;

        public ScriptConfig[] Skills;

        /// <summary>
        /// parseToStr reads SkillLevels[i] for each index of Skills, so it must be at least as long
        /// as Skills.
        /// </summary>
        public uint[] SkillLevels;

        public uint[] ExtraEffectLevels;
        
        public int[] SkillUseLimit; 

        /// <summary>
        /// 英雄士气值,|主动技能群攻士气|被击打士气|被治疗士气
        /// </summary>
        public int[] Morale;

        /// <summary>
        /// 角色初始化属性
        /// </summary>
        public long[] InitProps;

        /// <summary>
        /// 角色当前属性
        /// </summary>
        public long[] NowProps;

        /// <summary>
        /// 角色属性加成系数
        /// </summary>
        public double[] BuffFactor;

        /// <summary>
        /// 初始加成属性
        /// </summary>
        public List<BattleRoleDef.InitBuffInfo> InitBuff;

        public System.Collections.Generic.Dictionary<string, string> FuseSkill;

        /// <summary>
        /// 神迹吸血
        /// </summary>
        public double ConsecrationHp = 0f;

        public long receiveHarm = 0;

        /// <summary>
        /// Free-form per-role counters keyed by string.
        /// </summary>
        private Dictionary<string, uint> userData = new Dictionary<string, uint>();

        public uint GetUserData(string key)
        {
            uint value;
            // A missing key leaves value at its default, so unknown keys read as 0.
            userData.TryGetValue(key, out value);
            return value;
        }

        public void SetUserData(string key, uint value)
        {
            // Adds the key or overwrites its earlier value.
            userData[key] = value;
        }

        /// <summary>
        /// see BattleRoleDef.eRoleHitBackType for more information.
        /// double[0] 执行Beat前套用的倍率(并不会覆盖)
        /// double[1] Beat末进行倍率覆盖
        /// double[2] Beat结束进行倍率覆盖
        /// </summary>
        public double[][] cdRatio;

        /// <summary>
        /// 角色特殊属性,暴击伤害值等
        /// </summary>
        public double[] SpecialProps;

        /// <summary>
        /// 角色特殊属性加成系数
        /// </summary>
        public double[] SpecialFactor;

        public BattleRoleData()
        {
            // Every prop array is sized from the enum count, so any valid eRoleProp index fits in
            // all three arrays.
            InitProps = new long[(int)BattleRoleDef.eRoleProp.EnumCount];
            NowProps = new long[InitProps.Length];
            BuffFactor = new double[InitProps.Length];

            SpecialProps = new double[(int)BattleRoleDef.eSpecialProp.EnumCount];
            SpecialFactor = new double[SpecialProps.Length];

            // Runs after allocation so the loops cover the full arrays.
            InitBuffFactor();
            InitSpecialFactor();
        }

        private void InitBuffFactor()
        {
            for (int i = 0; i < BuffFactor.Length; ++i)
            {
                // A factor of 1 makes Get return NowProps unchanged.
                BuffFactor[i] = 1;
            }
        }

        private void InitSpecialFactor()
        {
            for (int i = 0; i < SpecialFactor.Length; ++i)
            {
                if (i == (int)BattleRoleDef.eSpecialProp.MdDhRate)
                {
                    // MdDhRate is the one special factor that starts at 0 instead of 1.
                    SpecialFactor[i] = 0;
                }
                else
                {
                    SpecialFactor[i] = 1;
                }
            }
        }

        /// <summary>
        /// 根据sid获取角色技能
        /// </summary>
        /// <param name="sid"></param>
        /// <returns> ClientScriptData</returns>
        public ScriptConfig GetSkillData(double sid)
        {
            // Linear search that returns the first skill whose ID equals sid, or null if none
            // matches. Skills must already be assigned.
            for (int i = 0; i < Skills.Length; ++i)
            {
                if (this.Skills[i].ID == sid)
                {
                    return this.Skills[i];
                }
            }
            return null;
        }

        public void SetInitValue(string propName, long v)
        {
            // Enum.Parse throws on a name that is not in eRoleProp.
            this.SetInitValue((int)Enum.Parse(typeof(BattleRoleDef.eRoleProp), propName), v);
        }

        public void SetInitValue(int propIndex, long v)
        {
            InitProps[propIndex] = v;
            // The current value is reset along with the base value.
            NowProps[propIndex] = v;
        }

        public void AddInitValue(int propIndex, long v)
        {
            InitProps[propIndex] += v;
            // The current value becomes the new base, which discards any earlier change to it.
            // Example: Init 100, Now 80, add 20 gives Init 120 and Now 120.
            NowProps[propIndex] = InitProps[propIndex];
        }

        public void AddInitValue(string propName, long v)
        {
            this.AddInitValue((int)Enum.Parse(typeof(BattleRoleDef.eRoleProp), propName), v);
        }

        public void MulInitValue(string propName, float v)
        {
            this.MulInitValue((int)Enum.Parse(typeof(BattleRoleDef.eRoleProp), propName), v);
        }

        public void MulInitValue(int propIndex, float v)
        {
            // The cast to long truncates toward zero. Example: 101 × 0.5 = 50.5, which becomes 50.
            InitProps[propIndex] = (long)(InitProps[propIndex] * v);
            NowProps[propIndex] = InitProps[propIndex];
        }

        public long GetInitValue(string propName)
        {
            return GetInitValue((int)FUtils.EnumParse<BattleRoleDef.eRoleProp>(propName));
        }

        public long GetInitValue(BattleRoleDef.eRoleProp propName)
        {
            return GetInitValue((int)propName);
        }

        public long GetInitValue(int propIndex)
        {
            return InitProps[propIndex];
        }

        public void Set(BattleRoleDef.eRoleProp propName, long v, bool ignoreGod = false)
        {
            this.Set((int)propName, v, ignoreGod);
            // These events fire after the index-based Set, even when that call returned without
            // writing.
            if (propName == BattleRoleDef.eRoleProp.Hp && null != Role)
            {
                Role.DispatchEvent(BattleDef.eEvent.HpChange, Role);
            }

            if (propName == BattleRoleDef.eRoleProp.Xp && null != Role)
            {
                Role.DispatchEvent(BattleDef.eEvent.XpChange, Role);
            }
        }

        public void Set(int propIndex, long v, bool ignoreGod = false)
        {
            // God writes are skipped for LEFT-camp roles unless ignoreGod is true.
            if ( ignoreGod == false && propIndex == (int)BattleRoleDef.eRoleProp.God && NowProps[(int)BattleRoleDef.eRoleProp.Camp] == (int)BattleRoleDef.eRoleCamp.LEFT)
            {
                return;
            }

            // Without a Role and Scene nothing is stored. Before the role is attached, values have
            // to go through SetInitValue.
            if (null == Role || null == Role.Scene)
            {
                return;
            }

            // Listeners run before NowProps is written, so they still read the old value.
            Role.DispatchEvent(BattleDef.eEvent.RoleChangeProp, Role, propIndex, v);
            Role.Scene.DispatchEvent(BattleDef.eEvent.RoleChangeProp, Role, propIndex, v);

            NowProps[propIndex] = v;
        }

        public void Set(string propName, long v)
        {
            // The string overload always uses ignoreGod false.
            Set((int)Enum.Parse(typeof(BattleRoleDef.eRoleProp), propName), v);
        }

        public long Get(BattleRoleDef.eRoleProp propName)
        {
            return this.Get((int)propName);
        }

        public long Get(int propIndex)
        {
            // God, Camp and Model are read raw, with no factor and no clamp.
            if ((propIndex == (int)BattleRoleDef.eRoleProp.God) ||
                (propIndex == (int)BattleRoleDef.eRoleProp.Camp) ||
                (propIndex == (int)BattleRoleDef.eRoleProp.Model))
            {
                return GetNoFactorProp(propIndex);
            }

            // Example: Now 200 with factor 1.5 gives 300. Any negative product becomes 0.
            return Math.Max((long)(NowProps[propIndex] * BuffFactor[propIndex]), 0);
        }

        public long Get(string propName)
        {
            return Get((int)Enum.Parse(typeof(BattleRoleDef.eRoleProp), propName));
        }

        /// <summary>
        /// Every indexer routes through Get, so the buff factor and clamp apply.
        /// </summary>
        public virtual long this[string key]
        {
            get
            {
                return Get(key);
            }
        }

        public long GetNoFactorProp(int propIndex)
        {
            return NowProps[propIndex];
        }

        public virtual long this[BattleRoleDef.eRoleProp propName]
        {
            get
            {
                return Get(propName);
            }
        }

        public virtual long this[int propIndex]
        {
            get
            {
                return Get(propIndex);
            }
        }

        /// <summary>
        /// 克隆角色数据
        /// </summary>
        /// <returns></returns>
        public BattleRoleData Clone()
        {
            // The new instance gets default factor and special-prop arrays from its constructor.
            // Only the fields assigned below are carried over, and Role is the same object.
            BattleRoleData data = new BattleRoleData();
            data.DB = this.DB;
            data.Uid = this.Uid;
            data.Sid = this.Sid;
            data.LV = this.LV;
            data.Role = this.Role;

            // Both objects' prop arrays have equal length because the constructor sizes them the
            // same way.
            for (int i = 0; i < this.InitProps.Length; i++)
            {

                data.InitProps[i] = this.InitProps[i];
                data.NowProps[i] = this.NowProps[i];
            }

            // The array is new, but its entries point at the same skill configs.
            data.Skills = new SkillBehaviorConfig[this.Skills.Length];
            for (int i = 0; i < data.Skills.Length; i++)
            {
                if (this.Skills[i] != null)
                    data.Skills[i] = this.Skills[i];
            }

            return data;
        }

        public static string parseToStr(BattleRoleData roleData)
        {
            // The result looks like Uid$Sid$p0,p1,...$id,level_id,level.
            string str = "";

            str += roleData.Uid.ToString() + "$";
            str += roleData.Sid.ToString() + "$";

            for (int i = 0; i < roleData.NowProps.Length; i++)
            {
                str += roleData.NowProps[i] + ",";
            }
            // Replaces the trailing comma with the section separator.
            str = str.Substring(0, str.Length - 1) + "$";

            for (int i = 0; i < roleData.Skills.Length; i++)
            {
                str += roleData.Skills[i].ID + "," + roleData.SkillLevels[i] + "_";
            }

            // Removes the trailing underscore.
            return str.Substring(0, str.Length - 1);
        }

        public static BattleRoleData parseToBattleRoleData(string str)
        {
            string[] sections = str.Split('$');

            BattleRoleData roleData = new BattleRoleData();
            roleData.Uid = sections[0];
            roleData.Sid = sections[1];
            roleData.DB = Config.get<BattleRoleConfig>(roleData.Sid);

            string[] propValues = sections[2].Split(',');
            for (int i = 0; i < propValues.Length; i++)
            {
                // Each current value from the string becomes both Init and Now, matched by
                // position. The order therefore has to match eRoleProp.
                roleData.SetInitValue(i, propValues[i].ToLong());
            }

            string[] skillEntries = sections[3].Split('_');
            roleData.Skills = new SkillBehaviorConfig[skillEntries.Length];

            for (int i = 0; i < skillEntries.Length; i++)
            {
                string[] skillFields = skillEntries[i].Split(',');
                // The level from the string is used only to look up the config.
                SkillBehaviorConfig skillConfig = ConfigManager.Instance.Get(ConfigManager.eConfigType.SkillBehaviorConfig, (uint)skillFields[0].ToInt(), (uint)skillFields[1].ToInt()) as SkillBehaviorConfig;
                roleData.Skills[i] = skillConfig;
            }

            return roleData;
        }

        public double GetSpecialProps(int index, bool factor=false)
        {
            if(factor)
            {
                // Negative values read as 0 in both modes.
                return Math.Max(SpecialFactor[index], 0);
            }
            else
            {
                return Math.Max(SpecialProps[index], 0);
            }
        }

        public void ModifySpecialProps(int index, double value, bool factor = false)
        {
            if (factor)
            {
                // The factor changes additively. Example: a default of 1 plus 0.2 gives 1.2.
                SpecialFactor[index] += value;
            }
            else
            {
                SpecialProps[index] += value;
            }
        }

        public void SetSpecialPropsFactor(int index, double value)
        {
            // Overwrites the factor instead of adding to it.
            SpecialFactor[index] = value;
        }
    }
}
