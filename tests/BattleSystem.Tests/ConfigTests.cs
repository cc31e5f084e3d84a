using System;
using System.Security;
using Mono.Xml;
using Xunit;

namespace BattleSystem.Tests {
    public class ConfigTests {

        [Fact]
        public void Tables_ParsedIntoRows_LookedUpById() {
            Config.parseExcelAndCache<BattleRoleConfig>("BattleRoleConfig",
                "id\tname\tnote\tTypes\tAIArgs\tPosOffset\tIsLookEnemy\tCollisionSquared\r\n"
                + "# 注释行\r\n"
                + "1001\t吕布\tx\t1,1,3,2,1,1\tTargetFlag:1;Dis:2.5\t0,1.5\t1\t\r\n"
                + "\r\n"
                + "1002\t貂蝉\t\t2,1,1,3,2,4\t\t\tfalse\t0.5\r\n");
            Config.parseExcelAndCache<BattleSceneConfig>("BattleSceneConfig",
                "id\ttype\ttime\tbirthPoint\n1\t4\t90\t-3,3\n2\tGuardAthena\t60\t0\n");

            BattleRoleConfig lvbu = Config.get<BattleRoleConfig>("1001");
            Assert.Equal("吕布", lvbu.name);
            Assert.Equal(BattleRoleDef.eRoleUnitType.BOSS, lvbu.RoleUnitType);
            Assert.Equal(BattleRoleDef.eRolePosType.Middle, lvbu.RolePosType);
            Assert.Equal("2.5", lvbu.AIArgs["Dis"]);
            Assert.Equal(new[] { 0, 1.5 }, lvbu.PosOffset);
            Assert.True(lvbu.IsLookEnemy);
            Assert.Equal(1.21f, lvbu.CollisionSquared);
            BattleRoleConfig diaochan = Config.get<BattleRoleConfig>("1002");
            Assert.Equal(BattleRoleDef.eRoleSexType.Girl, diaochan.RoleSexType);
            Assert.Null(diaochan.AIArgs);
            Assert.Equal(0.5, diaochan.CollisionSquared);
            Assert.Null(Config.get<BattleRoleConfig>("9999"));
            Assert.True(Config.contains<BattleRoleConfig>("1002"));

            Assert.Equal(eSceneType.PVP, Config.get<BattleSceneConfig>("1").type);
            Assert.Equal(new[] { -3.0, 3 }, Config.get<BattleSceneConfig>("1").birthPoint);
            Assert.Equal(eSceneType.GuardAthena, Config.get<BattleSceneConfig>("2").type);
            Assert.True(Config.contains<BattleSceneConfig>());
        }

        [Fact]
        public void Tables_NestedArraysAndDictionariesOfArrays() {
            Config.parseExcelAndCache<BattlePropAdditionalConfig>("BattlePropAdditionalConfig", "id\tcamp0CDRatio\n7\t1,1;0.5,2\n");
            Config.parseExcelAndCache<BattleSummonConfig>("BattleSummonConfig", "id\tMaxHp\n7\tBase:100,10;Attack:0.5,0\n");
            Config.parseExcelAndCache<SkillConditionConfig>("SkillConditionConfig", "id\tskillConditions\n7\t1,50%\n");

            double[][] cd = Config.get<BattlePropAdditionalConfig>("7").camp0CDRatio;
            Assert.Equal(new[] { 0.5, 2 }, cd[1]);
            var maxHp = Config.get<BattleSummonConfig>("7").MaxHp;
            Assert.Equal(new[] { "Base", "Attack" }, maxHp.Keys);
            Assert.Equal(new[] { "0.5", "0" }, maxHp["Attack"]);
            Assert.Equal(new[] { new[] { "1", "50%" } }, Config.get<SkillConditionConfig>("7").skillConditions);
        }

        [Fact]
        public void Tables_BadCell_NamesTableLineAndField() {
            var e = Assert.Throws<FormatException>(() => Config.parseExcelAndCache<BattleSceneConfig>("BattleSceneConfig",
                "id\ttime\n1\t90\n# x\n2\tninety\n"));
            Assert.StartsWith("BattleSceneConfig line 4 time:", e.Message);
        }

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

