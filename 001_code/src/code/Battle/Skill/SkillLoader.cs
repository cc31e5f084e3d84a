/*
 * Builds ISkillData objects from skill XML nodes. LoadSkill picks a per-type loader from the
 * root's type attribute. Most loaders first run InitBattleEffectSkill to fill the shared
 * targeting, odds, delay, bullet and effect fields, then read their own children of the same 脚本参数
 * node and call the data object's Init. Referenced bullet and effect configs are fetched through
 * ConfigManager.Instance and given the shared assets set. The caller's passive flag is forwarded
 * into the level-dependent reads. After dispatch, two optional flags are applied to results that
 * are BattleEffectSkillData.
 */
using System;
using System.Collections.Generic;
using System.Security;
using Mono.Xml;

namespace BattleSystem
{
    /// <summary>
    /// 技能脚本加载器。
    /// </summary>
    public static class SkillLoader
    {
        /// <summary>
        /// Reads the singleton again on each access instead of caching it.
        /// </summary>
        static private ConfigManager manager { get { return ConfigManager.Instance; } }

        /// <summary>
        /// 加载脚本。
        /// </summary>
        /// <param name="root"></param>
        /// <returns></returns>
        public static ISkillData LoadSkill(SecurityElement root, HashSet<string> assets, bool passive)
        {
            // A type that matches no case leaves data null. The two flag loaders then do nothing,
            // because an is-test on null is false, and null is returned.
            string type = MonoXmlUtils.ReadString(root, "type");

            ISkillData data = null;
            switch (type)
            {
                case "SectorSkill":
                    data = LoadSectorSkill(root, assets, passive);
                    break;
                case "TargetSkill":
                    data = LoadTargetSkill(root, assets, passive);
                    break;
                case "RaySkill":
                    data = LoadRaySkill(root, assets, passive);
                    break;
                case "AggroSkill":
                    data = LoadAggroSkill(root, assets, passive);
                    break;
                case "DashSkill":
                    data = LoadDashSkill(root, assets, passive);
                    break;
                case "BackSkill":
                    data = LoadBackSkill(root, assets, passive);
                    break;
                case "DirectivitySkill":
                    data = LoadDirectivitySkill(root, assets, passive);
                    break;
                case "CircularSkill":
                    data = LoadCircularSkill(root, assets, passive);
                    break;
                case "DirectivityAoeSkill":
                    data = LoadDirectivityAoeSkill(root, assets, passive);
                    break;
                case "BlizzardSkill":
                    data = LoadBlizzardSkill(root, assets, passive);
                    break;
                case "BulletSkill":
                    data = LoadBulletSkill(root, assets, passive);
                    break;
                case "CheckSelfSkill":
                    data = LoadSelfSkill(root, assets, passive);
                    break;
                case "SummonSkill":
                    data = LoadSummonSkill(root, assets, passive);
                    break;
                case "MarkTargetSkill":
                    data = LoadMarkTargetSkill(root, assets, passive);
                    break;
            }

            // Runs after the per-type loader so the flags land on the finished object; both flag
            // loaders look up 脚本参数 again themselves.
            LoadIsRefreshPos(data, root);
            LoadHideOtherRole(data, root);

            return data;
        }

