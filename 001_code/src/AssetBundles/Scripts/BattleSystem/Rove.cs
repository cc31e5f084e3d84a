namespace BattleSystem
{
    using System.Collections.Generic;
    using System.Security;

    public class Rove : BulletConfig.BulletConfigs
    {
        private LevelVar<double> height;

        private LevelVar<double> shootDic = LevelVar<double>.ZERO;

        public LevelVar<double> Height
        {
            get { return height; }
            private set { height = value; }
        }

        public LevelVar<double> ShootDic
        {
            get { return shootDic; }
        }

        public Rove(HashSet<string> assets) : base(assets)
        {
            Height = LevelVar<double>.ZERO;
        }

        public override void FromScript_mono(object script, bool passive)
        {
            var a = script as SecurityElement;
            var root = a.SearchForChildByTag("脚本参数");
            foreach (SecurityElement c in root.Children)
            {
                switch (c.Tag)
                {
                    case "射程":
                        shootDic = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(c, @"value", passive);
                        break;
                    case "高度":
                        Height = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(c, @"value", passive);
                        break;
                    default:
                        break;
                }
            }
        }

        public override object CreateInstance(BulletConfig cfg, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            var instance = new RoveBullet(level, passiveLevel, extraLv, cfg, skillDB);
            instance.ShootDis = instance.ShootDis.Add(ShootDic);
            instance.HeightL = instance.HeightL.Add(Height);
            return instance;
        }
    }
}
