/// <summary>
/// 音效名
/// </summary>
public static class SOUND {
    public const string BUTTON_CLICK = "button_click";
}