        /// <summary>
        /// 加载技能脚本数据。
        /// </summary>
        /// <param name="skill">技能数据。</param>
        /// <param name="root">开始加载的Tag节点。</param>
        /// <param name="assets">需要加载的资源路径缓存。</param>
        /// <param name="passive">被动技能。</param>
        private static void InitBattleEffectSkill(BattleEffectSkillData skill, SecurityElement root, HashSet<string> assets, bool passive)
        {
            // Each local holds the value used when its tag is absent: range 0, enemies, an empty
            // ignore mask, odds 1.0, max catch 0 and no delay.
            LevelVar<double> attackRange = new ConstantLevelVar<double>(0);
            BattleRoleDef.eRoleRelationType effectTo = BattleRoleDef.eRoleRelationType.Enemy;
            uint effectMask = 0;
            LevelVar<double> judgementOdds = new ConstantLevelVar<double>(1.0);
            LevelVar<uint> maxCatch = new ConstantLevelVar<uint>(uint.MinValue);
            // All bits are set by default, so 站位限定 only narrows it.
            uint posConstraintMask = uint.MaxValue;
            LevelVar<double> effectDelay = new ConstantLevelVar<double>(0);
            SecurityElement paramNode = root.SearchForChildByTag("脚本参数");
            // Without 脚本参数 the defaults still reach InitShareProps at the end.
            if (paramNode != null)
            {
                foreach (SecurityElement node in paramNode.Children)
                {
                    switch (node.Tag)
                    {
                        // The shared pass reads only the radius attribute. Loaders such as
                        // LoadSectorSkill read other attributes of this same node.
                        case "攻击范围"://需要单独处理，影响到技能中的目标判断
                            attackRange = MonoXmlUtils.ReadDoubleLevel(node, "radius", passive);
                            break;
                        case "阵营类型"://需要单独处理，影响到技能中的目标判断
                            effectTo = (BattleRoleDef.eRoleRelationType)MonoXmlUtils.ReadEnum(node, "value", typeof(BattleRoleDef.eRoleRelationType));
                            break;
                        case "无视类型"://需要单独处理，影响到技能中的目标判断
                            effectMask = MonoXmlUtils.ReadEnumMask(node, "value", typeof(BattleRoleDef.eRoleUnitType));
                            break;
                        case "判定几率":
                            judgementOdds = MonoXmlUtils.ReadDoubleLevel(node, "value", passive);
                            break;
                        case "最大捕捉":
                            maxCatch = MonoXmlUtils.ReadUintLevel(node, "value", passive);
                            break;
                        case "站位限定"://需要单独处理，影响到技能中的目标判断
                            posConstraintMask = MonoXmlUtils.ReadEnumMask(node, "value", typeof(BattleRoleDef.eRolePosType));
                            break;
                        case "子弹效果":
                            {
                                uint id; bool forcePassive, extraLevel;
                                foreach (SecurityElement n in node.Children)
                                {
                                    switch (n.Tag)
                                    {
                                        case "起效间隔":
                                            // Both 子弹效果 and 技能效果 write effectDelay, so when both
                                            // are present the one later in document order wins.
                                            effectDelay = MonoXmlUtils.ReadDoubleLevel(n, "value", passive);
                                            break;
                                        case "子弹":
                                            // A flag carried by the ID forces passive loading of
                                            // this bullet; otherwise the caller's passive flag
                                            // applies.
                                            id = MonoXmlUtils.ReadID(n, "id", out forcePassive, out extraLevel);
                                            // Bullets and effects are appended, so repeated
                                            // entries are all kept in document order.
                                            skill.Bullets.Add(manager.Get(ConfigManager.eConfigType.BulletConfig, id, assets, 0, (forcePassive ? true : passive)) as BulletConfig);
                                            break;
                                    }
                                }
                                break;
                            }
                        case "技能效果":
                            {
                                uint id; bool forcePassive, extraLevel;
                                foreach (SecurityElement n in node.Children)
                                {
                                    switch (n.Tag)
                                    {
                                        case "起效间隔":
                                            effectDelay = MonoXmlUtils.ReadDoubleLevel(n, "value", passive);
                                            break;
                                        case "效果":
                                            id = MonoXmlUtils.ReadID(n, "id", out forcePassive, out extraLevel);
                                            skill.SkillEffects.Add(manager.Get(ConfigManager.eConfigType.BattleEffectConfig, id, assets, 0, (forcePassive ? true : passive)) as BattleEffectConfig);
                                            break;
                                    }
                                }
                                break;
                            }
                    }
                }
            }
            // Runs once after the scan, so for a repeated scalar tag the last occurrence is what
            // gets stored.
            skill.InitShareProps(attackRange, effectTo, judgementOdds, maxCatch, posConstraintMask, effectDelay, effectMask);
        }

