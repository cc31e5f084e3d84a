/*
 * Reads a ChangeShow effect's settings from its xml script element and hands them to each new
 * ChangeShowEffect. FromScript_mono walks the children of the "脚本参数" element: "检测效果" sets the
 * effect id to watch, and each "特效" element appends one path and one count. CreateInstance copies
 * the id and both lists onto the new effect instance.
 */
using System.Collections.Generic;
using System.Security;
using Mono.Xml;


namespace BattleSystem
{
    public class ChangeShow : BattleEffectConfig.EffectConfigs
    {

        /// <summary>
        /// 检测的效果ID, 按它的层数换特效
        /// </summary>
        public uint TestingId
        {
            get { return _testingId; }
        }

        /// <summary>
        /// 特效路径, 与层数一一对应
        /// </summary>
        public List<string> EffectPaths
        {
            get { return _effectPaths; }
        }

        /// <summary>
        /// 显示特效所需的层数(从小到大)
        /// </summary>
        public List<string> EffectCounts
        {
            get { return _effectCounts; }
        }

        /// <summary>
        /// Stays 0 when the script has no "检测效果" element.
        /// </summary>
        private uint _testingId;

        /// <summary>
        /// _effectPaths and _effectCounts are filled together, so index i in both lists comes from
        /// the same "特效" element and the two lists keep the same length.
        /// </summary>
        private readonly List<string> _effectPaths = new List<string>();

        private readonly List<string> _effectCounts = new List<string>();

        public ChangeShow(HashSet<string> assets)
            : base(assets)
        {
        }

        /// <summary>
        /// passive is not read by this config.
        /// </summary>
        public override void FromScript_mono(object script, bool passive)
        {
            var se = (SecurityElement)script;
            var parameter = se.SearchForChildByTag("脚本参数");
            foreach (SecurityElement ele in parameter.Children)
            {
                switch (ele.Tag)
                {
                    case "检测效果":
                        // If there are several "检测效果" elements, the last one wins.
                        _testingId = MonoXmlUtils.ReadUint(ele, "id");
                        break;
                    case "特效":
                        // Path and count are appended as a pair in document order. The count is
                        // kept as the raw attribute text.
                        EffectPaths.Add(MonoXmlUtils.ReadString(ele, "path"));
                        EffectCounts.Add(MonoXmlUtils.ReadString(ele, "count"));
                        break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            var inst = new ChangeShowEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
            inst.TestingId = TestingId;
            // ToArray gives each instance its own arrays, so later changes to an instance's arrays
            // do not reach the config's lists.
            inst.EffectPaths = EffectPaths.ToArray();
            inst.EffectCounts = EffectCounts.ToArray();
            return inst;
        }
    }	
}
