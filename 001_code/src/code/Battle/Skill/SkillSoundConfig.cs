/*
 * Reads sound entries from an XML script node into a map from delay to sound path, and returns
 * that map as the skill instance. FromScript_mono must run first to fill the map; until then
 * CreateInstance returns an empty dictionary.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Security;
using Mono.Xml;

namespace BattleSystem
{
    /// <summary>
    /// 技能脚本,战斗技能
    /// </summary>
    public class SkillSoundConfig : ScriptConfig
    {
        public Dictionary<double, string> SoundPro { get; private set; }

        public SkillSoundConfig(uint id)
            : base(id)
        {
            SoundPro = new Dictionary<double, string>();
        }

        /// <summary>
        /// 根据xml节点信息生成脚本。
        /// </summary>
        /// <param name="script">xml节点信息。</param>
        /// <param name="forcePassive">是否强制成为被动。服务器用于强制刷新正在被计算的状态。</param>
        public override void FromScript_mono(object script, bool forcePassive)
        {
            SecurityElement element = (SecurityElement)script;
            SecurityElement paramNode = element.SearchForChildByTag("脚本参数");
            foreach (SecurityElement node in paramNode.Children)
            {
                // Only 音效 children are read; any other tag is ignored.
                switch (node.Tag)
                {
                    case "音效":
                        // Dictionary.Add throws on a repeated key, so two entries cannot share the
                        // same delay value.
                        SoundPro.Add(MonoXmlUtils.ReadDouble(node, "delay"), MonoXmlUtils.ReadString(node, "path"));
                        break;
                }
            }
        }

        /// <summary>
        /// 根据传入的技能信息生成技能实例。
        /// </summary>
        /// <returns></returns>
        public override object CreateInstance(uint level, uint passiveLevel, uint extraEffectLevel, ConfigurableBehavior skillDB)
        {
            // Returns the same dictionary for any levels; no copy is made.
            return SoundPro;
        }
    }
}