        /// <summary>
        /// 加载扇形伤害数据。
        /// </summary>
        private static ISkillData LoadSectorSkill(SecurityElement root, HashSet<string> assets, bool passive)
        {
            // 90 is the angle used when no 攻击范围 child exists.
            LevelVar<double> angle = new ConstantLevelVar<double>(90);
            SecurityElement paramNode = root.SearchForChildByTag("脚本参数");
            SectorSkillData data = new SectorSkillData();
            // The shared fields are filled first. The loop then reads angle from the same 攻击范围
            // node whose radius the shared pass already used.
            InitBattleEffectSkill(data, root, assets, passive);
            if (paramNode != null)
                foreach (SecurityElement node in paramNode.Children)
                {
                    switch (node.Tag)
                    {
                        case "攻击范围":
                            angle = MonoXmlUtils.ReadDoubleLevel(node, "angle", passive);
                            break;
                    }
                }
            data.Init(angle);
            return data;
        }

        /// <summary>
        /// 加载基于目标的伤害技能数据。
        /// </summary>
        private static ISkillData LoadTargetSkill(SecurityElement root, HashSet<string> assets, bool passive)
        {
            // Defaults when the tags are absent: aggro selection, high-to-low sorting and range 0.
            BattleRoleDef.eTargetSelectType targetSelectType = BattleRoleDef.eTargetSelectType.Aggro;
            BattleRoleDef.eSortType sortType = BattleRoleDef.eSortType.HightToLow;
            LevelVar<double> attackRange = new ConstantLevelVar<double>(0);

            TargetSkillData data = new TargetSkillData();
            SecurityElement paramNode = root.SearchForChildByTag("脚本参数");
            InitBattleEffectSkill(data, root, assets, passive);
            if (paramNode != null)
                foreach (SecurityElement node in paramNode.Children)
                {
                    switch (node.Tag)
                    {
                        case "攻击范围":
                            // This reads the value attribute into a separate range given to Init,
                            // while the shared pass reads radius from the same node.
                            attackRange = MonoXmlUtils.ReadDoubleLevel(node, "value", passive);
                            break;
                        case "判定类型":
                            targetSelectType = (BattleRoleDef.eTargetSelectType)MonoXmlUtils.ReadEnum(node, "value", typeof(BattleRoleDef.eTargetSelectType));
                            break;
                        case "排序方式":
                            sortType = (BattleRoleDef.eSortType)MonoXmlUtils.ReadEnum(node, "value", typeof(BattleRoleDef.eSortType));
                            break;
                    }
                }
            data.Init(targetSelectType, sortType, attackRange);
            return data;
        }

        /// <summary>
        /// 加载射线的伤害数据。
        /// </summary>
        private static ISkillData LoadRaySkill(SecurityElement root, HashSet<string> assets, bool passive)
        {
            LevelVar<double> range = new ConstantLevelVar<double>(0);
            // Without a 攻击范围 child, width stays 1 and distance stays 0.
            LevelVar<double> width = new ConstantLevelVar<double>(1);
            RaySkillData data = new RaySkillData();
            SecurityElement paramNode = root.SearchForChildByTag("脚本参数");
            InitBattleEffectSkill(data, root, assets, passive);
            if (paramNode != null)
                foreach (SecurityElement node in paramNode.Children)
                {
                    switch (node.Tag)
                    {
                        case "攻击范围":
                            // Distance and width come from one node, so a repeated 攻击范围 replaces
                            // both.
                            range = MonoXmlUtils.ReadDoubleLevel(node, "distance", passive);
                            width = MonoXmlUtils.ReadDoubleLevel(node, "width", passive);
                            break;
                    }
                }
            // Init takes width before range.
            data.Init(width, range);
            return data;
        }

        /// <summary>
        /// 加载诅咒的伤害数据。
        /// </summary>
        private static ISkillData LoadAggroSkill(SecurityElement root, HashSet<string> assets, bool passive)
        {
            AggroSkillData data = new AggroSkillData();
            // Only the shared fields are loaded for this type.
            InitBattleEffectSkill(data, root, assets, passive);
            return data;
        }

