/*
 * Config record holding a string id plus int and string arrays named star2 and star3.
 */
namespace BattleSystem
{
    public class BattleSceneStarCalculateConfig:ConfigData
    {
        public string id;
        public int[] star2;
        public string[] star2Args;
        public int[] star3;
        public string[] star3Args;
    }
}
