/*
 * Reads two level-scaled ratios from the 反弹伤害 and 承受伤害 tags of the XML script and copies them into
 * each BackDamageEffect it builds. FromScript_mono has to run before CreateInstance; otherwise
 * both ratios stay at LevelVar ZERO.
 */
using System.Collections.Generic;
using System.Security;
using Mono.Xml;


namespace BattleSystem
{
    public class BackDamage : BattleEffectConfig.EffectConfigs
    {
        /// <summary>
        /// 反弹伤害比例
        /// </summary>
        public LevelVar<double> BackDamageRate { get { return _backDamageRate; } }

        /// <summary>
        /// 承受伤害比例
        /// </summary>
        public LevelVar<double> BearDamageRate { get { return _bearDamageRate; } }

        private LevelVar<double> _backDamageRate = LevelVar<double>.ZERO;

        private LevelVar<double> _bearDamageRate = LevelVar<double>.ZERO;
        public BackDamage(HashSet<string> assets)
            : base(assets)
        {
        }


        /// <summary>
        /// Walks the children of the "脚本参数" element and picks values by tag. Unknown tags are
        /// skipped, and a repeated tag overwrites the earlier value.
        /// </summary>
        public override void FromScript_mono(object script, bool passive)
        {
            var se = (SecurityElement)script;
            var parameter = se.SearchForChildByTag("脚本参数");
            foreach (SecurityElement ele in parameter.Children)
            {
                switch (ele.Tag)
                {
                    case "反弹伤害":
                        _backDamageRate = MonoXmlUtils.ReadDoubleLevel(ele, "value",passive);
                        break;
                    case "承受伤害":
                        _bearDamageRate = MonoXmlUtils.ReadDoubleLevel(ele, "value",passive);
                        break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            var inst = new BackDamageEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
            inst.BackDamageRateL = inst.BackDamageRateL.Add(_backDamageRate);
            inst.BearDamageRateL = inst.BearDamageRateL.Add(_bearDamageRate);
            // ORs in the BackDamage status bit, so any bits the instance already carries are kept.
            inst.EffectStatusMask |= (uint)BattleRole.eRoleStatus.BackDamage;
            return inst;
        }

    }	
}
