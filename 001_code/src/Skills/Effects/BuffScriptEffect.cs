/*
 * Reads the parameter block of a buff effect config into a list of property modifiers and hands
 * that list to each BuffEffect it creates. FromScript_mono has to run first: it fills
 * AllPropertys. CreateInstance then copies the list into every new effect, together with the
 * config's status mask.
 */
using System.Collections.Generic;

namespace BattleSystem
{
    public class Buff : BattleEffectConfig.EffectConfigs
    {
        /// <summary>
        /// Nothing in this class clears the list, so it gains entries on every call to
        /// FromScript_mono.
        /// </summary>
        private List<BuffEffect.Propertys> allPropertys = new List<BuffEffect.Propertys>();
        public List<BuffEffect.Propertys> AllPropertys { get { return allPropertys; } }

        public Buff(HashSet<string> assets) : base(assets) { }
        public override void FromScript_mono(object script, bool passive)
        {
            System.Security.SecurityElement mono = (System.Security.SecurityElement)script;
            System.Security.SecurityElement argObject = mono.SearchForChildByTag("脚本参数");
            // Gathers the loose 属性名称, 属性值 and 乘法加成 elements into one modifier. If a tag repeats,
            // the later element overwrites the earlier value.
            BuffEffect.Propertys singleProp;
            singleProp = new BuffEffect.Propertys();
            foreach (System.Security.SecurityElement scriptObj in argObject.Children)
            {
                switch (scriptObj.Tag)
                {
                    case "属性名称":
                        singleProp.Property = (BattleRoleDef.eRoleProp)Mono.Xml.MonoXmlUtils.ReadEnum(
                            scriptObj, "value", typeof(BattleRoleDef.eRoleProp));
                        break;

                    case "属性值":
                        singleProp.PropertyValue = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(scriptObj, "value", passive);
                        break;

                    case "乘法加成":
                        singleProp.MultBuff = Mono.Xml.MonoXmlUtils.ReadBool(scriptObj, "value");
                        break;
                    // Each buff element is complete on its own and adds its own modifier right
                    // away. Any number of them can sit beside the single loose modifier.
                    case "buff":
                        BuffEffect.Propertys buffProp = new BuffEffect.Propertys();
                        buffProp.Property = (BattleRoleDef.eRoleProp)Mono.Xml.MonoXmlUtils.ReadEnum(scriptObj, "propName",
                                                typeof(BattleRoleDef.eRoleProp));
                        buffProp.PropertyValue = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(scriptObj, "propValue", passive);
                        buffProp.MultBuff = Mono.Xml.MonoXmlUtils.ReadBool(scriptObj, "mult");
                        buffProp.IsSet = Mono.Xml.MonoXmlUtils.ReadBool(scriptObj, "isSet");
                        AllPropertys.Add(buffProp);
                        break;
                }
            }
            // The loose modifier is kept only when its Property is not Null. It is added after the
            // loop, so it follows every buff entry in the list.
            if (singleProp.Property != BattleRoleDef.eRoleProp.Null)
            {
                AllPropertys.Add(singleProp);
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            BuffEffect newEffect = new BuffEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
            newEffect.AllPropertys.AddRange(AllPropertys);
            newEffect.EffectStatusMask = effect.EffectStatusMask;
            return newEffect;
        }

    }
}
