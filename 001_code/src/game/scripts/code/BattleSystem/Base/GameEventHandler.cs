/*
 * Event callback that receives its arguments as an untyped object array.
 */
namespace BattleSystem {
    public delegate void GameEventHandler(object[] args);
}
