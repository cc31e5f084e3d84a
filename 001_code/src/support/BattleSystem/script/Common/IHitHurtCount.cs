/*
 * Declares hurt and hit counters and a dictionary of per-role hit records keyed by uid, with add
 * and lookup methods.
 */
namespace BattleSystem
{
    public interface IHitHurtCount
    {
        int HurtCount { get; set;}
        int HitCount { get; set; }
        System.Collections.Generic.Dictionary<string, BattleRoleDef.HitRoleInfo> HitRoleDic { get; set; }
        void AddHitRoleInfo(BattleRole role);
        BattleRoleDef.HitRoleInfo GetHitRoleInfo(string uid);
    }
}
