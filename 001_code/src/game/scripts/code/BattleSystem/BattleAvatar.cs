/*
 * A battle unit that holds position, facing, faction, role data, one current behavior, the effects
 * on it and two event tables. Each Update runs in a fixed order: it starts queued effects,
 * advances every started effect and ends those that are finished, and then advances the current
 * behavior. A behavior changes through DoBehavior, or falls back to the default behavior when it
 * ends. Effects are grouped by ID into lists of stacked layers. statusMask is the OR of the status
 * bits of all started effects; adding an effect sets its bits and ending one rebuilds the mask.
 * Init must run before Update, DoBehavior or Dispose, because they use CurrentBehavior.
 */
using System.Collections.Generic;

namespace BattleSystem
{
    /// <summary>
    /// 战斗单位: 位置朝向, 阵营, 数据, 当前行为与行为切换, 身上的效果, 事件
    /// </summary>
    public class BattleAvatar
    {
        public Vector2f Pos;
        public Vector2f Dir;
        /// <summary>
        /// BattleScene uses this value as the index into RolesDic, so it is 0 or 1 there.
        /// </summary>
        public int Faction;

        protected BattleRoleData data;
        /// <summary>
        /// Set in startEffect and rebuilt in endEffect, so a bit stays set while any started effect
        /// still carries it.
        /// </summary>
        protected uint statusMask;
        protected bool active;

        /// <summary>
        /// 已开始的效果, 按效果 ID 分组(同组为叠加的层)
        /// </summary>
        protected Dictionary<uint, LinkedList<BattleEffect>> effects = new Dictionary<uint, LinkedList<BattleEffect>>();

        // 已加入, 在下一次 Update 开始的效果
        private readonly List<BattleEffect> addedEffects = new List<BattleEffect>();

        /// <summary>
        /// Restarted each time a behavior ends on its own, and the same instance is reused every
        /// time.
        /// </summary>
        private BattleBehavior defaultBehavior;
        /// <summary>
        /// Seconds since the current behavior started. It grows by SecondsPerFrame on each
        /// updateBehavior call.
        /// </summary>
        private double behaviorTime;
        /// <summary>
        /// Index of the next AwakeTimes entry still to fire for the current behavior.
        /// </summary>
        private int awakeIndex;

        private readonly BattleEventTable<BattleDef.eEvent> events = new BattleEventTable<BattleDef.eEvent>();
        private readonly BattleEventTable<BattleDef.eBattleAvatarEvent> avatarEvents = new BattleEventTable<BattleDef.eBattleAvatarEvent>();

        public BattleBehavior CurrentBehavior { get; protected set; }

        public bool IsDispose { get; set; }

        public bool Active
        {
            get { return active; }
            set { active = value; }
        }

        public uint StatusMask
        {
            get { return statusMask; }
        }

        public string Uid { get; set; }

        public virtual BattleRoleData Data
        {
            get { return data; }
            set { data = value; }
        }

        public virtual BattleScene Scene { get; set; }

        /// <summary>
        /// defaultBehavior: 开始时和每个行为结束后执行的行为
        /// </summary>
        public virtual void Init(BattleBehavior defaultBehavior)
        {
            this.defaultBehavior = defaultBehavior;
            active = true;
            // The avatar starts in the default behavior, and a BehaviorStart event is sent for it.
            startBehavior(defaultBehavior);
        }

        public virtual void Update()
        {
            // Count is read on every pass, so an effect queued by an OnEffectStart callback during
            // this loop is started in the same loop.
            for (int i = 0; i < addedEffects.Count; i++)
            {
                startEffect(addedEffects[i]);
            }
            addedEffects.Clear();

            // Effects added during this pass only go into addedEffects, so the dictionary does not
            // change while it is being enumerated.
            foreach (KeyValuePair<uint, LinkedList<BattleEffect>> kv in effects)
            {
                LinkedListNode<BattleEffect> node = kv.Value.First;
                while (node != null)
                {
                    // next is read before the node can be removed, because a removed
                    // LinkedListNode no longer links to the rest of the list.
                    LinkedListNode<BattleEffect> next = node.Next;
                    if (updateEffectRemovePredicate(node.Value))
                    {
                        endEffect(kv.Value, node.Value);
                    }
                    node = next;
                }
            }

            // Behaviors run after effects, so they see the status bits set or cleared earlier in
            // this frame.
            updateBehavior();
        }

