namespace BattleSystem
{
    public class BattleSceneConfig : ConfigData
    {
        /// <summary>
        /// 场景Id
        /// </summary>
        public string id;
        /// <summary>
        /// 场景类型
        /// </summary>
        public eSceneType type;
        /// <summary>
        /// 空气墙位置信息
        /// </summary>
        public double[] width;
        public double[] height;
        /// <summary>
        /// 战斗时间
        /// </summary>
        public int time;
        /// <summary>
        /// 出生点
        /// </summary>
        public double[] birthPoint;
        /// <summary>
        /// 场景脚本
        /// </summary>
        public string script;
        /// <summary>
        /// 场景脚本参数
        /// </summary>
        public string scriptArgs;
        /// <summary>
        /// 是否自动战斗
        /// </summary>
        public int autoBattle;
    }
}
