/*
 * Picks the role's target on each Update. It scans enemies from GetInteractiveAvatars, skips those
 * beyond the alert range, and keeps the nearest, preferring buildings when BuildingFirst is set.
 * Target is cleared first, so it stays null when nothing qualifies.
 */
using System.Collections.Generic;

namespace BattleSystem
{
    /// <summary>
    /// 仇恨: 在警戒范围内为角色选定最近的敌人作为目标
    /// </summary>
    public class BattleAggro
    {
        public BattleAvatar Target;

        /// <summary>
        /// 为 true 时不选死亡或未激活的角色(GetInteractiveAvatars 的 ignorIsolation)
        /// </summary>
        public bool IgnorIsolation = true;

        /// <summary>
        /// 范围内有建筑时优先选建筑
        /// </summary>
        public bool BuildingFirst = false;

        /// <summary>
        /// 只选 RoleFlagType 为此值的角色
        /// </summary>
        public int CheckRoleFlagType = 1;

        private readonly BattleRole role;
        /// <summary>
        /// Stored squared so it can be compared with DistanceSquared. MaxValue means there is no
        /// range limit until SetAlertRange is called.
        /// </summary>
        private double alertRangeSquared = double.MaxValue;
        /// <summary>
        /// Reused list handed to GetInteractiveAvatars and cleared after each scan.
        /// </summary>
        private readonly List<BattleAvatar> cache = new List<BattleAvatar>();

        public BattleAggro(BattleRole role)
        {
            this.role = role;
        }

        public void SetAlertRange(double r)
        {
            alertRangeSquared = r * r;
        }

        public void Update()
        {
            Target = null;
            double nearest = double.MaxValue;
            bool building = false;
            foreach (var enemy in role.GetInteractiveAvatars(BattleRoleDef.eRoleRelationType.Enemy, cache, 0, IgnorIsolation, CheckRoleFlagType))
            {
                double distance = role.Pos.DistanceSquared(enemy.Pos);
                bool isBuilding = BuildingFirst && (enemy.Data.DB.RoleUnitType == BattleRoleDef.eRoleUnitType.Building
                    || enemy.Data.DB.RoleUnitType == BattleRoleDef.eRoleUnitType.RangedBuilding);
                // 超出警戒范围, 或已选中建筑时的非建筑, 不考虑
                if (distance > alertRangeSquared || (building && !isBuilding))
                {
                    continue;
                }
                // The first building found replaces any non-building even if it is farther away;
                // after that, only nearer buildings win. For example, with a unit at squared
                // distance 4 and a building at 25, the building is chosen.
                if ((isBuilding && !building) || distance < nearest)
                {
                    Target = enemy;
                    nearest = distance;
                    building = isBuilding;
                }
            }
            cache.Clear();
        }
    }
}
