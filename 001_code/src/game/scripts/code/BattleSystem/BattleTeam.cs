/*
 * Lays out battle formations. AddToTeam sorts each role uid into one of three columns using its
 * position mask. Update writes every member's position around Pos into a cache, and GetTeamPos
 * reads from that cache. Positions change only when Update runs, so call it after moving Pos or
 * adding members. Dispose empties both the columns and the cache.
 */
using System.Collections.Generic;

namespace BattleSystem
{
    /// <summary>
    /// 队伍阵型: 以 Pos 为中心, 近战/中间/远程三列(间隔 ColumnSpace), 同列成员沿 y 间隔 RowSpace 居中排开;
    /// 近战列在朝向敌人的一侧, 右侧队伍(reverse)朝左
    /// </summary>
    public class BattleTeam
    {
        private const double ColumnSpace = 2;
        private const double RowSpace = 2;

        public Vector2f Pos;

        private readonly bool reverse;
        private readonly List<string>[] columns = { new List<string>(), new List<string>(), new List<string>() };
        private readonly Dictionary<string, Vector2f> positions = new Dictionary<string, Vector2f>();

        public BattleTeam(bool reverse)
        {
            this.reverse = reverse;
        }

        public void AddToTeam(string uid, BattleRoleConfig db)
        {
            // PosTypeMask: 1 近战, 2 中间, 4 远程; 其他站位放在中间列
            uint mask = db.PosTypeMask();
            // Adding the same uid twice lists it twice, and Update then keeps the position of its
            // later entry.
            columns[mask == 1 ? 0 : mask == 4 ? 2 : 1].Add(uid);
        }

        public void Update()
        {
            for (int c = 0; c < columns.Length; c++)
            {
                // With reverse false, the melee column sits at Pos.x + 2, the middle column at
                // Pos.x and the ranged column at Pos.x - 2; reverse mirrors this.
                double x = Pos.x + (reverse ? c - 1 : 1 - c) * ColumnSpace;
                for (int i = 0; i < columns[c].Count; i++)
                {
                    // Rows are centred: three members get y offsets -2, 0 and +2, and two members
                    // get -1 and +1.
                    positions[columns[c][i]] = new Vector2f(x, Pos.y + (i - (columns[c].Count - 1) * 0.5) * RowSpace);
                }
            }
        }

        // 不在队伍中的角色(如上一波还未移除的)取队伍中心
        public Vector2f GetTeamPos(string uid)
        {
            Vector2f pos;
            return positions.TryGetValue(uid, out pos) ? pos : Pos;
        }

        public void Dispose()
        {
            foreach (var column in columns)
            {
                column.Clear();
            }
            positions.Clear();
        }
    }
}
