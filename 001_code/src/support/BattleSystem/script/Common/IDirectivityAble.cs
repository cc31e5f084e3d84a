/*
 * Declares a readable and writable BattleAvatar target property for implementers.
 */
namespace BattleSystem
{
    public interface IDirectivityAble
    {
        BattleAvatar DirectivityTarget { get; set; } 
    }
}