        /// <summary>
        /// 执行行为。同 ID 的行为正在执行时刷新它; 否则当前行为同意被打断(或强制打断)时结束它并开始新行为
        /// </summary>
        public virtual bool DoBehavior(BattleBehavior behavior, bool forceInterrupt = false)
        {
            // A null behavior, or one whose start check fails, is refused with no change to the
            // current behavior.
            if (behavior == null || !behavior.StartConditionCheck(this))
            {
                return false;
            }
            // The running instance is kept and refreshed. The incoming instance is only passed to
            // it as an argument and is not started.
            if (CurrentBehavior.ID == behavior.ID)
            {
                CurrentBehavior.OnBehaviorRefresh(this, behavior);
                return true;
            }
            // forceInterrupt skips the current behavior's veto.
            if (!forceInterrupt && !CurrentBehavior.OnBehaviorInterrupt(behavior))
            {
                return false;
            }
            // The old behavior gets OnBehaviorEnd and its BehaviorEnd event before the new one
            // starts.
            endBehavior();
            startBehavior(behavior);
            return true;
        }

        /// <summary>
        /// 每帧对每个效果调用: 推进效果, 返回 true 时效果结束并移除
        /// </summary>
        protected virtual bool updateEffectRemovePredicate(BattleEffect effect)
        {
            // The || stops early, so a dispersed effect ends without being triggered again.
            // Effects always step by SecondsPerFrame, whatever dt the scene uses.
            return effect.Disperse || !effect.Update(this, BattleDef.SecondsPerFrame);
        }

        /// <summary>
        /// 加入效果, 在下一次 Update 中开始
        /// </summary>
        public virtual void AddEffects(params BattleEffect[] effects)
        {
            // Effects queued after Update's start loop wait until the following Update.
            addedEffects.AddRange(effects);
        }

        public bool StatusCheck(uint mask)
        {
            // True when any bit of mask is set. For example, statusMask 0x2 with mask 0x6 gives
            // true, and with mask 0x4 gives false.
            return (statusMask & mask) != 0;
        }

        public void LookAt(Vector2f pos)
        {
            // Dir points from the avatar's own position toward pos.
            Dir = (pos - Pos).NormalizeLocal();
        }

        public virtual void Dispose()
        {
            // A second Dispose call returns here and does nothing.
            if (IsDispose)
            {
                return;
            }
            IsDispose = true;
            active = false;
            // The current behavior gets OnBehaviorEnd, but no BehaviorEnd event is sent and the
            // default behavior is not restarted.
            CurrentBehavior.OnBehaviorEnd(this);
            // Effects that were queued but not started are dropped, so they get neither
            // OnEffectStart nor OnEffectEnd.
            addedEffects.Clear();
            foreach (KeyValuePair<uint, LinkedList<BattleEffect>> kv in effects)
            {
                // Each layer is ended through endEffect, so every started effect gets OnEffectEnd
                // and an EffectCountChange event.
                while (kv.Value.Count > 0)
                {
                    endEffect(kv.Value, kv.Value.First.Value);
                }
            }
        }

        // a, b: 调用处都为 false, 不起作用
        public void AddEvent(BattleDef.eEvent e, GameEventHandler h, bool a = false, bool b = false)
        {
            events.Add(e, h);
        }

        public void AddEvent(BattleDef.eBattleAvatarEvent e, GameEventHandler h, bool a = false, bool b = false)
        {
            avatarEvents.Add(e, h);
        }

        /// <summary>
        /// h 为 null 时移除该事件的全部监听
        /// </summary>
        public void RemoveEvent(BattleDef.eEvent e, GameEventHandler h = null)
        {
            events.Remove(e, h);
        }

        public void RemoveEvent(BattleDef.eBattleAvatarEvent e, GameEventHandler h = null)
        {
            avatarEvents.Remove(e, h);
        }

        public void DispatchEvent(BattleDef.eEvent e, params object[] args)
        {
            events.Dispatch(e, args);
        }

        public void DispatchEvent(BattleDef.eBattleAvatarEvent e, params object[] args)
        {
            avatarEvents.Dispatch(e, args);
        }

        private void startBehavior(BattleBehavior behavior)
        {
            // Resetting the time and the awake index makes the new behavior's time points count
            // from its own start.
            CurrentBehavior = behavior;
            behaviorTime = 0;
            awakeIndex = 0;
            behavior.OnBehaviorStart(this);
            // Listeners receive the avatar as args[0] and the behavior as args[1]. BattleScene
            // reads args[1].
            DispatchEvent(BattleDef.eBattleAvatarEvent.BehaviorStart, this, behavior);
        }

        private void endBehavior()
        {
            BattleBehavior behavior = CurrentBehavior;
            behavior.OnBehaviorEnd(this);
            DispatchEvent(BattleDef.eBattleAvatarEvent.BehaviorEnd, this, behavior);
        }

