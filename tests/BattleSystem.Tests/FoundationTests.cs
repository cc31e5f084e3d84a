using System.Reflection;
using Xunit;

namespace BattleSystem.Tests {
    public class FoundationTests {

        // 战斗数据字符串 (CONFIG.md 3.2 的格式): B 方有觉醒角色, A 方士气为多值
        const string Data = "1&100&1001,10,0,7,5000,0~~10011,1`10012,1`10013,1,2`10014,1|1002,10,0,7,4000,0~~10021,1`10022,1&&30,40&1001,1002"
            + "&200&2001,10,0,7,5000,0~~20011,1`20012,1&2002,9,0,7,4000,0~~20021,1`20022,1&0&2001&0";

        [Fact]
        public void BattleDataString_RoundTrip() {
            Assert.Equal(Data, Battle.BattleDataErlArrToStr(Battle.BattleDataStrToErlArr(Data)));
        }

        [Fact]
        public void FuseSkillList_WrittenAfterSkills_AndStableThroughString() {
            ErlArray role = new ErlArray(new ErlArray(new ErlInt(1001), new ErlInt(10)), new ErlArray(),
                new ErlArray(new ErlArray(new ErlInt(10011), new ErlInt(1)), new ErlList(new ErlArray(new ErlInt(3), new ErlInt(20001)))));
            ErlArray pack = new ErlArray(new ErlString("1"),
                new ErlArray(new ErlString("100"), new ErlArray(role), new ErlArray(), new ErlString("0"), new ErlString("[]")),
                new ErlArray(new ErlString("200"), new ErlArray(role), new ErlArray(), new ErlString("0"), new ErlString("[]")),
                new ErlString("0"));

            string log = Battle.BattleDataErlArrToStr(pack);
            Assert.Equal("1&100&1001,10~~10011,1`3,20001&&0&[]&200&1001,10~~10011,1`3,20001&&0&[]&0", log);
            Assert.Equal(log, Battle.BattleDataErlArrToStr(Battle.BattleDataStrToErlArr(log)));
        }

        static ByteBuffer CmdBuffer(int frame, BattleDef.eBattleCmdBody body, string uid, string args) {
            ByteBuffer b = new ByteBuffer();
            b.writeShort(1);
            b.writeInt(frame);
            b.writeInt((int)BattleDef.eBattleCmdHead.Role);
            b.writeInt((int)body);
            b.writeString(uid);
            b.writeString(args);
            return b;
        }

        // WebScene.getCmds(bool isSafeMode, ByteBuffer, string[] uids, string uidStr, out bool isIllegal)
        static BattleDef.BattleCmdRecordData[] GetCmds(bool safe, ByteBuffer buffer, out bool illegal) {
            MethodInfo m = typeof(WebScene).GetMethod("getCmds", BindingFlags.NonPublic | BindingFlags.Static, null,
                new[] { typeof(bool), typeof(ByteBuffer), typeof(string[]), typeof(string), typeof(bool).MakeByRefType() }, null);
            object[] args = { safe, buffer, new string[0], "", false };
            var res = (BattleDef.BattleCmdRecordData[])m.Invoke(null, args);
            illegal = (bool)args[4];
            return res;
        }

        [Fact]
        public void CommandBuffer_ReadByGetCmds() {
            bool illegal;
            var cmds = GetCmds(true, CmdBuffer(90, BattleDef.eBattleCmdBody.RoleSkillUse, "UID1001_000_0", "0,2"), out illegal);

            Assert.False(illegal);
            Assert.Single(cmds);
            Assert.Equal(90, cmds[0].ExecuteFrame);
            Assert.Equal(BattleDef.eBattleCmdHead.Role, cmds[0].CmdData.CmdHead);
            Assert.Equal(BattleDef.eBattleCmdBody.RoleSkillUse, cmds[0].CmdData.CmdBody);
            Assert.Equal("UID1001_000_0", cmds[0].CmdData.RoleUid);
            Assert.Equal("0,2", cmds[0].CmdData.Args);
        }

        [Fact]
        public void CommandBuffer_CheatInSafeMode_IsIllegal() {
            bool illegal;
            Assert.Null(GetCmds(true, CmdBuffer(3, BattleDef.eBattleCmdBody.KillEmemy, "", ""), out illegal));
            Assert.True(illegal);
        }

        [Fact]
        public void RandomEx_SameSeed_SameSequence() {
            RandomEx a = new RandomEx(12345), b = new RandomEx(12345);
            for (int i = 0; i < 100; i++) {
                Assert.Equal(a.NextDouble(), b.NextDouble());
                int n = a.NextInt(1, 101);
                Assert.Equal(n, b.NextInt(1, 101));
                Assert.InRange(n, 1, 100);
            }
        }
    }
}
