/*
 * Reads a puncture bullet's damage-change pair, a fixed amount and a factor, from the
 * script-parameters child. It merges that pair into each PunctureBullet it creates.
 */
namespace BattleSystem
{
    using System.Collections.Generic;
    using System.Security;

    public class Puncture : BulletConfig.BulletConfigs
    {
        private LevelVar<double> fixedChange;

        private LevelVar<double> factorChange;

        public LevelVar<double> FixedChange
        {
            get { return fixedChange; }
            private set { fixedChange = value; }
        }

        public LevelVar<double> FactorChange
        {
            get { return factorChange; }
            private set { factorChange = value; }
        }

        public Puncture(HashSet<string> assets) : base(assets)
        {
            this.fixedChange = LevelVar<double>.ZERO;
            this.factorChange = LevelVar<double>.ZERO;
        }

        public override void FromScript_mono(object script, bool passive)
        {
            var element = script as SecurityElement;
            var root = element.SearchForChildByTag("脚本参数");
            // A missing parameter child is allowed; both changes then keep their zero defaults.
            // When the damage-change tag is present, one node supplies both values.
            if (root != null)
                foreach (SecurityElement c in root.Children)
                {
                    switch (c.Tag)
                    {
                        case "伤害变化":
                            this.FixedChange = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(c, @"fixed", passive);
                            this.FactorChange = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(c, @"factor", passive);
                            break;
                        default:
                            break;
                    }
                }
        }

        /// <summary>
        /// The config's values are combined with Add into the bullet's own FixedChange and
        /// FactorChange. They stay level values instead of numbers fixed at one level.
        /// </summary>
        public override object CreateInstance(BulletConfig cfg, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            var bullet = new PunctureBullet(level, passiveLevel, extraLv, cfg, skillDB);
            bullet.FixedChange = bullet.FixedChange.Add(FixedChange);
            bullet.FactorChange = bullet.FactorChange.Add(FactorChange);
            return bullet;
        }
    }
}
