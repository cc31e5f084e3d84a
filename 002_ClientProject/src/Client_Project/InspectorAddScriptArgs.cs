using UnityEngine;

/// <summary>
/// 给一个物体动态添加脚本
/// </summary>
public class InspectorAddScriptArgs : InspectorArgs {

    /// <summary>
    /// 脚本名 如果是类 请填写全限定名
    /// </summary>
    public string ScriptName;

    /// <summary>
    /// Adds the script once per instance; ScriptName must be set before Awake.
    /// </summary>
    void Awake() {
        Main.addScript(gameObject, ScriptName);
    }
}
