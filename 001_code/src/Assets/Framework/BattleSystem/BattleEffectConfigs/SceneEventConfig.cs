/*
 * Reads a scene-event effect and copies it onto a SceneEventEffect. The settings are the event
 * type with its string parameter and level-scaled factor, a level-scaled cap on triggers, and the
 * effect configs to fire. Effects is a protected field, so subclasses can reach the parsed list.
 */
using System.Collections.Generic;
using System.Security;
using Mono.Xml;

namespace BattleSystem
{
    public class SceneEvent : BattleEffectConfig.EffectConfigs
    {

        public LevelVar<uint> MaxTriggerCount
        {
            get { return this._maxTriggerCount; }
            protected set { this._maxTriggerCount = value; }
        }
        private LevelVar<uint> _maxTriggerCount;

        public SceneEventEffect.eEventType EventType
        {
            get { return this._eventType; }
            protected set { this._eventType = value; }
        }
        private SceneEventEffect.eEventType _eventType;

        public string Param
        {
            get { return this._param; }
            private set { this._param = value; }
        }
        private string _param;

        public LevelVar<double> ParamValue
        {
            get { return this._paramValue; }
        }
        private LevelVar<double> _paramValue = LevelVar<double>.ZERO;

        protected List<BattleEffectConfig> Effects = new List<BattleEffectConfig>();

        public SceneEvent(HashSet<string> assets)
            : base(assets)
        {
            // Without script values the cap is a constant 0 and the event type is Dead.
            MaxTriggerCount = new ConstantLevelVar<uint>(0);
            EventType = SceneEventEffect.eEventType.Dead;
        }

        public override void FromScript_mono(object script, bool passive)
        {
            var se = (SecurityElement)script;
            var parameter = se.SearchForChildByTag("脚本参数");
            foreach (SecurityElement ele in parameter.Children)
            {
                switch (ele.Tag)
                {
                    // One 事件类型 element carries three attributes: value for the event type, param
                    // for the string parameter and factor for ParamValue.
                    case "事件类型":
                        EventType = MonoXmlUtils.ReadEnum<SceneEventEffect.eEventType>(ele, "value");
                        // Param is set only together with the event type, so it stays null when
                        // 事件类型 is absent.
                        Param = MonoXmlUtils.ReadString(ele, "param");
                        _paramValue = MonoXmlUtils.ReadDoubleLevel(ele, "factor", passive);
                        break;
                    case "最大触发":
                        MaxTriggerCount = MonoXmlUtils.ReadUintLevel(ele, "value", passive);
                        break;
                    case "触发效果":
                        // Each child ID is resolved through ConfigManager and appended, so several
                        // 触发效果 elements accumulate.
                        foreach (SecurityElement node in ele.Children)
                        {
                            bool passiveLevel;
                            bool extraLevel;
                            var id = MonoXmlUtils.ReadID(node, "id", out passiveLevel, out extraLevel);
                            Effects.Add(ConfigManager.Instance.Get(ConfigManager.eConfigType.BattleEffectConfig, id, assets,0, passiveLevel ? true : passive) as BattleEffectConfig);
                        }
                        break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            var inst = new SceneEventEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
            inst.EventType = EventType;
            // MaxTriggerCount is combined with the instance's value via Add. The default constant
            // 0 is what gets added when no 最大触发 element exists.
            inst.MaxTriggerCount = inst.MaxTriggerCount.Add(MaxTriggerCount);
            inst.Effects.AddRange(Effects);
            inst.Param = Param;
            // ParamValue, read from the factor attribute, is added onto the instance's HpScale.
            inst.HpScale = inst.HpScale.Add(ParamValue);
            return inst;
        }

    }	
}
