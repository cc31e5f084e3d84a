/*
 * Reads a rove bullet's range and height from the script-parameters child and adds both to each
 * RoveBullet's own level values on creation. Both default to zero.
 */
namespace BattleSystem
{
    using System.Collections.Generic;
    using System.Security;

    public class Rove : BulletConfig.BulletConfigs
    {
        private LevelVar<double> height;

        /// <summary>
        /// Range has only a getter, so it changes only when FromScript_mono writes the field
        /// directly.
        /// </summary>
        private LevelVar<double> shootDis = LevelVar<double>.ZERO;

        public LevelVar<double> Height
        {
            get { return height; }
            private set { height = value; }
        }

        public LevelVar<double> ShootDis
        {
            get { return shootDis; }
        }

        public Rove(HashSet<string> assets) : base(assets)
        {
            Height = LevelVar<double>.ZERO;
        }

        public override void FromScript_mono(object script, bool passive)
        {
            var element = script as SecurityElement;
            var root = element.SearchForChildByTag("脚本参数");
            foreach (SecurityElement c in root.Children)
            {
                switch (c.Tag)
                {
                    case "射程":
                        shootDis = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(c, @"value", passive);
                        break;
                    case "高度":
                        Height = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(c, @"value", passive);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Range goes to ShootDis and height to HeightL. Each is merged with Add, so the bullet
        /// keeps them as level values.
        /// </summary>
        public override object CreateInstance(BulletConfig cfg, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            var instance = new RoveBullet(level, passiveLevel, extraLv, cfg, skillDB);
            instance.ShootDis = instance.ShootDis.Add(ShootDis);
            instance.HeightL = instance.HeightL.Add(Height);
            return instance;
        }
    }
}
