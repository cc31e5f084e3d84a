/*
 * Parses a trigger effect: conditions split into an AND list and an OR list, plus the effect
 * configs to add, which CreateInstance hands to an EffectTriggerEffect. Each condition names an
 * effect script and an effect ID, and OR conditions also carry a role-status mask. The target
 * effects are fetched from ConfigManager during parsing, so the configs they reference are loaded
 * together with this one.
 */
using System.Collections.Generic;
using System.Security;
using Mono.Xml;
using System.Linq;

namespace BattleSystem
{
    public class EffectTrigger : BattleEffectConfig.EffectConfigs
    {

        public List<Condition> OrConditions
        {
            get { return this._orConditions; }
            private set { this._orConditions = value; }
        }
        private List<Condition> _orConditions;

        public List<Condition> AndConditions
        {
            get { return this._andConditions; }
            private set { this._andConditions = value; }
        }
        private List<Condition> _andConditions;

        public BattleEffectConfig[] AddEffects
        {
            get { return this._addEffects; }
            private set { this._addEffects = value; }
        }
        private BattleEffectConfig[] _addEffects;

        public EffectTrigger(HashSet<string> assets)
            : base(assets)
        {
            // Both lists start empty, so parsing can append to them and CreateInstance can call
            // ToArray even when the script has no 全部条件 element.
            OrConditions = new List<Condition>();
            AndConditions = new List<Condition>();
        }

        /// <summary>
        /// Each 全部条件 element appends to the lists, so several such elements accumulate, while a
        /// later 添加 element replaces AddEffects as a whole.
        /// </summary>
        public override void FromScript_mono(object script, bool passive)
        {
            var se = (SecurityElement)script;
            var parameter = se.SearchForChildByTag("脚本参数");
            foreach (SecurityElement ele in parameter.Children)
            {
                switch (ele.Tag)
                {
                    case "全部条件":
                        foreach (SecurityElement node in ele.Children)
                        {
                            // The boolean 类型 attribute chooses the list: true adds to
                            // AndConditions with roleState left at 0, and false adds to
                            // OrConditions with the role-status mask also read.
                            if (MonoXmlUtils.ReadBool(node, "类型"))
                            {
                                AndConditions.Add(new Condition
                                {
                                    ScriptName = MonoXmlUtils.ReadString(node, "效果脚本名"),
                                    id = MonoXmlUtils.ReadUint(node, "效果ID")
                                });
                            }
                            else
                            {
                                OrConditions.Add(new Condition
                                {
                                    ScriptName = MonoXmlUtils.ReadString(node, "效果脚本名"),
                                    id = MonoXmlUtils.ReadUint(node, "效果ID"),
                                    roleState = MonoXmlUtils.ReadEnumMask(node, "角色状态", typeof(BattleRole.eRoleStatus))
                                });
                            }
                        }
                        break;
                    case "添加":
                        AddEffects = new BattleEffectConfig[ele.Children.Count];
                        var index = 0;
                        foreach (SecurityElement addnode in ele.Children)
                        {
                            bool passiveLevel;
                            bool extraLevel;
                            var id = MonoXmlUtils.ReadID(addnode, "id", out passiveLevel, out extraLevel);
                            // passiveLevel ? true : passive equals passiveLevel || passive, so the
                            // referenced config loads as passive when its ID says so or when this
                            // config is passive. For example, passiveLevel false with passive true
                            // still loads it as passive.
                            AddEffects[index] = ConfigManager.Instance.Get(ConfigManager.eConfigType.BattleEffectConfig, id, assets,0, passiveLevel?true: passive) as BattleEffectConfig;
                            index++;
                        }
                        break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            // Conditions are copied into fresh arrays for each instance, but AddEffects is handed
            // over as the same array, so every instance shares it.
            return new EffectTriggerEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB)
            {
                AndConditions = this.AndConditions.ToArray(),
                OrConditions = this.OrConditions.ToArray(),
                AddEffects = this.AddEffects
            };
        }

        public struct Condition
        {
            public string ScriptName; //效果类型名
            public uint id; //效果ID
            public uint roleState;//角色状态
        }
    }

}
