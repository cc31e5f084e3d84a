/*
 * Config record, keyed by id, holding cooldown-ratio tables and property maps for camp 0 and camp
 * 1.
 */
namespace BattleSystem
{
    public class BattlePropAdditionalConfig : ConfigData
    {
        public string id;
        public double[][] camp0CDRatio;
        public System.Collections.Generic.Dictionary<string, string> camp0Prop;
        public double[][] camp1CDRatio;
        public System.Collections.Generic.Dictionary<string, string> camp1Prop;

    }
}
