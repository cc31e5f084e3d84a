/*
 * Parses a frozen orb's spin speed and the sub bullet it refers to, and hands both to each
 * FrozenOrbBullet it creates. Spin speed defaults to a constant 1000 when no spin tag is read.
 */
namespace BattleSystem
{
    using System.Collections.Generic;
    using System.Security;

    public class FrozenOrb : BulletConfig.BulletConfigs
    {
        private LevelVar<double> rotationSpeed;

        private BulletConfig subBullet;

        public LevelVar<double> RotationSpeed
        {
            get { return rotationSpeed; }
            protected set { rotationSpeed = value; }
        }

        public BulletConfig SubBullet
        {
            get { return subBullet; }
            protected set { subBullet = value; }
        }

        public FrozenOrb(HashSet<string> assets) : base(assets)
        {
            RotationSpeed = new ConstantLevelVar<double>(1000);
        }

        public override void FromScript_mono(object script, bool passive)
        {
            var element = script as SecurityElement;
            var root = element.SearchForChildByTag("脚本参数");

            foreach (SecurityElement c in root.Children)
            {
                switch (c.Tag)
                {
                    case "自转速度":
                        rotationSpeed = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(c, @"value", passive);
                        break;
                    case "次级子弹":
                        bool forcePassive, extraLevel;
                        // The sub bullet is looked up through ConfigManager by id as a bullet
                        // config and shares this helper's asset set. It is passive when the id
                        // marks it forced passive or when the caller passed passive.
                        var id = Mono.Xml.MonoXmlUtils.ReadID(c, @"id", out forcePassive, out extraLevel);
                        SubBullet = manager.Get(ConfigManager.eConfigType.Bullet, id, assets, 0, forcePassive ? true : passive, true) as BulletConfig;
                        break;
                    default:
                        break;
                }
            }
        }

        public override object CreateInstance(BulletConfig cfg, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            // Spin speed is combined with Add into the bullet's own level value. The sub bullet
            // config object itself is handed over, so every orb from this config refers to the
            // same BulletConfig.
            var instance = new FrozenOrbBullet(level, passiveLevel, extraLv, cfg, skillDB);
            instance.RotationSpeedL = instance.RotationSpeedL.Add(RotationSpeed);
            instance.SubBullet = this.subBullet;
            return instance;
        }
    }
}
