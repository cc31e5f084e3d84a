/*
 * Checks that the battle-data string codec is lossless. A string parsed by BattleDataStrToErlArr
 * and written back by BattleDataErlArrToStr must equal the input, both for a full two-side record
 * and for a hand-built Erlang array.
 */
using Xunit;

namespace BattleSystem.Tests {
    public class FoundationTests {

        // 战斗数据字符串 (CONFIG.md 3.2 的格式): B 方有觉醒角色, A 方士气为多值
        const string Data = "1&100&1001,10,0,7,5000,0~~10011,1`10012,1`10013,1,2`10014,1|1002,10,0,7,4000,0~~10021,1`10022,1&&30,40&1001,1002"
            + "&200&2001,10,0,7,5000,0~~20011,1`20012,1&2002,9,0,7,4000,0~~20021,1`20022,1&0&2001&0";

        [Fact]
        public void BattleDataString_RoundTrip() {
            // Whole strings are compared, so any separator that either direction drops or adds
            // fails the test.
            Assert.Equal(Data, Battle.BattleDataErlArrToStr(Battle.BattleDataStrToErlArr(Data)));
            // 只有一个技能的角色: 技能前不加分隔符
            string single = Data.Replace("~~20021,1`20022,1", "~~20021,1");
            // The replaced substring occurs only in role 2002 of side B, so only that role is
            // narrowed to one skill.
            Assert.Equal(single, Battle.BattleDataErlArrToStr(Battle.BattleDataStrToErlArr(single)));
        }

        [Fact]
        public void FuseSkillList_WrittenAfterSkills_AndStableThroughString() {
            // The role's third element holds a skill pair followed by an ErlList (3, 20001). The
            // expected text shows the list written as one more backtick-separated entry after the
            // skills.
            ErlArray role = new ErlArray(new ErlArray(new ErlInt(1001), new ErlInt(10)), new ErlArray(),
                new ErlArray(new ErlArray(new ErlInt(10011), new ErlInt(1)), new ErlList(new ErlArray(new ErlInt(3), new ErlInt(20001)))));
            // Both sides reuse the same role array, and each side carries an empty array, "0" and
            // "[]" after it.
            ErlArray pack = new ErlArray(new ErlString("1"),
                new ErlArray(new ErlString("100"), new ErlArray(role), new ErlArray(), new ErlString("0"), new ErlString("[]")),
                new ErlArray(new ErlString("200"), new ErlArray(role), new ErlArray(), new ErlString("0"), new ErlString("[]")),
                new ErlString("0"));

            string log = Battle.BattleDataErlArrToStr(pack);
            // Each empty array becomes an empty field, which gives the "&&" between the role and
            // "0".
            Assert.Equal("1&100&1001,10~~10011,1`3,20001&&0&[]&200&1001,10~~10011,1`3,20001&&0&[]&0", log);
            // The text must come back unchanged from parse-then-write, whatever form the parsed
            // entry takes.
            Assert.Equal(log, Battle.BattleDataErlArrToStr(Battle.BattleDataStrToErlArr(log)));
        }
    }
}
