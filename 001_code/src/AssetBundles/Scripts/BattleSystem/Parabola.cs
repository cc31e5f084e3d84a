/*
 * Reads a parabola bullet's height level value from the script-parameters child. It adds that
 * value to each ParabolaBullet's own height when the bullet is created.
 */
namespace BattleSystem
{
    using System.Collections.Generic;
    using System.Security;

    public class Parabola : BulletConfig.BulletConfigs
    {
        private LevelVar<double> height;

        public LevelVar<double> Height
        {
            get { return height; }
            private set { height = value; }
        }

        public Parabola(HashSet<string> assets) : base(assets)
        {
            // Height stays zero when the height tag is absent, so CreateInstance combines the
            // bullet's own height with zero.
            height = LevelVar<double>.ZERO;
        }

        public override void FromScript_mono(object script, bool passive)
        {
            var element = script as SecurityElement;
            var root = element.SearchForChildByTag("脚本参数");
            foreach (SecurityElement c in root.Children)
            {
                switch (c.Tag)
                {
                    case "高度":
                        height = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(c, @"value", passive);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Height is merged into HeightL with Add rather than evaluated, so the bullet keeps a
        /// level value.
        /// </summary>
        public override object CreateInstance(BulletConfig cfg, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            var instance = new ParabolaBullet(level, passiveLevel, extraLv, cfg, skillDB);
            instance.HeightL = instance.HeightL.Add(Height);
            return instance;
        }
    }
}
