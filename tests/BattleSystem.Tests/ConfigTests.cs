/*
 * Checks config loading: tab-separated tables read through Config, XML records read through
 * ConfigManager and the MonoXmlUtils readers, skill, bullet and summon configs built from records,
 * and LevelVar arithmetic. The constructor runs WebScene.InitBattleSystem, and xUnit makes a new
 * instance for each test, so every test starts after it. Some tests parse inline XML or table text
 * instead of loaded data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security;
using Mono.Xml;
using Xunit;

namespace BattleSystem.Tests {
    public class ConfigTests {

        public ConfigTests() {
            WebScene.InitBattleSystem();
        }

        [Fact]
        public void Tables_ShippedRowsParsedAndLookedUpById() {
            // Rows are looked up by their id as a string.
            BattleRoleConfig archer = Config.get<BattleRoleConfig>("1003");
            Assert.Equal(BattleRoleDef.eRolePosType.Far, archer.RolePosType);
            Assert.Equal(BattleRoleDef.eRoleUnitType.HeroRole, archer.RoleUnitType);
            Assert.Equal("BattleAI", archer.AI);
            Assert.Null(archer.AIArgs);
            Assert.Equal(eSceneType.GALAXY_FIGHT, Config.get<BattleSceneConfig>("17").type);
            Assert.Equal(new[] { 0.0, 12, 12, 12 }, Config.get<BattleSceneConfig>("17").birthPoint);
            Assert.Equal(new[] { 1.0, 1 }, Config.get<BattlePropAdditionalConfig>("4").camp0CDRatio[1]);
            Assert.Equal(new[] { "20", "2" }, Config.get<BattleSummonConfig>("1").Attack["Base"]);
            // An id with no row gives null rather than throwing.
            Assert.Null(Config.get<BattleRoleConfig>("9999"));
            Assert.True(Config.contains<BattleSceneConfig>("4"));
        }

        // BattleSkillConfig 会加载但战斗中不读取, 这些行不影响任何战斗
        [Fact]
        public void Tables_CommentsBlankLinesAndEmptyCells_BadCellNamed() {
            // The header row names the columns. The # line and the blank line are skipped, the
            // empty name cell stays null, and 1.5,2 splits into a double array.
            Config.parseExcelAndCache<BattleSkillConfig>("BattleSkillConfig", "id\tname\tnote\tcd\r\n# c\r\n\r\n7\t\tx\t1.5,2\r\n");
            Assert.Null(Config.get<BattleSkillConfig>("7").name);
            Assert.Equal(new[] { 1.5, 2 }, Config.get<BattleSkillConfig>("7").cd);
            var e = Assert.Throws<FormatException>(() => Config.parseExcelAndCache<BattleSkillConfig>("BattleSkillConfig",
                "id\tcd\n1\t1\n# x\n2\tfast\n"));
            Assert.StartsWith("BattleSkillConfig line 4 cd:", e.Message);
        }

        [Fact]
        public void Xml_RecordParsedByItsTypeWithLevelTable() {
            // Records are fetched by config type and numeric id, and each record's type decides
            // its SubConfig class.
            var config = (BattleEffectConfig)ConfigManager.Instance.Get(ConfigManager.eConfigType.BattleEffectConfig, 1017);
            Damage damage = Assert.IsType<Damage>(config.SubConfig);
            Assert.Equal(1.1, damage.AtkFactor.Get(3), 6);   // #9001: List 1 + (lv-1)*0.05
            Assert.Equal(20, damage.FixDamage.Get(3));
            // An unknown id gives null, unless the last flag is set, which makes it throw
            // BattleConfigException instead.
            Assert.Null(ConfigManager.Instance.Get(ConfigManager.eConfigType.BattleEffectConfig, 999999));
            Assert.Throws<ConfigManager.BattleConfigException>(() =>
                ConfigManager.Instance.Get(ConfigManager.eConfigType.BattleEffectConfig, 999999, null, 0, false, true));
        }

        /// <summary>
        /// Covers a comment node, escaped entities, | masks, an id with a P suffix, a two-number
        /// vector and an array attribute.
        /// </summary>
        const string Records = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<root>\n"
            + "  <!-- 注释 -->\n"
            + "  <效果 id=\"1001\" type=\"DamageEffect\">\n"
            + "    <效果名 value=\"A &amp; B &lt;1&gt;\"/>\n"
            + "    <脚本参数><站位限定 value=\"Near|Far\"/><类型标记 value=\"1|4\"/><子弹 id=\"2001P\"/>"
            + "<范围 value=\"1.5,-2\" odds=\"0.5,1\"/><是否回怒 value=\"true\"/><阵营类型 value=\"Allies\"/></脚本参数>\n"
            + "  </效果>\n"
            + "  <效果 id=\"1002\" type=\"HealEffect\"><脚本参数><固定治疗 value=\"35.5\"/></脚本参数></效果>\n"
            + "</root>";

        [Fact]
        public void Xml_RecordsReadWithReaders() {
            SecurityElement[] records = MonoXmlUtils.ParseRecords(Records);

            // The comment node is not a record, so two elements come back.
            Assert.Equal(2, records.Length);
            Assert.Equal("1001", records[0].Attribute("id"));
            // Entities are decoded when read.
            Assert.Equal("A & B <1>", records[0].SearchForChildByTag("效果名").ReadString("value"));
            SecurityElement p = records[0].SearchForChildByTag("脚本参数");
            // An element without child elements has null Children, not an empty list.
            Assert.Null(p.SearchForChildByTag("站位限定").Children);
            Assert.Equal((uint)BattleRoleDef.eRolePosType.Near | (uint)BattleRoleDef.eRolePosType.Far,
                p.SearchForChildByTag("站位限定").ReadEnumMask("value", typeof(BattleRoleDef.eRolePosType)));
            // 1|4 ORs to 5.
            Assert.Equal(5u, p.SearchForChildByTag("类型标记").ReadIntMask("value"));
            bool passive, extra;
            // The P suffix is stripped and reported through the passive flag; extra stays false.
            Assert.Equal(2001u, p.SearchForChildByTag("子弹").ReadID("id", out passive, out extra));
            Assert.True(passive);
            Assert.False(extra);
            // 1.5,-2 gives x 1.5 and y -2.
            Vector2f range = p.SearchForChildByTag("范围").ReadVector("value");
            Assert.Equal(1.5, range.x);
            Assert.Equal(-2, range.y);
            Assert.Equal(new[] { 0.5, 1 }, p.SearchForChildByTag("范围").ReadArray<double>("odds"));
            Assert.True(p.SearchForChildByTag("是否回怒").ReadBool("value"));
            Assert.Equal((int)BattleRoleDef.eRoleRelationType.Allies,
                p.SearchForChildByTag("阵营类型").ReadEnum("value", typeof(BattleRoleDef.eRoleRelationType)));
            SecurityElement fixHeal = (SecurityElement)records[1].SearchForChildByTag("脚本参数").Children[0];
            // Read as a level value, 35.5 comes back here at level 3.
            Assert.Equal(35.5, fixHeal.ReadDoubleLevel("value", false).Get(3));
        }

        [Fact]
        public void Xml_MissingAttributes_GiveUnsetValues() {
            SecurityElement e = MonoXmlUtils.ParseRecords("<root><a/></root>")[0];
            bool passive, extra;

            // A missing attribute gives the shared ZERO instance itself, and the other readers
            // give 0, an empty array or null.
            Assert.Same(LevelVar<double>.ZERO, e.ReadDoubleLevel("value", false));
            Assert.Equal(0u, e.ReadEnumMask("value", typeof(BattleRoleDef.eRolePosType)));
            Assert.Equal(0u, e.ReadID("id", out passive, out extra));
            Assert.Empty(e.ReadArray<double>("value"));
            Assert.Null(e.ReadString("value"));
        }

        // 技能时间下没有 type 的子节点不是技能; 没有子节点的 动画名/特效名/发动方式, 没有 脚本参数 的技能和回旋镖子弹都按默认值加载
        [Fact]
        public void Xml_SkillAndBulletRecords_WithoutOptionalParts_Load() {
            string[] types = { "CheckSelfSkill", "SectorSkill", "TargetSkill", "RaySkill", "DashSkill", "BackSkill", "DirectivityAoeSkill", "BlizzardSkill", "BulletSkill", "MarkTargetSkill" };
            SecurityElement[] records = MonoXmlUtils.ParseRecords("<root><技能 id=\"9901\" type=\"SkillConfigBehavior\"><动画名/><特效名/>"
                + "<发动方式 value=\"无目标\"/><技能时间 value=\"1\"><技能 time=\"0\"/>" + string.Concat(types.Select(t => "<技能 type=\"" + t + "\" time=\"0.2\"/>"))
                + "<技能 time=\"0.5\"/></技能时间></技能><技能 id=\"9903\" type=\"SkillConfigBehavior\"><发动方式 value=\"指向性\"/></技能></root>");
            var skill = new SkillBehaviorConfig(9901u);
            skill.FromScript_mono(records[0], false);
            var behavior = (SkillConfigBehavior)skill.CreateInstance(1, 0, 0, null);
            // The ten typed children all sit at 0.2 and yield one awake time; the untyped ones at
            // 0 and 0.5 add none.
            Assert.Equal(new List<double> { 0.2 }, behavior.AwakeTimes);
            // 发动方式 无目标 leaves IsDirectivity false, while 指向性 sets it.
            Assert.False(skill.IsDirectivity);
            var directed = new SkillBehaviorConfig(9903u);
            directed.FromScript_mono(records[1], false);
            Assert.True(directed.IsDirectivity);

            var bullet = new BulletConfig(9902u);
            bullet.FromScript_mono(MonoXmlUtils.ParseRecords("<root><子弹 id=\"9902\" type=\"BoomerangBullet\"><子弹速度 value=\"14\"/></子弹></root>")[0], false);
            // A bullet record with only its speed still builds the BoomerangBullet its type names.
            Assert.IsType<BoomerangBullet>(bullet.CreateInstance(1, 0, 0, null));
        }

        // 调用方 (BattleScene.createSkill) 按 等级, 被动等级, 外功等级 的顺序传入
        [Fact]
        public void PassiveSkill_GetsPassiveAndExtraLevelsInCallOrder() {
            var config = (SkillBehaviorConfig)ConfigManager.Instance.Get(ConfigManager.eConfigType.SkillBehaviorConfig, 104);
            // The second and third arguments, 0 and 3, become PassiveLevel and ExtraEffectLevel;
            // the level 5 goes into neither of them.
            var passive = Assert.IsType<PassiveBehavior>(config.CreateInstance(5, 0, 3, null));
            Assert.Equal(0u, passive.PassiveLevel);
            Assert.Equal(3u, passive.ExtraEffectLevel);
        }

        // 201 有 ex=1 的变体: 占下一格, 之后配置的技能依次排在其后
        [Fact]
        public void Summon_SkillWithVariant_NextConfiguredSkillStillLoaded() {
            // A scene is built to supply a master role for the summon.
            BattleScene scene = Battle.createBattleScene(SampleBattle.Lines("PVP")[0], true, null);
            scene.Init();
            BattleRole master = scene.RolesDic[0].Values.First();
            var db = new BattleSummonConfig { id = "99", roleId = "9001", lifeTime = new double[] { 20, 1 }, skills = new[] { "201", "202" } };
            // Every Dictionary<string, string[]> field of the config gets an empty dictionary, so
            // none of them is null when the unit is created.
            foreach (FieldInfo field in typeof(BattleSummonConfig).GetFields())
                if (field.FieldType == typeof(Dictionary<string, string[]>))
                    field.SetValue(db, new Dictionary<string, string[]>());

            var unit = BattleSummonedUnit.create(new Dictionary<string, long>(), master, db, new SummonSkill(1, 0, 0, new SummonSkillData()), master.Pos, "0");
            // Null slots are filtered out, so the list holds just the loaded skills: 201, its
            // variant with the same id, then 202.
            Assert.Equal(new uint[] { 201, 201, 202 }, unit.Data.Skills.Where(s => s != null).Select(s => s.ID));
        }

        [Fact]
        public void LevelVar_AddOverridesWhenConfigured_UnsetStaysZero_CopiesAreIndependent() {
            // Adding a configured value replaces the base: 6 with 1.5 gives 1.5, while adding 0
            // keeps 6.
            LevelVar<double> range = new ConstantLevelVar<double>(6).Add(new ConstantLevelVar<double>(1.5));
            Assert.Equal(1.5, range.Get(1));
            Assert.Equal(6, new ConstantLevelVar<double>(6).Add(new ConstantLevelVar<double>(0)).Get(1));
            // ZERO is shared: adding null to it and copying it both give back the same instance.
            Assert.Same(LevelVar<double>.ZERO, LevelVar<double>.ZERO.Add(null));
            Assert.Same(LevelVar<double>.ZERO, MonoXmlUtils.GetSameNewObjLevelVar(LevelVar<double>.ZERO));

            LevelVar<double> config = new ConstantLevelVar<double>(2);
            // Add on ZERO returns a new object, so the SumFactor of 1.5 gives 3 while config still
            // gives 2.
            LevelVar<double> instance = LevelVar<double>.ZERO.Add(config);
            instance.SumFactor = 1.5;
            Assert.Equal(3, instance.Get(1));
            Assert.Equal(2, config.Get(1));
            // A copy is separate too: its factor of 0.5 gives 1, and config keeps 2.
            LevelVar<double> copy = MonoXmlUtils.GetSameNewObjLevelVar(config);
            copy.SumFactor = 0.5;
            Assert.Equal(1, copy.Get(1));
            Assert.Equal(2, config.Get(1));
            LevelVar<int> count = new ConstantLevelVar<int>(5).Add(null);
            count.SumFactor = 0.5;
            // For int, the scaled 2.5 comes out as 2.
            Assert.Equal(2, count.Get(1));
        }
    }
}
