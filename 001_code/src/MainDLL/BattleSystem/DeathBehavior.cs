/*
 * Handles a role's death. If the avatar carries the revive status, the behavior only lasts two
 * seconds. Otherwise it zeroes the avatar's Xp, attaches a DeathEffect and raises RoleDeath with
 * the Xp held before the reset. In GuardAthena scenes, once no role of the dead avatar's faction
 * has Hp above zero, every role in the scene gets its God property set to 15. The behavior refuses
 * every interruption.
 */
namespace BattleSystem
{
    //context of death
    public class DeathBehavior : BattleBehavior
    {
        public DeathBehavior() : base((uint) BattleRoleDef.eBehaviorType.Death)
        {
        }

        public override void OnBehaviorStart(BattleAvatar avatar)
        {
            base.OnBehaviorStart(avatar);

            //check if avatar has revive flag
            if (avatar.StatusCheck((uint) BattleEffectDef.eEffectStatusMask.Revive))
            {
                Duration = 2f;
            }
            else
            {
                Duration = 0;
                // Xp is read before it is reset so that the event can report the amount lost.
                long rage = avatar.Data[BattleRoleDef.eRoleProp.Xp];

                avatar.Data.Set(BattleRoleDef.eRoleProp.Xp, 0);

                DeathEffect death = new DeathEffect();
                death.Init(avatar);
                avatar.AddEffects(death);
                if (avatar.Scene.DB.type == eSceneType.GuardAthena)
                {
                    var campRoles = avatar.Scene.Query(avatar.Faction);
                    bool allDead = true;
                    for (int i = 0; i < campRoles.Count; i++)
                    {
                        if (campRoles[i].Data[BattleRoleDef.eRoleProp.Hp] > 0)
                        {
                            allDead = false;
                            break;
                        }
                    }

                    if (allDead)
                    {
                        for (int i = 0; i < avatar.Scene.RolesDic.Length; i++)
                        {
                            foreach (var item in avatar.Scene.RolesDic[i].Values)
                            {
                                item.Data.Set(BattleRoleDef.eRoleProp.God, 15);
                            }
                        }
                    }
                }

                avatar.DispatchEvent(BattleDef.eEvent.RoleDeath, avatar, rage);

            }
        }

        public override bool OnBehaviorInterrupt(BattleBehavior incomingBehavior)
        {
            return false;
        }
    }
}