        private void updateBehavior()
        {
            BattleBehavior behavior = CurrentBehavior;
            // Time advances before the activity runs, so on the first update behaviorTime is
            // already one frame step, and an awake time of 0 fires on that first update.
            behaviorTime += BattleDef.SecondsPerFrame;
            bool alive = true;
            // With no awake times, the activity runs once per frame and gets the elapsed time.
            if (behavior.AwakeTimes.Count == 0)
            {
                alive = behavior.OnBehaviorActivity(this, behaviorTime);
            }
            else
            {
                // Fires every awake time reached this frame, in order, and passes the scheduled
                // time rather than behaviorTime. It stops when an activity returns false or when
                // an activity has switched to another behavior.
                while (alive && behavior == CurrentBehavior && awakeIndex < behavior.AwakeTimes.Count && behavior.AwakeTimes[awakeIndex] <= behaviorTime)
                {
                    alive = behavior.OnBehaviorActivity(this, behavior.AwakeTimes[awakeIndex++]);
                }
            }
            // 活动中可能已换了行为
            if (behavior == CurrentBehavior && (!alive || behavior.Duration > 0 && behaviorTime >= behavior.Duration))
            {
                endBehavior();
                // The default behavior also restarts itself when it ends.
                startBehavior(defaultBehavior);
            }
        }

        private void startEffect(BattleEffect effect)
        {
            LinkedList<BattleEffect> list;
            // The group for an ID is created the first time that ID starts, and it stays in the
            // dictionary even after it becomes empty.
            if (!effects.TryGetValue(effect.ID, out list))
            {
                list = new LinkedList<BattleEffect>();
                effects.Add(effect.ID, list);
            }
            // OnEffectStart runs before covering and the stack limit are applied, and before the
            // effect joins the list, so the effect never covers or evicts itself.
            effect.OnEffectStart(this, Data);
            if (effect.Cover)
            {
                LinkedListNode<BattleEffect> node = list.First;
                while (node != null)
                {
                    LinkedListNode<BattleEffect> next = node.Next;
                    // Each older effect with the same ID decides for itself; only those that
                    // return true end.
                    if (node.Value.OnEffectCover(effect))
                    {
                        endEffect(list, node.Value);
                    }
                    node = next;
                }
            }
            // Ends the oldest layers until there is room. For example, with MaxCount 3 and 3
            // layers present, the first layer ends and the new effect becomes the third. MaxCount
            // 0 means no limit.
            while (effect.MaxCount > 0 && list.Count >= effect.MaxCount)
            {
                endEffect(list, list.First.Value);
            }
            list.AddLast(effect);
            statusMask |= effect.EffectStatusMask;
            DispatchEvent(BattleDef.eBattleAvatarEvent.EffectStart, this, effect);
            // Listeners receive the avatar, the effect ID and the new number of layers for that
            // ID.
            DispatchEvent(BattleDef.eBattleAvatarEvent.EffectCountChange, this, effect.ID, list.Count);
        }

        private void endEffect(LinkedList<BattleEffect> list, BattleEffect effect)
        {
            list.Remove(effect);
            // The mask is rebuilt from scratch because other effects can share bits. If two
            // effects both carry 0x4, ending one of them keeps 0x4 set.
            statusMask = 0;
            foreach (KeyValuePair<uint, LinkedList<BattleEffect>> kv in effects)
            {
                foreach (BattleEffect e in kv.Value)
                {
                    statusMask |= e.EffectStatusMask;
                }
            }
            // OnEffectEnd runs after the effect has been removed and the mask rebuilt, so during
            // it the avatar keeps only the bits that other effects still hold.
            effect.OnEffectEnd(this, Data);
            DispatchEvent(BattleDef.eBattleAvatarEvent.EffectCountChange, this, effect.ID, list.Count);
        }
    }

    /// <summary>
    /// 事件监听表(BattleAvatar 和 BattleScene 共用)
    /// </summary>
    internal class BattleEventTable<T>
    {
        /// <summary>
        /// Event key to its listeners, kept in the order they were added.
        /// </summary>
        private readonly Dictionary<T, List<GameEventHandler>> handlers = new Dictionary<T, List<GameEventHandler>>();

        public void Add(T e, GameEventHandler h)
        {
            List<GameEventHandler> list;
            if (!handlers.TryGetValue(e, out list))
            {
                list = new List<GameEventHandler>();
                handlers.Add(e, list);
            }
            // The same handler can be added twice, and it is then called twice per dispatch.
            list.Add(h);
        }

        public void Remove(T e, GameEventHandler h)
        {
            List<GameEventHandler> list;
            if (handlers.TryGetValue(e, out list))
            {
                if (h == null)
                {
                    list.Clear();
                }
                else
                {
                    // List.Remove takes out only the first handler that is equal to h.
                    list.Remove(h);
                }
            }
        }

        // 监听中增删监听不影响本次派发
        public void Dispatch(T e, object[] args)
        {
            List<GameEventHandler> list;
            // Listeners are called in the order they were added, and each gets the same args
            // array.
            if (handlers.TryGetValue(e, out list) && list.Count > 0)
            {
                foreach (GameEventHandler h in list.ToArray())
                {
                    h(args);
                }
            }
        }
    }
}