        /// <summary>
        /// 加载冲刺的数据。
        /// </summary>
        private static ISkillData LoadDashSkill(SecurityElement root, HashSet<string> assets, bool passive)
        {
            // Dash data skips the shared pass, so no targeting, bullet or effect entries are read
            // for it.
            LevelVar<double> distanceOffset = new ConstantLevelVar<double>(0);
            LevelVar<double> dashTime = new ConstantLevelVar<double>(0);
            DashSkillData data = new DashSkillData();
            SecurityElement paramNode = root.SearchForChildByTag("脚本参数");
            if (paramNode != null)
                foreach (SecurityElement node in paramNode.Children)
                {
                    switch (node.Tag)
                    {
                        case "冲刺距离":
                            distanceOffset = MonoXmlUtils.ReadDoubleLevel(node, "value", passive);
                            break;
                        case "冲刺时间":
                            dashTime = MonoXmlUtils.ReadDoubleLevel(node, "value", passive);
                            break;
                    }
                }
            // Both values default to 0 when their tags are missing.
            data.Init(distanceOffset, dashTime);
            return data;
        }

        /// <summary>
        /// 加载后撤的数据。
        /// </summary>
        private static ISkillData LoadBackSkill(SecurityElement root, HashSet<string> assets, bool passive)
        {
            LevelVar<double> backTime = new ConstantLevelVar<double>(0);
            // This also skips the shared pass, and only 返回时间 is read.
            DashBackSkillData data = new DashBackSkillData();
            SecurityElement paramNode = root.SearchForChildByTag("脚本参数");
            if (paramNode != null)
                foreach (SecurityElement node in paramNode.Children)
                {
                    switch (node.Tag)
                    {
                        case "返回时间":
                            backTime = MonoXmlUtils.ReadDoubleLevel(node, "value", passive);
                            break;
                    }
                }
            data.Init(backTime);
            return data;
        }


        /// <summary>
        /// 加载定向技能的数据。
        /// </summary>
        private static ISkillData LoadDirectivitySkill(SecurityElement root, HashSet<string> assets, bool passive)
        {
            DirectivitySkillData data = new DirectivitySkillData();
            // Only the shared fields are loaded for this type.
            InitBattleEffectSkill(data, root, assets, passive);
            return data;
        }

        /// <summary>
        /// 加载环形技能的数据。
        /// </summary>
        private static ISkillData LoadCircularSkill(SecurityElement root, HashSet<string> assets, bool passive)
        {
            CircularSkillData data = new CircularSkillData();
            // Only the shared fields are loaded for this type.
            InitBattleEffectSkill(data, root, assets, passive);
            return data;
        }

        /// <summary>
        /// 加载定向AOE技能的数据。
        /// </summary>
        private static ISkillData LoadDirectivityAoeSkill(SecurityElement root, HashSet<string> assets, bool passive)
        {
            // Stays true unless 是否包含目标 sets it otherwise.
            bool includeSelf = true;
            DirectivityAoeSkillData data = new DirectivityAoeSkillData();
            SecurityElement paramNode = root.SearchForChildByTag("脚本参数");
            InitBattleEffectSkill(data, root, assets, passive);
            if (paramNode != null)
                foreach (SecurityElement node in paramNode.Children)
                {
                    switch (node.Tag)
                    {
                        case "是否包含目标":
                            // A plain bool that is not level-dependent, so passive is not passed
                            // here.
                            includeSelf = MonoXmlUtils.ReadBool(node, "value");
                            break;
                    }
                }
            data.Init(includeSelf);
            return data;
        }

