/*
 * Value type bundling role data, faction, position and a death callback.
 */
namespace BattleSystem
{
    public struct BenchRole
    {
        public BattleRoleData data;
        public int faction;
        public Vector2f pos;
        public string deathRoleId;
        public global::CallBack<object[]> deathCallback;
    }
}
