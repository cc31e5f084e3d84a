/*
 * Command-line runner that replays a battle file through WebScene. Main validates the arguments
 * and maps outcomes to exit codes. Check drops blank lines and takes the first remaining line as
 * battle data. It joins the other lines with '|' into one command string, serializes the parsed
 * commands into a ByteBuffer, and packs everything into the ErlKVMessage the scene reads.
 */
using BattleSystem;
using System;
using System.IO;
using System.Linq;

/// <summary>
/// 服务器战斗校验的启动: 读取战斗文件, 像游戏服务器一样填充 ErlKVMessage, 运行 WebScene 并打印结果
/// 文件: 第一行为 Battle.BattleDataErlArrToStr 格式的战斗数据, 其后每行一条 Battle.ParseBattleCMD 格式的预设指令
/// 用法: BattleSystem &lt;战斗文件&gt; [--safe] [--log]   (--safe: 安全模式, 作弊指令判为非法; --log: 结果后打印战斗记录)
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: BattleSystem <battle file> [--safe] [--log]");
            // Exit codes are 2 for a missing file argument, 1 for any exception, and 0 after
            // printing a result.
            return 2;
        }
        try
        {
            Console.WriteLine(Check(File.ReadAllLines(args[0]), args.Contains("--safe"), args.Contains("--log")));
            return 0;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e.Message);
            return 1;
        }
    }

    /// <summary>
    /// 校验一场战斗, 返回结果 JSON (非法时为提示), log 为 true 时其后附战斗记录
    /// </summary>
    public static string Check(string[] file, bool safe, bool log)
    {
        string[] lines = file.Where(l => l.Trim().Length > 0).ToArray();
        // With only the data line present, null is passed as the command string.
        BattleDef.BattleCmdRecordData[] cmds = Battle.ParseBattleCMD(lines.Length > 1 ? string.Join("|", lines.Skip(1)) : null);
        ByteBuffer buffer = new ByteBuffer();
        // Buffer layout is a short count followed, per command, by three ints and two strings; a
        // null uid or null args are written as empty strings.
        buffer.writeShort((short)cmds.Length);
        foreach (var cmd in cmds)
        {
            buffer.writeInt(cmd.ExecuteFrame);
            buffer.writeInt((int)cmd.CmdData.CmdHead);
            buffer.writeInt((int)cmd.CmdData.CmdBody);
            buffer.writeString(cmd.CmdData.RoleUid ?? "");
            buffer.writeString(cmd.CmdData.Args ?? "");
        }
        ErlKVMessage msg = new ErlKVMessage();
        msg.addValue("format", Battle.BattleDataStrToErlArr(lines[0]));
        msg.addValue("fight_cmd", new ErlByteArray(buffer));
        msg.addValue("role_uid", new ErlArray());
        msg.addValue("battle_version", new ErlString("1"));
        msg.addValue("battleLog", new ErlString("1"));

        int version;
        bool illegal;
        BattleScene scene = WebScene.Create(msg, safe, out version, out illegal);
        // On an illegal command set the scene is never run and no log is printed.
        if (illegal)
            return "illegal: the commands hold a cheat";
        string result = new WebScene(scene).getResult();
        // The log is read from the same scene after getResult has run on it.
        return log ? result + Environment.NewLine + scene.GetBattleLog(false) : result;
    }
}