            Assert.Equal(2, records.Length);
            Assert.Equal("1001", records[0].Attribute("id"));
            Assert.Equal("A & B <1>", records[0].SearchForChildByTag("效果名").ReadString("value"));
            SecurityElement p = records[0].SearchForChildByTag("脚本参数");
            Assert.Null(p.SearchForChildByTag("站位限定").Children);
            Assert.Equal((uint)BattleRoleDef.eRolePosType.Near | (uint)BattleRoleDef.eRolePosType.Far,
                p.SearchForChildByTag("站位限定").ReadEnumMask("value", typeof(BattleRoleDef.eRolePosType)));
            Assert.Equal(5u, p.SearchForChildByTag("类型标记").ReadIntMask("value"));
            bool passive, extra;
            Assert.Equal(2001u, p.SearchForChildByTag("子弹").ReadID("id", out passive, out extra));
            Assert.True(passive);
            Assert.False(extra);
            Vector2f range = p.SearchForChildByTag("范围").ReadVector("value");
            Assert.Equal(1.5, range.x);
            Assert.Equal(-2, range.y);
            Assert.Equal(new[] { 0.5, 1 }, p.SearchForChildByTag("范围").ReadArray<double>("odds"));
            Assert.True(p.SearchForChildByTag("是否回怒").ReadBool("value"));
            Assert.Equal((int)BattleRoleDef.eRoleRelationType.Allies,
                p.SearchForChildByTag("阵营类型").ReadEnum("value", typeof(BattleRoleDef.eRoleRelationType)));
            SecurityElement fixHeal = (SecurityElement)records[1].SearchForChildByTag("脚本参数").Children[0];
            Assert.Equal(35.5, fixHeal.ReadDoubleLevel("value", false).Get(3));
        }

        [Fact]
        public void Xml_MissingAttributes_GiveUnsetValues() {
            SecurityElement e = MonoXmlUtils.ParseRecords("<root><a/></root>")[0];
            bool passive, extra;

            Assert.Same(LevelVar<double>.ZERO, e.ReadDoubleLevel("value", false));
            Assert.Equal(0u, e.ReadEnumMask("value", typeof(BattleRoleDef.eRolePosType)));
            Assert.Equal(0u, e.ReadID("id", out passive, out extra));
            Assert.Empty(e.ReadArray<double>("value"));
            Assert.Null(e.ReadString("value"));
        }

        [Fact]
        public void LevelValues_ReferToConfigLevelRecords() {
            if (!ConfigManager.Instance.CheckIsRegists(ConfigManager.eConfigType.SkillLevelConfig))
                ConfigManager.Instance.RegistConfig(ConfigManager.eConfigType.SkillLevelConfig, typeof(SkillLevelConfig));
            ConfigManager.Instance.AddConfigSource_mono(ConfigManager.eConfigType.SkillLevelConfig, "<root>"
                + "<等级 id=\"99001\" type=\"List\"><脚本参数><初始值 value=\"100\"/><成长值 value=\"10\"/></脚本参数></等级>"
                + "<等级 id=\"99002\" type=\"Array\"><脚本参数><值 value=\"1.5\"/><值 value=\"2.5\"/><值 value=\"4\"/></脚本参数></等级>"
                + "</root>");
            SecurityElement e = MonoXmlUtils.ParseRecords("<root><x list=\"#99001\" array=\"#99002\"/></root>")[0];

            LevelVar<double> list = e.ReadDoubleLevel("list", false);
            Assert.Equal(120, list.Get(3, 1));
            Assert.Equal(100, list.Get(0));
            Assert.Equal(110, e.ReadDoubleLevel("list", true).Get(5, 2));
            LevelVar<int> array = e.ReadIntLevel("array", false);
            Assert.Equal(2, array.Get(2));
            Assert.Equal(4, array.Get(9));
            SecurityElement unknown = MonoXmlUtils.ParseRecords("<root><x v=\"#99999\"/></root>")[0];
            Assert.Throws<ConfigManager.BattleConfigException>(() => unknown.ReadDoubleLevel("v", false));
        }

        [Fact]
        public void LevelVar_AddOverridesWhenConfigured_UnsetStaysZero_CopiesAreIndependent() {
            LevelVar<double> range = new ConstantLevelVar<double>(6).Add(new ConstantLevelVar<double>(1.5));
            Assert.Equal(1.5, range.Get(1));
            Assert.Equal(6, new ConstantLevelVar<double>(6).Add(new ConstantLevelVar<double>(0)).Get(1));
            Assert.Same(LevelVar<double>.ZERO, LevelVar<double>.ZERO.Add(null));
            Assert.Same(LevelVar<double>.ZERO, MonoXmlUtils.GetSameNewObjLevelVar(LevelVar<double>.ZERO));

            LevelVar<double> config = new ConstantLevelVar<double>(2);
            LevelVar<double> instance = LevelVar<double>.ZERO.Add(config);
            instance.SumFactor = 1.5;
            Assert.Equal(3, instance.Get(1));
            Assert.Equal(2, config.Get(1));
            LevelVar<double> copy = MonoXmlUtils.GetSameNewObjLevelVar(config);
            copy.SumFactor = 0.5;
            Assert.Equal(1, copy.Get(1));
            Assert.Equal(2, config.Get(1));
            LevelVar<int> count = new ConstantLevelVar<int>(5).Add(null);
            count.SumFactor = 0.5;
            Assert.Equal(2, count.Get(1));
        }
    }
}
