/*
 * Reads a boomerang bullet's two script parameters, a distance offset and a fixed-point distance,
 * from the script-parameters child of a bullet element. It then folds them into each
 * BoomerangBullet it creates. BulletConfig calls FromScript_mono after the shared fields are
 * parsed, and calls CreateInstance for every bullet spawned from the config.
 */
namespace BattleSystem
{
    using System.Collections.Generic;
    using System.Security;

    public class Boomerang : BulletConfig.BulletConfigs
    {
        private LevelVar<double> offset;

        private LevelVar<double> fixDistance;

        public LevelVar<double> Offset
        {
            get { return offset; }
            private set { offset = value; }
        }

        /// <summary>
        /// 定点距离
        /// </summary>
        public LevelVar<double> FixDistance
        {
            get { return fixDistance; }
            private set { fixDistance = value; }
        }

        public LevelVar<double> Accelerate
        {
            get { return _accelerate; }
        }

        private LevelVar<double> _accelerate = LevelVar<double>.ZERO;

        /// <summary>
        /// Both values start at zero, so a script without the parameter node, or without either
        /// tag, still yields level values that evaluate to zero.
        /// </summary>
        public Boomerang(HashSet<string> assets) : base(assets)
        {
            offset = LevelVar<double>.ZERO;
            fixDistance = LevelVar<double>.ZERO;
        }

        public override void FromScript_mono(object script, bool passive)
        {
            var element = script as SecurityElement;
            var root = element.SearchForChildByTag("脚本参数");
            // With no parameter node the method returns early and both values keep their zero
            // defaults.
            if (root == null) return;
            foreach (SecurityElement c in root.Children)
            {
                switch (c.Tag)
                {
                    case "距离偏移":
                        offset = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(c, @"value", passive);
                        break;
                    case "定点距离":
                        fixDistance = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(c, @"value", passive);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Both values are combined with Add into the bullet's own level values instead of being
        /// evaluated here, so they stay level values rather than numbers fixed to one level.
        /// </summary>
        public override object CreateInstance(BulletConfig cfg, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            var instance = new BoomerangBullet(level, passiveLevel, extraLv, cfg, skillDB);
            instance.Offset = instance.Offset.Add(Offset);
            instance.FixDistance = instance.FixDistance.Add(FixDistance);
            return instance;
        }
    }
}
