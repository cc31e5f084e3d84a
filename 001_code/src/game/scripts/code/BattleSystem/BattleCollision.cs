/*
 * Pushes its role out of overlap with every other active, living role in the scene on each update.
 * Each overlap moves only this role, by the missing distance times the other role's share of the
 * combined weight.
 */
using System;

namespace BattleSystem
{
    /// <summary>
    /// 角色间的碰撞: 与其他角色距离平方小于 CollisionSquared 时把自己推开,
    /// 推开量按双方 CollisionWeight 分摊(对方越重自己退得越多); 仍有重叠时 IsActive 为 true, 下一帧继续
    /// </summary>
    public class BattleCollision
    {
        public bool IsActive;

        private readonly BattleRole role;

        public BattleCollision(BattleRole role)
        {
            this.role = role;
        }

        public void update()
        {
            IsActive = false;
            // 死亡或不能移动的角色(建筑等)不被推动
            if (role.StatusCheck((uint)BattleRole.eRoleStatus.Death) || role.Data[BattleRoleDef.eRoleProp.MoveSpeed] == 0)
            {
                return;
            }

            var db = role.Data.DB;
            foreach (var roles in role.Scene.RolesDic)
            {
                foreach (var other in roles.Values)
                {
                    if (other == role || !other.Active || other.StatusCheck((uint)BattleRole.eRoleStatus.Death))
                    {
                        continue;
                    }

                    // The larger of the two squared collision sizes decides whether the roles
                    // overlap.
                    double minSquared = Math.Max(db.CollisionSquared, other.Data.DB.CollisionSquared);
                    double distanceSquared = role.Pos.DistanceSquared(other.Pos);
                    if (distanceSquared >= minSquared)
                    {
                        continue;
                    }

                    double distance = Math.Sqrt(distanceSquared);
                    // 完全重合时按 Uid 先后上下分开
                    Vector2f dir = distance > 0 ? (role.Pos - other.Pos) / distance
                        : new Vector2f(0, string.CompareOrdinal(role.Uid, other.Uid) < 0 ? -1 : 1);
                    // For example, with own weight 1 and the other's weight 3, share is 0.75, so
                    // with a minimum distance of 2 and an actual distance of 1, the role moves
                    // 0.75.
                    double share = other.Data.DB.CollisionWeight / (db.CollisionWeight + other.Data.DB.CollisionWeight);
                    // Pushes are applied one after another, so later checks in the loop use the
                    // already moved position.
                    role.Pos += dir * ((Math.Sqrt(minSquared) - distance) * share);
                    IsActive = true;
                }
            }
        }
    }
}
