/*
 * Runs whole battles from sample battle strings and checks the outcome and that a replay gives the
 * same log. Further tests check that guard units are left out of target queries, how pack
 * attributes add to role props, and how buff factors scale role prop reads.
 */
using System.Linq;
using Xunit;

namespace BattleSystem.Tests {
    using eRoleProp = BattleRoleDef.eRoleProp;

    public class BattleTests {
        static (BattleScene scene, string log) Play(string battle) {
            WebScene.InitBattleSystem();
            BattleScene scene = Battle.createBattleScene(battle, true, null);
            scene.BattleRecordEnable = true;
            scene.Init();
            // Steps at 1/30 s until a camp is defeated, capped at 65535 frames (about 2184
            // simulated seconds), so a battle that never ends still returns.
            for (int i = 0; i < ushort.MaxValue && scene.GameOverDefeatCamp == -1; i++)
                scene.Update(1 / 30.0);
            return (scene, scene.GetBattleLog(false));
        }

        [Fact]
        public void SceneFromBattleString_RunsToGameOver_SameInputSameLog() {
            string battle = SampleBattle.Lines("PVP")[0];
            var (scene, log) = Play(battle);

            Assert.Equal(1, scene.GameOverDefeatCamp);   // 较弱的阵营 B 战败
            Assert.Contains(scene.EnemyRoles[0][0], r => r[eRoleProp.Hp] < r[eRoleProp.MaxHp]);
            Assert.Contains(scene.MyRoles[0][0], r => r[eRoleProp.Hp] < r[eRoleProp.MaxHp]);
            Assert.NotEmpty(log);
            // A second run of the same string must give an identical log, so nothing in a run may
            // vary between identical inputs.
            Assert.Equal(log, Play(battle).log);
        }

        [Fact]
        public void Queries_LeaveOutGuardUnits() {
            WebScene.InitBattleSystem();
            BattleScene scene = Battle.createBattleScene(SampleBattle.Lines("Hulao_SceneSkill")[0], true, null);
            scene.Init();
            // 虎牢关 1000001: 站位为卫 (Gurad), 标记 2
            BattleRole enemy = scene.RolesDic[1].Values.First();
            Assert.DoesNotContain(enemy.GetInteractiveAvatars(BattleRoleDef.eRoleRelationType.Enemy, null, 0, true, 2), r => r.Data.Sid == "1000001");
        }

        [Fact]
        public void PackAttributes_AddFlatThenPercent_MaxHpRaisesHp() {
            WebScene.InitBattleSystem();
            ErlArray pack = Battle.BattleDataStrToErlArr(SampleBattle.Lines("PVP")[0]);
            // Replaces the attribute list of the role at this path with one flat Attack entry and
            // two percent MaxHp entries.
            ErlArray role = (ErlArray)((ErlArray)((ErlArray)pack.Value[1]).Value[1]).Value[0];
            role.Value[1] = new ErlArray(new ErlArray(new ErlString("Attack"), new ErlString("50")),
                new ErlArray(new ErlString("%MaxHp"), new ErlString("10")), new ErlArray(new ErlString("%MaxHp"), new ErlString("5")));

            BattleRoleData data = Battle.createBattleScene(pack).MyRoles[0][0].First(d => d.Sid == "1001");
            Assert.Equal(350, data.GetInitValue(eRoleProp.Attack));
            // The percent entries add up to 15 percent, so 6900 is a base of 6000 times 1.15; Hp
            // follows MaxHp.
            Assert.Equal(6900, data.GetInitValue(eRoleProp.MaxHp));
            Assert.Equal(6900, data.GetInitValue(eRoleProp.Hp));
        }

        [Fact]
        public void RoleProps_ReadThroughBuffFactor_NeverBelowZero_GodUnfactored() {
            BattleRoleData data = new BattleRoleData();
            data.SetInitValue((int)eRoleProp.Attack, 200);
            data.BuffFactor[(int)eRoleProp.Attack] = 1.5;
            // Reads multiply the initial value by BuffFactor: 200 × 1.5 = 300, a negative factor
            // clamps the result to 0, and God ignores the factor.
            Assert.Equal(300, data[eRoleProp.Attack]);
            data.BuffFactor[(int)eRoleProp.Attack] = -1;
            Assert.Equal(0, data[eRoleProp.Attack]);
            data.SetInitValue((int)eRoleProp.God, 3);
            data.BuffFactor[(int)eRoleProp.God] = 2;
            Assert.Equal(3, data[eRoleProp.God]);
        }
    }
}
