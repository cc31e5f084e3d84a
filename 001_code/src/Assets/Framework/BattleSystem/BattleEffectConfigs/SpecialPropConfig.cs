/*
 * Reads which special property to change and three level-scaled numbers (a fixed value, a factor
 * and a set factor), then adds them onto a SpecialPropEffect. Each number defaults to a constant 0
 * and Prop defaults to None. A script that omits a tag leaves that value at its default.
 */
using System.Collections.Generic;
using System.Security;
using Mono.Xml;


namespace BattleSystem
{
    public class SpecialProp : BattleEffectConfig.EffectConfigs
    {

        public BattleRoleDef.SpecialProp Prop
        {
            get { return this._prop; }
            private set { this._prop = value; }
        }
        private BattleRoleDef.SpecialProp _prop;

        public LevelVar<double> SpecialFactorValue
        {
            get { return _specialFactorValue; }
        }

        public LevelVar<double> SpecialFixed
        {
            get { return _specialFixed; }
        }

        public LevelVar<double> SpecialFactor
        {
            get { return _specialFactor; }
        }

        private LevelVar<double> _specialFixed = new ConstantLevelVar<double>(0);

        private LevelVar<double> _specialFactor = new ConstantLevelVar<double>(0);

        private LevelVar<double> _specialFactorValue = new ConstantLevelVar<double>(0);

        public SpecialProp(HashSet<string> assets)
            : base(assets)
        {
            // None is kept when the script has no 改变属性 element.
            Prop = BattleRoleDef.SpecialProp.None;
        }
        public override void FromScript_mono(object script, bool passive)
        {
            var se = (SecurityElement)script;
            var parameter = se.SearchForChildByTag("脚本参数");
            // Tags map one to one: 固定值 to SpecialFixed, 系数 to SpecialFactor and 设定系数 to
            // SpecialFactorValue. Unknown tags are ignored, and a repeated tag keeps its last
            // value.
            foreach (SecurityElement ele in parameter.Children)
            {
                switch (ele.Tag)
                {
                    case "改变属性":
                        Prop = (BattleRoleDef.SpecialProp)ele.ReadEnum("value", typeof(BattleRoleDef.SpecialProp));
                        break;
                    case "固定值":
                        _specialFixed = MonoXmlUtils.ReadDoubleLevel(ele, "value", passive);
                        break;
                    case "系数":
                        _specialFactor = MonoXmlUtils.ReadDoubleLevel(ele, "value", passive);
               
                        break;
                    case "设定系数":
                        _specialFactorValue = MonoXmlUtils.ReadDoubleLevel(ele, "value", passive);
                        break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            var inst = new SpecialPropEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
            inst.Prop = Prop;
            // Each number is combined with the instance's existing one via Add rather than
            // overwriting it, while Prop is assigned directly.
            inst.SpecialFixed = inst.SpecialFixed.Add(_specialFixed);
            inst.SpecialFactor = inst.SpecialFactor.Add(_specialFactor);
            inst.SpecialFactorValue = inst.SpecialFactorValue.Add(_specialFactorValue);
            return inst;
        }

    }	
}
