/*
 * Skill config record derived from ConfigData. It carries only public fields and no logic: scalar
 * settings, enum selectors, flat double arrays, and nested arrays. Every field without an
 * initializer starts at its C# default of null, zero or false.
 */
namespace BattleSystem
{
    public class BattleSkillConfig : ConfigData
    {
        public string id;
        public string name;
        public double[] cd;
        public int[] xpAdd;

        public eBattleSkillUseType useType;
        public double starSkillDis;

        public double[] adjustCameraSize;
        public eBattleSkillType type;
        public eBattleSkillHurtType hurtType;
        public double[] additionalValue;
        public bool stopTargetSkill;
        /// <summary>
        /// These are jagged arrays, so each inner array has its own length. Rows of hurtValue,
        /// hurtDis, filter, changePos and hitForce need not match in size.
        /// </summary>
        public string[][] hurtValue;
        public double[][] hurtDis;

        public eBattleSkillHurtDir hurtDir;
        public double[] moveToTargetDis;
        public bool isMoveToTargetDisBack;

        public double[] moveFixedDis;

        public double[][] filter;

        public int hitMaxCount;
        public double[] hurtDelay;
        public double[] bulletDelay;

        //改变位置
        public double[][] changePos;
        //技能频道
        public double duration;
        public double[][] hitForce;
        public int effectLevel;
        //脚本
        public string script;
        //脚本参数
        public string[] scriptArgs;
        public string[] effectHitEnemy;
        public string actionName;
    }
}
