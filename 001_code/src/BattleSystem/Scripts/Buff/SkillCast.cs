/*
 * Parses skill data and two flags from the script's parameter element and builds SkillCastEffect
 * instances that carry level-specific copies of those skills. The constructor defaults,
 * OverridePos false and UserIsSelf true, stay in force for any tag the script leaves out.
 */
using System.Collections.Generic;
using System.Security;
using Mono.Xml;

namespace BattleSystem
{
    /// <summary>
    ///     释放技能，用于eet
    /// </summary>
    public class SkillCast : BattleEffectConfig.EffectConfigs
    {
        /// <summary>
        /// Holds parsed, level-independent skill data. It is only filled by FromScript_mono and
        /// only read by CreateInstance.
        /// </summary>
        protected List<ISkillData> Skills = new List<ISkillData>();

        public bool OverridePos { get; protected set; }

        public bool UserIsSelf { get; protected set; }

        public SkillCast(HashSet<string> assets)
            : base(assets)
        {
            OverridePos = false;
            UserIsSelf = true;
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv,
            ConfigurableBehavior skillDB)
        {
            var instance = new SkillCastEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB)
            {
                OverridePos = OverridePos,
                UserIsSelf = UserIsSelf
            };

            foreach (var skillData in Skills)
            {
                // Each stored skill data's GetInstance is called with this effect's three levels,
                // and its result, not the stored data, goes into the instance. This lets one
                // parsed config serve effects of different levels.
                instance.Skills.Add(skillData.GetInstance(level, passiveLevel, extraLv));
            }
            return instance;
        }

        public override void FromScript_mono(object script, bool passive)
        {
            var securityElement = (SecurityElement) script;
            var se = securityElement.SearchForChildByTag("脚本参数");

            foreach (SecurityElement child in se.Children)
            {
                switch (child.Tag)
                {
                    case "位置覆盖":
                        OverridePos = child.ReadBool("value");
                        break;
                    case "释放者":
                        UserIsSelf = child.ReadBool("value");
                        break;
                    case "技能":
                        // Every "技能" child adds one more entry, so repeated tags accumulate skills
                        // in script order instead of overwriting.
                        var skillData = SkillLoader.LoadSkill(child, assets, passive);
                        Skills.Add(skillData);
                        break;
                }
            }
        }
    }
}
