/*
 * Parses a chain bullet's script parameters: a repeat-hit flag, a maximum jump distance, and a
 * pair of damage-change values. It applies them to each ChainBullet it creates. Defaults are zero
 * damage changes, no repeat hits and a constant jump distance of 4.
 */
namespace BattleSystem
{
    using System.Collections.Generic;
    using System.Security;

    public class Chain : BulletConfig.BulletConfigs
    {
        private LevelVar<double> fixedChange;

        private LevelVar<double> factorChange;

        private LevelVar<double> jumpDistance;

        private bool repeatHit;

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

        public LevelVar<double> JumpDistance
        {
            get { return jumpDistance; }
            protected set { jumpDistance = value; }
        }

        public bool RepeatHit
        {
            get { return repeatHit; }
            protected set { repeatHit = value; }
        }

        public Chain(HashSet<string> assets) : base(assets)
        {
            this.FixedChange = LevelVar<double>.ZERO;
            this.FactorChange = LevelVar<double>.ZERO;
            this.JumpDistance = new ConstantLevelVar<double>(4);
            this.RepeatHit = false;
        }

        /// <summary>
        /// The damage-change tag carries both values, fixed and factor, as two attributes of one
        /// node, so both are replaced together whenever that node is present. A tag repeated later
        /// overwrites the earlier read.
        /// </summary>
        public override void FromScript_mono(object script, bool passive)
        {
            var element = script as SecurityElement;
            var root = element.SearchForChildByTag("脚本参数");

            foreach (SecurityElement c in root.Children)
            {
                switch (c.Tag)
                {
                    case "重复命中":
                        RepeatHit = Mono.Xml.MonoXmlUtils.ReadBool(c, @"value");
                        break;
                    case "最大弹跳距离":
                        JumpDistance = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(c, @"value", passive);
                        break;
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
        /// The jump distance is evaluated to a single number at the bullet's levels here. The two
        /// damage changes are instead combined with Add into the bullet's own level values. For
        /// example, a jump distance left at its default gives 4 whatever the levels are.
        /// </summary>
        public override object CreateInstance(BulletConfig cfg, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            var bullet = new ChainBullet(level, passiveLevel, extraLv, cfg, skillDB);
            bullet.JumpDistance = JumpDistance.Get(level, passiveLevel, extraLv);
            bullet.RepeatHit = RepeatHit;
            bullet.FixedChange = bullet.FixedChange.Add(FixedChange);
            bullet.FactorChange = bullet.FactorChange.Add(FactorChange);
            return bullet;
        }
    }
}