        /// <summary>
        /// 加载暴风雪的数据。
        /// </summary>
        private static ISkillData LoadBlizzardSkill(SecurityElement root, HashSet<string> assets, bool passive)
        {
            // All bits are set by default. This loader reads its own 站位限定 instead of going through
            // the shared pass.
            uint targetPosLimit = uint.MaxValue;
            // The enemy center is used when 技能位置 is absent.
            BattleRoleDef.eNonDirectivityFaceType skillPos = BattleRoleDef.eNonDirectivityFaceType.EnemyCenter;
            BlizzardSkillData data = new BlizzardSkillData();
            SecurityElement paramNode = root.SearchForChildByTag("脚本参数");
            bool forcePassive;
            bool extraLevel;
            if (paramNode != null)
                foreach (SecurityElement node in paramNode.Children)
                {
                    switch (node.Tag)
                    {
                        case "站位限定":
                            targetPosLimit = MonoXmlUtils.ReadEnumMask(node, "value", typeof(BattleRoleDef.eRolePosType));
                            break;
                        case "子弹效果":
                            // Every child is taken as a bullet reference, with no tag switch,
                            // unlike the shared 子弹效果 handling.
                            foreach (SecurityElement n in node.Children)
                            {
                                uint id = MonoXmlUtils.ReadID(n, "id", out forcePassive, out extraLevel);
                                data.Bullets.Add(manager.Get(ConfigManager.eConfigType.BulletConfig, id, assets, 0, forcePassive ? true : passive) as BulletConfig);
                            }
                            break;
                        case "技能位置":
                            skillPos = (BattleRoleDef.eNonDirectivityFaceType)MonoXmlUtils.ReadEnum(node, "value", typeof(BattleRoleDef.eNonDirectivityFaceType));
                            break;
                    }
                }
            data.Init(targetPosLimit, skillPos);
            return data;
        }

        /// <summary>
        /// 加载子弹类型技能的数据。
        /// </summary>
        private static ISkillData LoadBulletSkill(SecurityElement root, HashSet<string> assets, bool passive)
        {
            // Only bullets are collected, and no Init call follows.
            BulletSkillData data = new BulletSkillData();
            SecurityElement paramNode = root.SearchForChildByTag("脚本参数");
            bool forcePassive;
            bool extraLevel;
            if (paramNode != null)
                foreach (SecurityElement node in paramNode.Children)
                {
                    switch (node.Tag)
                    {
                        case "子弹效果":
                            foreach (SecurityElement n in node.Children)
                            {
                                uint id = MonoXmlUtils.ReadID(n, "id", out forcePassive, out extraLevel);
                                data.Bullets.Add(manager.Get(ConfigManager.eConfigType.BulletConfig, id, assets, 0, forcePassive ? true : passive) as BulletConfig);
                            }
                            break;
                    }
                }
            return data;
        }

        /// <summary>
        /// 加载召唤技能的数据。
        /// </summary>
        private static ISkillData LoadSummonSkill(SecurityElement root, HashSet<string> assets, bool passive)
        {
            SummonSkillData data = new SummonSkillData();

            // Unlike the other loaders, there is no null check here, so summon nodes need a 脚本参数
            // child.
            SecurityElement paramNode = root.SearchForChildByTag("脚本参数");
            foreach (SecurityElement node in paramNode.Children)
            {
                switch (node.Tag)
                {
                    case "最大存在数量":
                        // These fields are written straight onto data; no Init call follows.
                        data.MaxCount = MonoXmlUtils.ReadIntLevel(node, "value", passive);
                        break;
                    case "是否召唤者属性":
                        data.IsMasterProp = MonoXmlUtils.ReadBool(node, "value");
                        break;
                    case "召唤物":
                        {
                            // This is a jagged array with one row per child of 召唤物 and one entry
                            // per grandchild. For example, two groups holding 3 units and 1 unit
                            // give rows of length 3 and 1. A second 召唤物 tag replaces the whole
                            // array.
                            data.Summons = new SummonSkillData.SummonedUnitData[node.Children.Count][];
                            for (int i = 0; i < data.Summons.Length; i++)
                            {
                                // Children holds plain objects, so each is cast; an entry that is
                                // not a SecurityElement becomes null here.
                                SecurityElement sub = node.Children[i] as SecurityElement;
                                data.Summons[i] = new SummonSkillData.SummonedUnitData[sub.Children.Count];
                                for (int j = 0; j < data.Summons[i].Length; j++)
                                {
                                    SecurityElement unitNode = sub.Children[j] as SecurityElement;
                                    SummonSkillData.SummonedUnitData unit = new SummonSkillData.SummonedUnitData();
                                    unit.Id = MonoXmlUtils.ReadUint(unitNode, "id");
                                    unit.Count = MonoXmlUtils.ReadIntLevel(unitNode, "count", passive);
                                    unit.MasterHpRateDeath = MonoXmlUtils.ReadDoubleLevel(unitNode, "masterHpRateDeath", passive);
                                    unit.Odds = MonoXmlUtils.ReadDoubleLevel(unitNode, "odds", passive);
                                    unit.PosOffset = MonoXmlUtils.ReadVector(unitNode, "posOffset");
                                    uint id = MonoXmlUtils.ReadUint(unitNode, "effectId");
                                    // An effectId of 0 leaves effect unset. This lookup uses the
                                    // three-argument Get, without the 0 and passive arguments that
                                    // the other lookups pass.
                                    if (id != 0) unit.effect = ConfigManager.Instance.Get(ConfigManager.eConfigType.BattleEffectConfig, id, assets) as BattleEffectConfig;
                                    data.Summons[i][j] = unit;
                                }
                            }
                        }
                        break;
                }
            }

            return data;
        }

