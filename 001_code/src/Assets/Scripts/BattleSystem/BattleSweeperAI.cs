/*
 * Turns a battle role into a single-use attacker of buildings. It reuses BattleAI but replaces
 * enemy detection with a check for a living aggro target. On its first Update it sets a
 * destination a configured distance ahead along x and strips every attack option except the normal
 * attack. It attacks only buildings whose flag matches the TargetFlag AI argument, then disposes
 * of the role shortly after the attack or as soon as any skill-config behavior ends.
 */
namespace BattleSystem 
{
	public class BattleSweeperAI :BattleAI
	{
		AtkChecker mAtkChecker;
		bool mIsBegin = false;
		public BattleSweeperAI () {
		}

		/// <summary>
		/// AIArgs must hold an integer TargetFlag, which is also handed to the aggro system along
		/// with the preference for buildings.
		/// </summary>
		public override void Init (BattleRole role)
		{
			base.Init (role);
			mAtkChecker = new AtkChecker ( role, Role.Data.DB.AIArgs["TargetFlag"].ToInt ());
			statusCheckers.Remove (ABS_ENEMY_DETECTED);
			SetStatusChecker (ABS_ENEMY_DETECTED, mAtkChecker);
			Role.Aggro.IgnorIsolation = false;
			Role.Aggro.BuildingFirst = true;
			Role.Aggro.CheckRoleFlagType = mAtkChecker.CheckFlag;
		}

		void onBegin()
		{
			Vector2f pos = Role.Pos;
			// Dis is read with double.Parse, so a missing or non-numeric value throws; the
			// destination always lies along +x, whatever the faction.
			pos.x += double.Parse (Role.Data.DB.AIArgs ["Dis"]);
			SetDestination (pos);
			//清除攻击行为
			Role.BattleBehaviors [BattleRole.eBehaviorType.AttackEx] = null;
			// With AttackEx cleared, the base attack handler always falls back to the normal
			// attack; with SuperSkill cleared, the super skill handler does nothing.
			Role.BattleBehaviors [BattleRole.eBehaviorType.Skill] = null;
			Role.BattleBehaviors [BattleRole.eBehaviorType.SuperSkill] = null;
			Role.Aggro.SetAlertRange(5f);
			Role.AddEvent (BattleDef.eBattleAvatarEvent.BehaviorEnd, onBehaviorEnd);
			//清除默认抉择的执行回调
			removeDecisionListener (AID_DEFAULT, OnIdleDecisionDone);
			// The replacement default handler only idles, so the role no longer turns to face the
			// enemy.
			AddDecisionListeners (AID_DEFAULT, DefaultDecision);
		}

		void onBehaviorEnd (object[] args )
		{
			// The end of any SkillConfigBehavior, such as the attack, disposes of the role; the
			// end of any other behavior is ignored.
			SkillConfigBehavior currentBehavior = args [1] as SkillConfigBehavior;
			if (currentBehavior == null)
				return;
			killMe ();
		}

		/// <summary>
		/// 攻击行为执行回调
		/// </summary>
		public override void OnAttackDecisionDone ()
		{
			// Attacks only a Building target that carries the configured flag, then schedules
			// disposal 0.1 seconds after the attack's Duration; any other target makes the role
			// idle.
			if(Role.Aggro.Target.Data.DB.RoleUnitType == BattleRoleDef.eRoleUnitType.Building &&
				Role.Aggro.Target.Data.DB.RoleFlagType == mAtkChecker.CheckFlag)
			{
				base.OnAttackDecisionDone ();
                Role.Scene.DelayFrameRun.AddSeconds(Role.BattleBehaviors[BattleRole.eBehaviorType.Attack].Duration + 0.1f, () => {
                    killMe();
                });
            }else
				Role.DoBehavior (new IdleBehavior ());

		}

		void DefaultDecision()
		{
			if (!Role.IsDispose) {
				Role.DoBehavior (new IdleBehavior ());
			}
		}
		/// <summary>
		/// 帧循环
		/// </summary>
		public override void Update ()
		{
			base.Update ();
			// onBegin runs once, on the first Update after Init has set Role, and only after the
			// statuses have been refreshed.
			if (!mIsBegin && Role != null) {
				mIsBegin = true;
				onBegin ();
			}
		}

		/// <summary>
		/// Disposal is deferred by one frame through the scene's delay queue instead of happening
		/// inside the current callback.
		/// </summary>
		void killMe()
		{
            // 延迟一帧执行
            Role.Scene.DelayFrameRun.Add(1, ()=> {
                Role.Dispose();
            });
        }

		public class AtkChecker : IStatusChecker
		{
			public BattleRole Role;
			public int CheckFlag = 0;
			public AtkChecker(BattleRole role, int checkFlag)
			{
				Role = role;
				CheckFlag = checkFlag;
			}
			/// <summary>
			/// True while the aggro target exists with Hp above 0; CheckFlag is not read here and
			/// is only handed to the aggro system in Init.
			/// </summary>
			public bool Check ()
			{
				return Role.Aggro.Target != null && Role.Aggro.Target.Data [BattleRoleDef.eRoleProp. Hp] > 0;
			}
		}
	}
}
