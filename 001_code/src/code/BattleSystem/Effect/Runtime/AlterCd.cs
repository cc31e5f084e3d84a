/*
 * Reads a cooldown adjustment from an XML effect script and applies it to new AlterCdEffect
 * instances. FromScript_mono must run first to fill the two fields. CreateInstance then copies
 * them into each effect it builds, so every instance made from one config gets the same loaded
 * values.
 */
using System.Collections.Generic;

namespace BattleSystem
{
    public class AlterCd : BattleEffectConfig.EffectConfigs
    {
        public LevelVar<double> CdFactor
        {
            get { return _cdFactor; }
        }
        public bool AttackCD
        {
            get { return _attackCd; }
        }
        private LevelVar<double> _cdFactor = LevelVar<double>.ZERO;
        private bool _attackCd = false;
        public AlterCd(HashSet<string> assets) : base(assets)
        {
        }

        /// <summary>
        /// Scans the children of the parameter block. Tags other than the two cases are ignored, a
        /// repeated tag overwrites the earlier value, and an absent tag leaves the default in
        /// place. The passive flag is passed only to the level-dependent read.
        /// </summary>
        public override void FromScript_mono(object script, bool passive)
        {
            System.Security.SecurityElement root = (System.Security.SecurityElement)script;
            System.Security.SecurityElement parameter = root.SearchForChildByTag("脚本参数");
            foreach (System.Security.SecurityElement child in parameter.Children)
            {
                switch (child.Tag) {
                case "增减系数":
                    _cdFactor = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(child, "value", passive);
                    break;
                case "攻速模式":
                    _attackCd = Mono.Xml.MonoXmlUtils.ReadBool(child, "value");
                    break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            AlterCdEffect eff = new AlterCdEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
            // The loaded factor is combined through Add with the value the effect's constructor
            // already set, and the result is written back. The bool flag simply replaces the
            // effect's value.
            eff.CDFactor = eff.CDFactor.Add(CdFactor);
            eff.AttackCd = AttackCD;
            return eff;
        }
    }
}
