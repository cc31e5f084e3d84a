/*
 * Counts occurrences of one chosen battle event and, on each trigger, spends every pending
 * occurrence by spawning a fresh copy of all configured effects onto the carrier. OnEffectStart
 * subscribes one handler chosen by EventType, on either the scene or the carrier, and OnEffectEnd
 * must unsubscribe the same pair. Handlers only bump _triggerCount; OnEffectTrigger does the
 * spawning and also drives the Time countdown. Param is read differently per event: a faction
 * filter string, an ally count, the literal "true", or a number of seconds. A non-zero
 * MaxTriggerCount limits the total number of spawns.
 */
namespace BattleSystem
{
    using System;
    using System.Collections.Generic;

    public class SceneEventEffect : ConfigurableEffect
    {
        public eEventType EventType;
        private List<BattleAvatar> _queryCache;
        private BattleAvatar _role;
        /// <summary>
        /// Occurrences recorded by handlers but not yet spent by OnEffectTrigger.
        /// </summary>
        private uint _triggerCount;
        /// <summary>
        /// Spawns left before the trigger reports false. This matters only when maxTriggerCount is
        /// non-zero: at 0 it wraps below zero on the first spawn and is never checked.
        /// </summary>
        private uint _remainingTriggerCount;
        public LevelVar<uint> MaxTriggerCount = LevelVar<uint>.ZERO;
        public List<BattleEffectConfig> Effects = new List<BattleEffectConfig>();
        public string Param;
        /// <summary>
        /// Ally threshold for AlliesRemain, parsed from Param and capped at 5.
        /// </summary>
        private int _countForAlliesRemain = 0;
        /// <summary>
        /// Direction for the Hp event: true fires above hpScale, false fires below it.
        /// </summary>
        private bool _hpMore = false;
        public LevelVar<double> HpScale = LevelVar<double>.ZERO;
        private double hpScale;
        private uint maxTriggerCount;

        public SceneEventEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB)
            : base(id, level, passiveLevel, extraLv, config, skillDB)
        {
            this._queryCache = new List<BattleAvatar>();
            this.cover = true;
        }

        /// <summary>
        /// Seconds left before the next IntervalGo for the Time event. It stays 0 for every other
        /// event, which keeps the countdown off.
        /// </summary>
        private double _timeIn = 0;

        public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
        {
            base.OnEffectStart(target, data);
            this.hpScale = this.HpScale.Get(this.Level, this.PassiveLevel, this.ExtraEffectLevel, caster.Data.FuseSkill);

            // _role must be set before the switch, because the AlliesRemain case below runs its
            // check immediately and that check queries _role.
            this._role = target;
            this._remainingTriggerCount = this.MaxTriggerCount.Get(this.Level, this.PassiveLevel, this.ExtraEffectLevel, caster.Data.FuseSkill);
            this.maxTriggerCount = this.MaxTriggerCount.Get(this.Level, this.PassiveLevel, this.ExtraEffectLevel, caster.Data.FuseSkill);

            switch (EventType)
            {
                case eEventType.Dead:
                    // Dead and UseSuperSkill listen on the whole scene, so any role's kill or
                    // skill use can count. The other cases listen only on the carrier.
                    target.Scene.AddEvent(BattleDef.eEvent.RoleKillTarget, this.OnRoleDeath);
                    return;

                case eEventType.UseSuperSkill:
                    target.Scene.AddEvent(BattleDef.eEvent.RoleSkillUse, this.OnRoleSkillUse);
                    return;

                case eEventType.Dodge:
                    target.AddEvent(BattleDef.eEvent.RoleBeHitDodge, this.OnDodge);
                    return;

                case eEventType.Block:
                    target.AddEvent(BattleDef.eEvent.RoleBlock, this.OnBlock);
                    return;

                case eEventType.BeCrit:
                    target.AddEvent(BattleDef.eEvent.RoleBeCrit, this.OnBeCrit);
                    return;
                case eEventType.AlliesRemain:
                    // int.Parse throws if Param is not an integer; Param "8" gives 5. The
                    // immediate check lets a side that already has few allies fire on the first
                    // trigger.
                    this._countForAlliesRemain = Math.Min(5, int.Parse(this.Param));
                    this.OnCheckAlliesRemain(null);
                    target.AddEvent(BattleDef.eEvent.RoleKillTarget, this.OnCheckAlliesRemain);
                    return;
                case eEventType.Hp:
                    target.AddEvent(BattleDef.eEvent.HpChange, this.OnHpChange);
                    // Only the exact string "true" selects the above-threshold test; any other
                    // Param selects the below-threshold test.
                    this._hpMore = (this.Param == "true") ? true : false;
                    return;
                case eEventType.AtkBeDodge:
                    target.AddEvent(BattleDef.eEvent.AtkBeDodge, this.AtkBeDodge);
                    return;
                case eEventType.AtkBeBlock:
                    target.AddEvent(BattleDef.eEvent.AtkBeBlock, this.AtkBeBlock);
                    return;
                case eEventType.AtkBeCrit:
                    target.AddEvent(BattleDef.eEvent.AtkBeCrit, this.AtkBeCrit);
                    return;
                case eEventType.BeHit:
                    target.AddEvent(BattleDef.eEvent.BeHit, this.BeHit);
                    return;

                case eEventType.Time:
                    target.AddEvent(BattleDef.eEvent.IntervalGo, this.Time);
                    // double.Parse throws if Param is not a number. A value of 0 or less leaves
                    // the countdown off.
                    this._timeIn = double.Parse(this.Param);
                    return;

                case eEventType.Revive:
                    target.AddEvent(BattleDef.eEvent.Revive, this.BeRevive);
                    return;

            }
        }

