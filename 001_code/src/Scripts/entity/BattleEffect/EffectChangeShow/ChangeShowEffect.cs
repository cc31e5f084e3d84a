/*
 * Switches a target's displayed effect according to how many stacks of one watched effect it
 * carries. Starting the effect subscribes OnEffectCountChange to the target's EffectCountChange
 * event. Each count update picks the highest threshold in EffectCounts that the count reaches and
 * dispatches ShowEffectChange with the matching entry of EffectPaths. Ending unsubscribes and
 * dispatches an empty path to clear the display.
 */
namespace BattleSystem
{
	public class ChangeShowEffect : ConfigurableEffect
	{
		public uint TestingId;

		public string[] EffectPaths;
		
		public string[] EffectCounts;

		/// <summary>
		/// Index plus one of the threshold currently shown, or 0 when nothing is shown. It lets
		/// repeated counts at the same stage skip the dispatch.
		/// </summary>
		private int _stage = 0;

		public ChangeShowEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDb) : base(id, level, passiveLevel, extraLv, config, skillDb)
		{
			
		}

		public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
		{
			base.OnEffectStart(target, data);

			target.AddEvent(BattleDef.eBattleAvatarEvent.EffectCountChange, OnEffectCountChange);
		}

		public override void OnEffectEnd(BattleAvatar target, BattleRoleData data)
		{
			base.OnEffectEnd(target,  data);
			
			if (!target.IsDispose)
			{
				target.RemoveEvent(BattleDef.eBattleAvatarEvent.EffectCountChange, OnEffectCountChange);
				target.DispatchEvent(BattleDef.eBattleAvatarEvent.ShowEffectChange, "", true);
			}
		}

		private void OnEffectCountChange(object[] args)
		{
			// Event arguments are read by position: avatar, effect id, current count. Updates for
			// other effect ids are ignored.
			uint id = (uint) args[1];

			if (id != TestingId)
			{
				return;
			}
			
			var target = (BattleAvatar)args[0];
			int curCount = (int)args[2];
			
			// A count of zero resets the stage and clears the display with an empty path.
			if (curCount == 0)
			{
				_stage = 0;
				if (!target.IsDispose)
				{
					target.DispatchEvent(BattleDef.eBattleAvatarEvent.ShowEffectChange, "", true);
				}
			}
			else  
			{
				// Scans from the last threshold down and stops at the first one reached. With
				// thresholds {1,3,5} and a count of 4, the scan stops at index 1, shows
				// EffectPaths[1] and sets _stage to 2. A count below every threshold matches
				// nothing and leaves the display unchanged.
				for (int i = EffectCounts.Length - 1; i >= 0; --i)
				{
					if (curCount >= int.Parse(EffectCounts[i]))
					{
						if (_stage != i + 1)
						{
							if (!target.IsDispose)
							{
								target.DispatchEvent(BattleDef.eBattleAvatarEvent.ShowEffectChange, EffectPaths[i], false);
							}

							_stage = i + 1;
						}
						break;
					}
				}
			}

		}
	}
}
