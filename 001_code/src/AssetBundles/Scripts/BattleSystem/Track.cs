/*
 * Configures track bullets, which read no extra script parameters. Creating one just builds a
 * TrackBullet from the shared config, the three levels and the passed ConfigurableBehavior.
 */
namespace BattleSystem
{
    using System.Collections.Generic;
    using System.Security;

    public class Track : BulletConfig.BulletConfigs
    {
        public Track(HashSet<string> assets) : base(assets)
        {
        }

        public override void FromScript_mono(object script, bool passive)
        {
        }

        public override object CreateInstance(BulletConfig cfg, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            return new TrackBullet(level, passiveLevel, extraLv, cfg, skillDB);
        }
    }
}
