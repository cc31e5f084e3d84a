/*
 * Reads a model name from an effect script and passes it to every ChangeRoleModelEffect built from
 * this config.
 */
using System.Collections.Generic;
using System.Security;

namespace BattleSystem
{
    public class ChangeRoleModel : BattleEffectConfig.EffectConfigs
    {
        /// <summary>
        /// Stays null until FromScript_mono finds the matching tag, so effects created from a
        /// script without that tag receive null.
        /// </summary>
        public string NewModel { get; private set; }
        public ChangeRoleModel(HashSet<string> assets) : base(assets)
        {
        }

        public override void FromScript_mono(object script, bool passive)
        {
            SecurityElement root = (System.Security.SecurityElement)script;
            SecurityElement parameter = root.SearchForChildByTag("脚本参数");
            foreach (SecurityElement child in parameter.Children)
            {
                switch (child.Tag)
                {
                case "新的模型":
                    NewModel = Mono.Xml.MonoXmlUtils.ReadString(child, "value");
                    break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            // Unlike the numeric configs, the value is assigned outright in an object initializer
            // rather than merged with an existing one.
            return new ChangeRoleModelEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB)
            {
                NewModel = NewModel,
            };
        }
    }
}
