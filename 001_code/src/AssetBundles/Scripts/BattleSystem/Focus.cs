/*
 * Configures focus bullets, which read no extra script parameters. Creating one just builds a
 * FocusBullet from the shared config, the three levels and the passed ConfigurableBehavior.
 */
namespace BattleSystem
{
    using System.Collections.Generic;
    using System.Security;

    public class Focus : BulletConfig.BulletConfigs
    {
        public Focus(HashSet<string> assets) : base(assets)
        {
        }

        public override void FromScript_mono(object script, bool passive)
        {
        }

        public override object CreateInstance(BulletConfig cfg, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            return new FocusBullet(level, passiveLevel, extraLv, cfg, skillDB);
        }
    }
}