        private void BeRevive(object[] args)
        {
            BattleAvatar target = args[0] as BattleRole;
            bool valid = false;
            // Unlike OnRoleSkillUse, valid starts false here, so an unrecognised Param never
            // counts. Self compares Sid rather than object identity.
            switch (Param)
            {
                case "Enemy":
                    valid = (target.Faction != _role.Faction);
                    break;
                case "Allies":
                    valid = (target.Faction == _role.Faction);
                    break;
                case "Self":
                    valid = (target.Data.Sid == _role.Data.Sid);
                    break;
                case "All":
                    valid = true;
                    break;

            }
            if (valid)
            {
                _triggerCount++;
            }
        }

        private void AtkBeCrit(object[] args)
        {
            _triggerCount++;
        }

        private void BeHit(object[] args)
        {
            _triggerCount++;
        }

        private void AtkBeBlock(object[] args)
        {
            _triggerCount++;
        }

        private void AtkBeDodge(object[] args)
        {
            _triggerCount++;
        }

        private void Time(object[] args)
        {
            _triggerCount++;
        }

        private void OnHpChange(object[] args)
        {
            BattleRole target = args[0] as BattleRole;

            // Every HpChange while the ratio stays past the threshold adds a trigger, not only the
            // crossing. With hpScale 0.3 and _hpMore false, Hp 2000 of 10000 (0.2) counts on each
            // further change until HP reaches 3000 or more.
            if (this._hpMore && ((double)target.Data[BattleRoleDef.eRoleProp.Hp] / (double)target.Data[BattleRoleDef.eRoleProp.MaxHp]) > this.hpScale)
            {
                this._triggerCount++;
            }
            if (!this._hpMore && ((double)target.Data[BattleRoleDef.eRoleProp.Hp] / (double)target.Data[BattleRoleDef.eRoleProp.MaxHp]) < this.hpScale)
            {
                this._triggerCount++;
            }

        }

        private void OnCheckAlliesRemain(object[] args)
        {
            ((BattleRole)_role).GetInteractiveAvatars(BattleRoleDef.eRoleRelationType.Allies, this._queryCache);
            // Fires when the allies found are at or below the threshold: with threshold 2, finding
            // 2 allies counts and finding 3 does not. The cache is cleared afterwards so it starts
            // empty next time.
            if (_countForAlliesRemain >= this._queryCache.Count)
            {
                _triggerCount++;
            }
            _queryCache.Clear();
        }

        public override void OnEffectEnd(BattleAvatar target, BattleRoleData data)
        {
            base.OnEffectEnd(target, data);
            // Each case must mirror the subscription OnEffectStart made for the same EventType, on
            // the same object and event; otherwise the handler stays registered after the effect
            // ends.
            switch (this.EventType)
            {
                case eEventType.Dead:
                    target.Scene.RemoveEvent(BattleDef.eEvent.RoleKillTarget, this.OnRoleDeath);
                    return;

                case eEventType.UseSuperSkill:
                    target.Scene.RemoveEvent(BattleDef.eEvent.RoleSkillUse, this.OnRoleSkillUse);
                    return;

                case eEventType.Dodge:
                    target.RemoveEvent(BattleDef.eEvent.RoleBeHitDodge, this.OnDodge);
                    return;

                case eEventType.Block:
                    target.RemoveEvent(BattleDef.eEvent.RoleBlock, this.OnBlock);
                    return;

                case eEventType.BeCrit:
                    target.RemoveEvent(BattleDef.eEvent.RoleBeCrit, this.OnBeCrit);
                    return;

                case eEventType.AlliesRemain:
                    target.RemoveEvent(BattleDef.eEvent.RoleKillTarget, this.OnCheckAlliesRemain);
                    return;

                case eEventType.Hp:
                    target.RemoveEvent(BattleDef.eEvent.HpChange, this.OnHpChange);
                    return;

                case eEventType.AtkBeDodge:
                    target.RemoveEvent(BattleDef.eEvent.AtkBeDodge, this.AtkBeDodge);
                    return;
                case eEventType.AtkBeBlock:
                    target.RemoveEvent(BattleDef.eEvent.AtkBeBlock, this.AtkBeBlock);
                    return;
                case eEventType.AtkBeCrit:
                    target.RemoveEvent(BattleDef.eEvent.AtkBeCrit, this.AtkBeCrit);
                    return;
                case eEventType.BeHit:
                    target.RemoveEvent(BattleDef.eEvent.BeHit, this.BeHit);
                    return;
                case eEventType.Time:
                    target.RemoveEvent(BattleDef.eEvent.IntervalGo, this.Time);
                    return;

                case eEventType.Revive:
                    target.RemoveEvent(BattleDef.eEvent.Revive, this.BeRevive);
                    return;

            }
        }

