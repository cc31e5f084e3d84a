namespace BattleSystem
{
    /// <summary>
    /// 效果(buff, 伤害, 状态...)。加到角色身上后, 由角色在它的下一次 Update 中开始(OnEffectStart),
    /// 当帧触发一次, 之后每隔 Interval 触发一次(Interval 为 0 时每帧触发);
    /// 触发返回 false, 持续时间(Duration > 0)到了, 或被驱散(Disperse)时结束(OnEffectEnd)
    /// </summary>
    public class BattleEffect
    {
        protected BattleAvatar caster;
        protected bool cover;
        protected uint effectStatusMask;

        /// <summary>
        /// 距上次触发经过的时间, 第一次触发时为 0
        /// </summary>
        protected double LastTriggerPassed;

        public LevelVar<double> DurationL = LevelVar<double>.ZERO;
        public LevelVar<double> IntervalL = LevelVar<double>.ZERO;

        private double timePassed;
        private bool triggered;

        public BattleEffect(uint id)
        {
            ID = id;
        }

        public uint ID { get; set; }

        public BattleAvatar Caster
        {
            get { return caster; }
        }

        /// <summary>
        /// 持续时间(秒), 0 表示由触发结果决定何时结束
        /// </summary>
        public double Duration { get; set; }

        public double Interval { get; set; }

        /// <summary>
        /// 覆盖: 开始时替换同 ID 的旧效果(旧效果的 OnEffectCover 同意时)
        /// </summary>
        public bool Cover
        {
            get { return cover; }
            set { cover = value; }
        }

        /// <summary>
        /// 同 ID 最大叠加层数, 0 不限; 超出时最早的一层结束
        /// </summary>
        public uint MaxCount { get; set; }

        /// <summary>
        /// 效果存在期间角色带有的状态位
        /// </summary>
        public uint EffectStatusMask
        {
            get { return effectStatusMask; }
            set { effectStatusMask = value; }
        }

        public uint EffectGroupMask { get; set; }

        /// <summary>
        /// 大招释放期间暂停
        /// </summary>
        public bool SuperSkillPause { get; set; }

        public bool ForceEffect { get; set; }

        public bool ForceDisplay { get; set; }

        public bool TimeControl { get; set; }

        /// <summary>
        /// 驱散: 在角色下一次更新时结束
        /// </summary>
        public bool Disperse { get; set; }

        public void Init(BattleAvatar caster)
        {
            this.caster = caster;
        }

        public virtual void OnEffectStart(BattleAvatar target, BattleRoleData data)
        {
        }

        /// <summary>
        /// 返回 false 时效果结束
        /// </summary>
        public virtual bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
        {
            return true;
        }

        public virtual void OnEffectEnd(BattleAvatar target, BattleRoleData data)
        {
        }

        /// <summary>
        /// 同 ID 的 incomingEffect 要覆盖本效果, 返回 true 时本效果结束
        /// </summary>
        public virtual bool OnEffectCover(BattleEffect incomingEffect)
        {
            return true;
        }

        /// <summary>
        /// 角色每帧调用一次; 返回 false 时效果结束
        /// </summary>
        internal bool Update(BattleAvatar target, double deltaTime)
        {
            if (triggered)
            {
                timePassed += deltaTime;
                LastTriggerPassed += deltaTime;
                if (Duration > 0 && timePassed >= Duration)
                {
                    return false;
                }
                if (LastTriggerPassed < Interval)
                {
                    return true;
                }
            }
            triggered = true;
            bool keep = OnEffectTrigger(target, target.Data);
            LastTriggerPassed = 0;
            return keep;
        }
    }
}
