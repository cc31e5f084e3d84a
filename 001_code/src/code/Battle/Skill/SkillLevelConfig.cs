/*
 * Turns a skill-level XML node into a short space-separated string and returns that string as the
 * instance. FromScript_mono builds the string from the node's type attribute and the children of
 * its 脚本参数 node. CreateInstance ignores its arguments and returns the stored text, so it yields
 * null until FromScript_mono has run.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Text;
using System.Security;
using Mono.Xml;

namespace BattleSystem
{
    /// <summary>
    /// 技能脚本,战斗技能
    /// </summary>
    public class SkillLevelConfig : ScriptConfig
    {
        /// <summary>
        /// Raw type attribute. The switch in FromScript_mono formats only "List" and "Array"; any
        /// other value leaves the string as the type alone.
        /// </summary>
        private string _type;
        /// <summary>
        /// Set only by FromScript_mono and null before that call; CreateInstance returns it
        /// unchanged.
        /// </summary>
        private string _configString;

        /// <summary>
        /// 类型，目前有List和Array
        /// </summary>
        public string Type
        {
            get { return _type; }
        }

        /// <summary>
        /// 文本样式 Array则为ID列表 List则为初始值+增长值
        /// </summary>
        public string ConfigString
        {
            get { return _configString; }
        }
        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="id">ID</param>
        public SkillLevelConfig(uint id) : base(id)
        {

        }

        /// <summary>
        /// 根据xml节点信息生成脚本。
        /// </summary>
        /// <param name="script">xml节点信息。</param>
        /// <param name="forcePassive">是否强制成为被动。服务器用于强制刷新正在被计算的状态。</param>
        public override void FromScript_mono(object script, bool forcePassive)
        {
            StringBuilder sb = new StringBuilder();
            // script must be a SecurityElement, because any other object makes this cast throw.
            SecurityElement element = (SecurityElement)script;
            _type = element.Attribute("type");
            // For List and Array the children of this node are iterated with no null check, so
            // such nodes need a 脚本参数 child.
            SecurityElement paramNode = element.SearchForChildByTag("脚本参数");
            // The type always leads the string, and each value after it is preceded by one space.
            sb.Append(_type);
            switch (_type)
            {
                case "List":
                    {
                        // A missing 初始值 or 成长值 keeps "0", and a repeated tag keeps its last value.
                        // For example, 初始值 10 with 成长值 2 gives "List 10 2", while only 成长值 2 gives
                        // "List 0 2".
                        string init = "0", growth = "0";
                        foreach (SecurityElement node in paramNode.Children)
                        {
                            switch (node.Tag)
                            {
                                case "初始值":
                                    init = MonoXmlUtils.ReadString(node, "value");
                                    break;
                                case "成长值":
                                    growth = MonoXmlUtils.ReadString(node, "value");
                                    break;
                            }
                        }
                        sb.Append(" ").Append(init).Append(" ").Append(growth);
                        break;
                    }
                case "Array":
                    int count = 0;
                    foreach (SecurityElement node in paramNode.Children)
                    {
                        // Values are appended in child order whatever their tag; three children 5,
                        // 7 and 9 give "Array 5 7 9".
                        sb.Append(" ").Append(MonoXmlUtils.ReadString(node, "value"));
                        count++;
                    }
                    break;
            }
            _configString = sb.ToString();
        }

        /// <summary>
        /// 根据传入的技能信息生成技能实例。
        /// </summary>
        /// <returns></returns>
        public override object CreateInstance(uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            // level, passiveLevel, extraLv and skillDB are not read, so every level gets the same
            // string.
            return ConfigString;
        }
    }
}
