/*
 * Builds a skill behavior that runs other skills at set times. FromScript_mono reads the
 * skill-time node, taking the duration from its value and grouping each typed child skill under
 * its time attribute. CreateInstance creates a SkillConfigBehavior and merges in this duration and
 * the owning behavior's rage. It then adds an instance of every grouped skill at its time.
 * Duration defaults to a constant 1.
 */
namespace BattleSystem
{
    using System;
    using System.Collections.Generic;
    using System.Security;

    public class SkillConfig : SkillBehaviorConfig.BehaviorConfigs
    {
        private LevelVar<double> _duration = new ConstantLevelVar<double>(1d);

        /// <summary>
        /// Keyed by the parsed time value. Children whose times parse to the same double, such as
        /// 0.5 and 0.50, share one list, kept in document order.
        /// </summary>
        private readonly Dictionary<double, List<ISkillData>> _skillAdded = new Dictionary<double, List<ISkillData>>();

        public SkillConfig(HashSet<string> assets) : base(assets)
        {
        }

        #region 组件
        public LevelVar<double> Duration
        {
            get { return _duration; }
        }

        public Dictionary<double, List<ISkillData>> SkillAdded
        {
            get { return _skillAdded; }
        }
        #endregion

        public override void FromScript_mono(object script, bool forcePassive)
        {
            var root = (SecurityElement) script;
            foreach (SecurityElement node in root.Children)
            {
                switch (node.Tag)
                {
                    case "技能时间":
                        _duration = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(node, @"value", forcePassive);
                        // If the node appears more than once, the duration is replaced, but skills
                        // from each occurrence keep accumulating in SkillAdded.
                        FormSkillTimes(node, forcePassive);
                        break;
                    default:
                        break;
                }
            }
        }

        private void FormSkillTimes(SecurityElement node, bool forcePassive)
        {
            ISkillData impl = null;

            List<ISkillData> list = null;
            foreach (SecurityElement child in node.Children)
            {
                // 兼容新的写法
                var type = child.Attribute("type");
                // Children without a type attribute are skipped before any skill or time is read
                // from them.
                if (type.IsNullOrEmpty())
                {
                    continue;
                }
                impl = SkillLoader.LoadSkill(child, this.assets, forcePassive);
                double key = Mono.Xml.MonoXmlUtils.ReadDouble(child, "time");
                if (!SkillAdded.TryGetValue(key, out list))
                {
                    list = new List<ISkillData>();
                    SkillAdded.Add(key, list);
                }
                list.Add(impl);
            }
        }

        /// <summary>
        /// The instance gets the behavior's id and the three levels. Each stored skill is
        /// instantiated at those same levels before being added under its time key, and rage is
        /// merged from the owning behavior, not from this config.
        /// </summary>
        public override object CreateInstance(SkillBehaviorConfig behavior, uint level, uint passiveLevel, uint extraEffectLevel)
        {
            var skillBehavior = new SkillConfigBehavior(behavior.ID, level, passiveLevel, extraEffectLevel, behavior);
            skillBehavior.DurationL = skillBehavior.DurationL.Add(this.Duration);
            skillBehavior.IsDirectivity = behavior.IsDirectivity;
            skillBehavior.Rage = skillBehavior.Rage.Add(behavior.Rage);
            foreach (var n in this.SkillAdded)
            {
                foreach (var v in n.Value.ToArray())
                {
                    skillBehavior.AddSkills(n.Key, new IBattleSkill[] {v.GetInstance(level, passiveLevel, extraEffectLevel)});
                }
            }

            return skillBehavior;
        }
    }
}
