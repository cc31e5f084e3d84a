/*
 * Stillness effect with a duration of 1, cover turned on and the Air status mask. Its start hook
 * only calls the base start.
 */
namespace BattleSystem
{
    //stillness effect
    public class StillnessEffect : BattleEffect
    {
        public StillnessEffect() : base((uint) BattleEffectDef.eEffectType.Stillness)
        {
            Duration = 1;
            cover = true;
            this.EffectStatusMask = (uint) BattleEffectDef.eEffectStatusMask.Air;
        }

        public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
        {
            base.OnEffectStart(target, data);
        }
    }
}
