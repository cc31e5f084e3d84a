/*
 * Spawns stationary bullets at a computed area center instead of firing them from the caster. Cast
 * gets a point from BattleUtils.GetCenter using the position limit, the caster's mask for this
 * skill's target type and the origin mode. It then places each non-directive configured bullet
 * there at zero speed and registers it with the scene's bullet manager.
 */
namespace BattleSystem
{
    /// <summary>
    /// 暴风雪技能
    /// </summary>
    public class BlizzardSkill : BulletSkill
    {
        public uint TargetPosLimit = uint.MaxValue; //目标类型限制
        public BattleRoleDef.eNonDirectivityFaceType SkillPos = BattleRoleDef.eNonDirectivityFaceType.EnemyCenter;//技能原点

        public BlizzardSkill(uint level, uint passiveLevel, uint extraLv, ISkillData config) : base(level, passiveLevel, extraLv, config)
        {
        }

        public override void Cast(BattleAvatar caster, ConfigurableBehavior skillDB)
        {
            // The caster must be a BattleRole. A NaN x coordinate means no center was found, and
            // then nothing is spawned.
            var targetPos = BattleUtils.GetCenter(TargetPosLimit,((BattleRole)caster).SkillPosMask[(int)targetType], SkillPos, caster);
            if (!double.IsNaN(targetPos.x))
            {
                foreach (BulletConfig config in Bullets)
                {
                    var bullet = config.CreateInstance(Level, PassiveLevel, ExtraEffectLevel, skillDB) as Bullet;
                    // Directive bullets need a chosen target, which this skill never supplies, so
                    // they are skipped.
                    if (bullet is IDirectivityAble)
                        {
                            continue;
                        }

                        // With zero speed the bullet stays where Pos puts it. Dir, MoveDir and Pos
                        // are assigned after Init, so these values are the ones that remain.
                        bullet.Speed = 0;
                        bullet.HitRelationType = targetType;
                        bullet.IgnoreType = IgnoreType;
                        bullet.Init(caster);
                        bullet.Dir = caster.Dir;
                        bullet.MoveDir = targetPos;
                        bullet.Pos = targetPos;
                        caster.Scene.BulletManager.AddDummyRole(bullet);
                } 
            }
        }
    }
}
