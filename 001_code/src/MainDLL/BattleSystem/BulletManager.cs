/*
 * Keeps the live list of DummyRole objects and advances them once per frame. AddDummyRole resets
 * each role's clock, pushing bullets back by their delay, then runs its start hook and stores it.
 * Update ticks each role through UpdateFunc and drops those it reports finished, while Clear ends
 * and drops every role, so the end hook runs as a role leaves the list.
 */
using System;
using System.Collections.Generic;

namespace BattleSystem
{
    //	Manager to update all instance of dummy roles
    public class BulletManager
    {
        public void AddDummyRole(DummyRole dummyRole)
        {
            // A role with no caster is rejected before any of its state is touched.
            if (dummyRole.Caster == null)
            {
                throw new Exception($"Uninitialized DummyRole added!");
            }

            dummyRole.TimePassed = 0;
            if (dummyRole is Bullet)
            {
                // A Bullet starts with a negative clock, so its TimeOut window opens only after
                // the delay: a DelayTime of 0.5 gives TimePassed -0.5.
                dummyRole.TimePassed -= (dummyRole as Bullet).DelayTime;
            }

            dummyRole.OnDummyRoleStart();
            DummyRoles.Add(dummyRole);
        }

        //Core method to update all dummy roles and remove dead ones
        private bool UpdateFunc(DummyRole dummyRole)
        {
            // The clock advances before Update runs, so TimeOut is checked against the new value.
            dummyRole.TimePassed += BattleDef.SecondsPerFrame;
            // A role stays while Update returns true and either TimeOut is 0, meaning no limit, or
            // the clock has not passed it; returning true makes RemoveAll drop it after its end
            // hook.
            if (dummyRole.Update() && (dummyRole.TimeOut == 0 || (dummyRole.TimePassed <= dummyRole.TimeOut)))
            {
                return false;
            }

            dummyRole.OnDummyRoleEnd();
            return true;
        }

        public void Update()
        {
            DummyRoles.RemoveAll(UpdateFunc);
        }

        public void Clear()
        {
            DummyRoles.RemoveAll((DummyRole role) =>
            {
                role.OnDummyRoleEnd();
                return true;
            });
        }

        protected List<DummyRole> DummyRoles = new List<DummyRole>();
    }
}
