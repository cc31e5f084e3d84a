namespace BattleSystem
{
    public class SkillConditionConfig : ConfigData
    {
        /// <summary>
        /// 技能Id
        /// </summary>
        public string id;
        /// <summary>
        /// 使用条件：每项为 [条件类型, 参数]，如 1 (eEnemyPerHp) 与 "50%"
        /// </summary>
        public string[][] skillConditions;
    }
}
