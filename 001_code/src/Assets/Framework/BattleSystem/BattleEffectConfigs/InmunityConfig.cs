/*
 * Parses the list of effect descriptors for an Inmunity config and hands that array to an
 * InmunityEffect. Each descriptor holds a script name, an effect ID and a role-status mask.
 */
using System.Collections.Generic;
using System.Security;
using Mono.Xml;

namespace BattleSystem
{
    public class Inmunity : BattleEffectConfig.EffectConfigs
    {

        public Inmunity.EffectInfo[] Effects
        {
            get { return this._effects; }
            private set { this._effects = value; }
        }
        private Inmunity.EffectInfo[] _effects;

        public BattleEffectConfig[] AddEffects
        {
            get { return this._addEffects; }
            private set { this._addEffects = value; }
        } 
        private BattleEffectConfig[] _addEffects;

        public Inmunity(HashSet<string> assets)
            : base(assets)
        {
        }

        public override void FromScript_mono(object script, bool passive)
        {
            var se = (SecurityElement)script;
            var parameter = se.SearchForChildByTag("脚本参数");
            foreach (SecurityElement ele in parameter.Children)
            {
                // index restarts at 0 for every parameter element, so a second 全部效果 element fills
                // a new array from its first slot and replaces the earlier one.
                var index = 0;
                switch (ele.Tag)
                {
                    case "全部效果":
                        // The array is sized to the child count, so each child gets exactly one
                        // slot. Effects stays null when the script has no 全部效果 element.
                        Effects = new EffectInfo[ele.Children.Count];
                        foreach (SecurityElement node in ele.Children)
                        {
                            Effects[index] = new EffectInfo()
                            {
                                ScriptName = MonoXmlUtils.ReadString(node, "效果脚本名"),
                                id = MonoXmlUtils.ReadUint(node, "效果ID"),
                                roleState= MonoXmlUtils.ReadEnumMask(node, "角色状态", typeof(BattleRole.eRoleStatus))
                            };
                            index++;
                        }
                        break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            // The same array is assigned to every instance, so its contents are shared between
            // instances.
            return new InmunityEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB)
            {
                Effects = Effects
            };
        }

        public struct EffectInfo
        {
            public string ScriptName; //效果类型名
            public uint id; //效果ID
            public uint roleState;//角色状态
        }

    }
 
}
