/*
 * Skill-upgrade config record derived from ConfigData with no behavior. It holds a string id, flat
 * double arrays, and jagged string and double arrays.
 */
namespace BattleSystem
{
    public class BattleSkillUpConfig : ConfigData
    {
        public string id;
        public double[] cd;
        public double[] xpAdd;
        public double[] additionalValue;
        public string[][] hurt;
        public string[] buffSid;
        public double[] buffDuration;
        public string[][] buffPropValue;
        public double[][] buffScriptArgs;
        public double[] skillScriptArgs;
        public double[] forceUpValue;
    }
}
