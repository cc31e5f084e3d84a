/*
 * Holds a radius, a role relation type and a list of effect configs, which FromScript_mono reads
 * from the "脚本参数" element. CreateInstance copies them onto a new DeadEffect, setting Cover to
 * false every time. Tags other than the three handled ones are ignored.
 */
using System.Collections.Generic;
using System.Security;

namespace BattleSystem
{
    public class Dead : BattleEffectConfig.EffectConfigs
    {
        private readonly List<BattleEffectConfig> _effects = new List<BattleEffectConfig>();

        /// <summary>
        /// Allies when no "阵营类型" tag is present.
        /// </summary>
        private BattleRoleDef.eRoleRelationType _relationType = BattleRoleDef.eRoleRelationType.Allies;

        /// <summary>
        /// Read from the radius attribute of "攻击范围"; zero when that tag is absent.
        /// </summary>
        private LevelVar<double> _attackRange = LevelVar<double>.ZERO;

        public List<BattleEffectConfig> Effects
        {
            get { return _effects; }
        }

        public BattleRoleDef.eRoleRelationType RelationType
        {
            get { return _relationType; }
        }

        public LevelVar<double> AttackRange
        {
            get { return _attackRange; }
        }

        public Dead(HashSet<string> assets)
            : base(assets)
        {

        }

        public override void FromScript_mono(System.Object script, bool passive)
        {
            SecurityElement element = (SecurityElement)script;
            SecurityElement parmElement = element.SearchForChildByTag("脚本参数");
            foreach (SecurityElement type in parmElement.Children)
            {
                switch (type.Tag)
                {
                    case "攻击范围":
                        {
                            _attackRange = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(type, "radius", passive);
                        }
                        break;
                    case "阵营类型":
                        {
                            _relationType = (BattleRoleDef.eRoleRelationType)Mono.Xml.MonoXmlUtils.ReadEnum(type, "value", typeof(BattleRoleDef.eRoleRelationType));
                        }
                        break;
                    case "指定ID":
                        {
                            foreach (SecurityElement effectElement in type.Children)
                            {
                                bool hasLv;
                                bool hasPass;
                                // An ID that carries a level forces passive = true for the nested
                                // lookup; otherwise the caller's flag passes through. Repeated
                                // "指定ID" tags keep appending to the same list.
                                uint effectID = Mono.Xml.MonoXmlUtils.ReadID(effectElement, "id", out hasLv, out hasPass);
                                Effects.Add(ConfigManager.Instance.Get(ConfigManager.eConfigType.BattleEffectConfig, effectID, assets, 0, hasLv ? true : passive, true) as BattleEffectConfig);
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// The range is added onto the instance's own value and the relation overwrites it. Cover
        /// is fixed to false whatever the script says. Effects are copied one by one in parse order
        /// and share the same config objects.
        /// </summary>
        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            DeadEffect dead = new DeadEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
            dead.RelationType = RelationType;
            dead.AttackRange = dead.AttackRange.Add(this.AttackRange);
            dead.Cover = false;
            foreach (var e in Effects)
            {
                dead.Effects.Add(e);
            }

            return dead;
        }
    }
}
