/// <summary>
/// 场景编辑数据的类型
/// </summary>
public enum eSceneEditorDataType { None }

/// <summary>
/// 场景编辑数据的战斗模式
/// </summary>
public enum eSceneEditorData_BattleMode { None }

/// <summary>
/// 场景编辑数据的参数名: 数值, 向量, 字符串, 物体
/// </summary>
public enum eSceneDataFloatName { None }
/// <summary>
/// Each name enum holds only None, which the Example and the tests use as the key.
/// </summary>
public enum eSceneDataVectorName { None }
public enum eSceneDataStringName { None }
public enum eSceneDataGameObjName { None }