        public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
        {
            bool result = base.OnEffectTrigger(target, data);
            // Time countdown: each trigger subtracts one frame's seconds. At or below zero it
            // dispatches IntervalGo on the carrier, which this effect's Time handler listens for,
            // and then reloads Param. With Param "2", the event fires once per 2 seconds of
            // triggers.
            if (_timeIn > 0)
            {
                _timeIn -= BattleDef.SecondsPerFrame;
                if (_timeIn <= 0)
                {
                    target.DispatchEvent(BattleDef.eEvent.IntervalGo);
                    this._timeIn = double.Parse(this.Param);
                }
            }

            // Each pending occurrence spawns one full set of Effects, all cast by this effect's
            // caster onto the carrier.
            while (_triggerCount > 0)
            {
                foreach (BattleEffectConfig config in Effects)
                {
                    BattleEffect effect = (BattleEffect)config.CreateInstance(Level, PassiveLevel, ExtraEffectLevel, this.SkillDB);
                    effect.Init(this.caster);
                    target.AddEffects(effect);
                }
                _triggerCount--;
                _remainingTriggerCount--;
                // With MaxTriggerCount 2 and three pending occurrences, the second spawn brings
                // the remaining count to 0 and returns false, leaving one occurrence unspent.
                if (this.maxTriggerCount != 0 && _remainingTriggerCount == 0)
                {
                    return false;
                }
            }
            return true;
        }

        protected void OnDodge(object[] args)
        {
            _triggerCount++;
        }

        protected void OnBlock(object[] args)
        {
            _triggerCount++;
        }

        protected void OnBeCrit(object[] args)
        {
            _triggerCount++;
        }

        protected void OnRoleSkillUse(object[] args)
        {
            BattleAvatar target = args[0] as BattleRole;
            BattleBehavior behavior = args[1] as BattleBehavior;
            bool valid = false;
            // Only the user's SuperSkill behaviour counts. args[0] is the role that used it and
            // args[1] is the behaviour used.
            valid = (behavior.ID == ((BattleRole)target).BattleBehaviors[BattleRole.eBehaviorType.SuperSkill].ID);
            if (!valid)
            {
                return;
            }
            // valid is already true at this point, so an unrecognised Param counts like All.
            switch (this.Param)
            {
                case "Enemy":
                    valid = (target.Faction != _role.Faction);
                    break;
                case "Allies":
                    valid = (target.Faction == _role.Faction);
                    break;
                case "Self":
                    valid = (target.Data.Sid == _role.Data.Sid);
                    break;
                case "All":
                    valid = true;
                    break;

            }
            if (valid)
            {
                _triggerCount++;
            }
        }

        protected void OnRoleDeath(object[] args)
        {
            // args[1] is the role that was killed. Self compares object identity, and the two
            // Except variants exclude the carrier itself.
            BattleAvatar target = args[1] as BattleAvatar;
            switch (this.Param)
            {
                case "Enemy":
                    {
                        if (target.Faction != this._role.Faction)
                        {
                            this._triggerCount++;
                        }
                        break;
                    }
                case "Allies":
                    {
                        if (target.Faction == this._role.Faction)
                        {
                            this._triggerCount++;
                        }
                        break;
                    }
                case "Self":
                    {
                        if (target == this._role)
                        {
                            this._triggerCount++;
                        }
                        break;
                    }
                case "All":
                    {
                        this._triggerCount++;
                        break;
                    }
                case "AlliesExceptSelf":
                    {
                        if (target.Faction == this._role.Faction && target != this._role)
                            this._triggerCount++;
                        break;
                    }
                case "AllExceptSelf":
                    {
                        if (target != this._role)
                            this._triggerCount++;
                        break;
                    }
            }
        }

        /// <summary>
        /// Selects which event OnEffectStart subscribes to. Each value needs a matching case in
        /// both OnEffectStart and OnEffectEnd; Dead listens for RoleKillTarget.
        /// </summary>
        public enum eEventType
        {
            Dead,
            UseSuperSkill,
            Dodge,
            Block,
            BeCrit,
            BeHit,
            AlliesRemain,
            Hp,
            AtkBeDodge,
            AtkBeBlock,
            AtkBeCrit,
            Time,
            Revive,
        }
    }
}
