/*
 * Builds boss skill tip effects from a battle effect config. It reads no script parameters, so
 * each instance carries only the ids and levels passed to CreateInstance.
 */
using System.Collections.Generic;
using BattleSystem;
using Mono.Xml;
using System.Security;

namespace BattleSystem
{
    /// <summary>
    /// boss技能提示
    /// </summary>
    public class BossSkillTips : BattleEffectConfig.EffectConfigs
    {
        public BossSkillTips(HashSet<string> assets)
            : base(assets)
        {
            
        }

        public override void FromScript_mono(object script, bool passive)
        {
            
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv,
            ConfigurableBehavior skillDB)
        {
            // The effect id comes from the given config, not from this object.
            return new BossSkillTipsEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
        }
    }
}
