/*
 * On cast, builds one bullet per entry in Bullets at this skill's three levels and skips any
 * bullet that implements IDirectivityAble. Each remaining bullet takes the skill's hit relation
 * and ignore mask, is initialised from the caster, is aimed along the caster's facing, and is
 * handed to the scene's bullet manager. base.Cast runs first so the position mask is refreshed
 * before any bullet exists.
 */
#pragma warning disable 168

using System.Collections.Generic;

namespace BattleSystem
{
    /// <summary>
    /// <para>技能产生角色子弹 </para>
    /// <para>不能改变配置 </para>
    /// </summary>
    public class BulletSkill:ConfigurableSkill
    {
        public List<BulletConfig> Bullets = new List<BulletConfig>();

        public BattleRoleDef.eRoleRelationType targetType = BattleRoleDef.eRoleRelationType.Enemy;

        public BulletSkill(uint level, uint passiveLevel, uint extraLv, ISkillData config)
            : base(level, passiveLevel, extraLv, config)
        {

        }

        #region IBattleSkill 成员

        public override void Cast(BattleAvatar caster, ConfigurableBehavior skillDB)
        {
            // 刷新攻击距离限制
            base.Cast(caster, skillDB);

            Bullet bullet;
            foreach (var cfg in Bullets)
            {
                bullet = cfg.CreateInstance(Level, PassiveLevel, ExtraEffectLevel, skillDB) as Bullet;
                if (bullet is global::BattleSystem.IDirectivityAble)
                {
                    continue;
                }
                else
                {
                    bullet.HitRelationType = this.targetType;
                    bullet.IgnoreType = this.IgnoreType;
                    bullet.Init(caster);
                    // Facing and travel direction both come from the caster, so the bullet flies
                    // straight ahead of where the caster points.
                    bullet.Dir = caster.Dir;
                    bullet.MoveDir = caster.Dir;
                    caster.Scene.BulletManager.AddDummyRole(bullet);
                }
            }
        }

        #endregion
    }
}
