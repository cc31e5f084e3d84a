using UnityEngine;

/// <summary>
/// 在Inspector中填写参数的脚本基类
/// </summary>
public class InspectorArgs : MonoBehaviour {
}
