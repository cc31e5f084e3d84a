// Stand-in for NGUI (outside code): UISprite, UIBasicSprite and UILabel, holding the values that
// FUIProgressLong sets. A sprite starts enabled and drawn whole.
using UnityEngine;

public class UIBasicSprite
{
    public enum Type { Simple, Filled }

    public Type type;
    public bool enabled = true;
    /// <summary>
    /// This is an unclamped field. NGUI's fillAmount setter clamps the value to 0–1.
    /// </summary>
    public float fillAmount = 1f;                        // share shown by a Filled sprite
    public Vector4 drawRegion = new Vector4(0, 0, 1, 1); // region shown by any other sprite
}

public class UISprite : UIBasicSprite { }

public class UILabel
{
    public string text;
}