        /// <summary>
        /// 加载标记技能的数据。
        /// </summary>
        private static ISkillData LoadMarkTargetSkill(SecurityElement root, HashSet<string> assets, bool passive)
        {
            LevelVar<double> attackRange = new ConstantLevelVar<double>(0);
            MarkTargetSkillData data = new MarkTargetSkillData();
            SecurityElement paramNode = root.SearchForChildByTag("脚本参数");
            // The shared pass runs first. EffectMask is written straight onto data, while
            // attackRange waits for Init.
            InitBattleEffectSkill(data, root, assets, passive);
            if (paramNode != null)
                foreach (SecurityElement node in paramNode.Children)
                {
                    switch (node.Tag)
                    {
                        case "检查标记":
                            data.EffectMask = MonoXmlUtils.ReadIntMask(node, "value");
                            break;
                        case "攻击范围":
                            // As in LoadTargetSkill, the value attribute is read, not radius.
                            attackRange = MonoXmlUtils.ReadDoubleLevel(node, "value", passive);
                            break;
                    }
                }
            data.Init(attackRange);
            return data;
        }

        /// <summary>
        /// 加载自检查的数据。
        /// </summary>
        private static ISkillData LoadSelfSkill(SecurityElement root, HashSet<string> assets, bool passive)
        {
            SelfSkillData data = new SelfSkillData();
            // Only the shared fields are loaded for this type.
            InitBattleEffectSkill(data, root, assets, passive);
            return data;
        }
        /// <summary>
        /// 刷新站位。
        /// </summary>
        private static void LoadIsRefreshPos(ISkillData skill, SecurityElement root)
        {
            SecurityElement paramNode = root.SearchForChildByTag("脚本参数");
            // If either 脚本参数 or 刷新站位 is missing, RefreshPosMask is left untouched.
            SecurityElement refreshPosNode = paramNode == null ? null : paramNode.SearchForChildByTag("刷新站位");
            if (refreshPosNode != null)
            {
                // Skill types outside BattleEffectSkillData, and a null skill, are skipped. Only
                // the exact text "true" sets the flag; "True" or "1" give false.
                if (skill is BattleEffectSkillData)
                {
                    (skill as BattleEffectSkillData).RefreshPosMask = refreshPosNode.Attribute("value") == "true";
                }
            }
        }
        /// <summary>
        /// 隐藏其他角色。
        /// </summary>
        private static void LoadHideOtherRole(ISkillData skill, SecurityElement root)
        {
            SecurityElement paramNode = root.SearchForChildByTag("脚本参数");
            // If either 脚本参数 or 隐藏其他角色 is missing, both hide fields are left untouched.
            SecurityElement hideOtherRoleNode = paramNode == null ? null : paramNode.SearchForChildByTag("隐藏其他角色");
            if (hideOtherRoleNode != null)
            {
                // Only BattleEffectSkillData gets the flag, which is set only by the exact text
                // "true". HideTime is read from the node's time attribute whether the flag is true
                // or false.
                if (skill is BattleEffectSkillData)
                {
                    (skill as BattleEffectSkillData).HideOtherRole = hideOtherRoleNode.Attribute("value") == "true";
                    (skill as BattleEffectSkillData).HideTime = MonoXmlUtils.ReadDouble(hideOtherRoleNode, "time");
                }
            }
        }
    }
}
