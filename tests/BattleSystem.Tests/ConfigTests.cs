using System;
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
            BattleRoleConfig archer = Config.get<BattleRoleConfig>("1003");
            Assert.Equal(BattleRoleDef.eRolePosType.Far, archer.RolePosType);
            Assert.Equal(BattleRoleDef.eRoleUnitType.HeroRole, archer.RoleUnitType);
            Assert.Equal("BattleAI", archer.AI);
            Assert.Null(archer.AIArgs);
            Assert.Equal(eSceneType.GALAXY_FIGHT, Config.get<BattleSceneConfig>("17").type);
            Assert.Equal(new[] { 0.0, 12, 12, 12 }, Config.get<BattleSceneConfig>("17").birthPoint);
            Assert.Equal(new[] { 1.0, 1 }, Config.get<BattlePropAdditionalConfig>("4").camp0CDRatio[1]);
            Assert.Equal(new[] { "20", "2" }, Config.get<BattleSummonConfig>("1").Attack["Base"]);
            Assert.Null(Config.get<BattleRoleConfig>("9999"));
            Assert.True(Config.contains<BattleSceneConfig>("4"));
        }

        // BattleSkillConfig 会加载但战斗中不读取, 这些行不影响任何战斗
        [Fact]
        public void Tables_CommentsBlankLinesAndEmptyCells_BadCellNamed() {
            Config.parseExcelAndCache<BattleSkillConfig>("BattleSkillConfig", "id\tname\tnote\tcd\r\n# c\r\n\r\n7\t\tx\t1.5,2\r\n");
            Assert.Null(Config.get<BattleSkillConfig>("7").name);
            Assert.Equal(new[] { 1.5, 2 }, Config.get<BattleSkillConfig>("7").cd);
            var e = Assert.Throws<FormatException>(() => Config.parseExcelAndCache<BattleSkillConfig>("BattleSkillConfig",
                "id\tcd\n1\t1\n# x\n2\tfast\n"));
            Assert.StartsWith("BattleSkillConfig line 4 cd:", e.Message);
        }

        [Fact]
        public void Xml_RecordParsedByItsTypeWithLevelTable() {
            var config = (BattleEffectConfig)ConfigManager.Instance.Get(ConfigManager.eConfigType.BattleEffectConfig, 1017);
            Damage damage = Assert.IsType<Damage>(config.AEffect);
            Assert.Equal(1.1, damage.AtkFactor.Get(3), 6);   // #9001: List 1 + (lv-1)*0.05
            Assert.Equal(20, damage.FixDamage.Get(3));
            Assert.Null(ConfigManager.Instance.Get(ConfigManager.eConfigType.BattleEffectConfig, 999999));
            Assert.Throws<ConfigManager.BattleConfigException>(() =>
                ConfigManager.Instance.Get(ConfigManager.eConfigType.BattleEffectConfig, 999999, null, 0, false, true));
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
