/*
 * Drives an NGUI progress bar by turning a value between minValue and maxValue into a 0–1
 * fraction, which sets the foreground sprite's fill amount or draw region and fills a label from
 * TextTemplate. SetValue and SetValueForBattleResult either apply the value at once or start an
 * iTween ValueTo; each tick calls tweenUpdate, which rewrites value and redraws, and
 * toValueComplete runs at the end. SetValue with a count first runs repeated laps up to maxValue,
 * handled by TweenCountCompleteForBattleResult, before tweening to the final value. SetNHpValue
 * instead splits the maximum over the stacked sprites in UI_Foregrounds and fills only the segment
 * that holds the value.
 */
using FFramework;
using iTween = FFramework.iTween;
using System;
using UnityEngine;

/// <summary>
/// 加减操作方向
/// </summary>
public enum eFUIProgressDir { HOR, VER }
/// <summary>
/// Keys passed to DispatchEvent: ToValueComplete when a tween to a target ends, and
/// TweenCountComplete after each full lap of a counted fill.
/// </summary>
enum eFUIProgressEvent { ToValueComplete, TweenCountComplete }

/// <summary>
/// 进度条
/// </summary>
[ExecuteInEditMode]
public class FUIProgressLong : GameEventUnity
{
    /// <summary>
    /// 前景图片
    /// </summary>
    public UISprite UI_Foreground = null;

    /// <summary>
    /// 背景图片
    /// </summary>
    public UISprite UI_Background = null;

    /// <summary>
    /// 标签文本
    /// </summary>
    public UILabel UI_Text = null;

    /// <summary>
    /// Segment sprites used by SetNHpValue, where index 0 is the lowest segment; that method
    /// indexes up to n-1, so the array needs at least n entries.
    /// </summary>
    public UISprite[] UI_Foregrounds;

    /// <summary>
    /// 当前值
    /// </summary>
    [SerializeField]
    private float value = 0;
    /// <summary>
    /// Whole-number value shown in the label instead of the rounded value whenever it is above
    /// zero; it is stored separately because value is a float.
    /// </summary>
    [SerializeField]
    private long lvalue = 0;
    /// <summary>
    /// Both readers expose the raw fields; lValue is only set through SetValue.
    /// </summary>
    public float Value { get { return value; } }
    public long lValue { get { return lvalue; } }

    /// <summary>
    /// 最小值
    /// </summary>
    [SerializeField]
    private long minValue = 0;
    /// <summary>
    /// The bounds are stored as long but exposed as float.
    /// </summary>
    public float MinValue { get { return minValue; } }

    /// <summary>
    /// 最大值
    /// </summary>
    [SerializeField]
    private long maxValue = 100;
    public float MaxValue { get { return maxValue; } }

    /// <summary>
    /// 缓动次数
    /// </summary>
    private float mCount;
    //缓动到的值
    private long mCountToValue;

    /// <summary>
    /// 文本模板(如: N/MaxV相对N/100%，替换N为实际数字)
    /// </summary>
    public string TextTemplate = "{V}/{MaxV}";

    /// <summary>
    /// 值是否为整数
    /// </summary>
    public bool TweenValueIsInt;

    /// <summary>
    /// 补间动画时间
    /// </summary>
    public float TweenTime = 0;

    public iTween.EaseType TweenType = iTween.EaseType.linear;

    /// <summary>
    /// 补间动画开始值
    /// </summary>
    public float TweenBeginValue { get; private set; }

    /// <summary>
    /// 补间动画结束值
    /// </summary>
    public float TweenEndValue { get; private set; }

    /// <summary>
    /// 加减方向
    /// </summary>
    public eFUIProgressDir Dir = eFUIProgressDir.HOR;

    // Use this for initialization
    void Start()
    {
        // Hides every segment sprite so that only the single-bar drawing done by updateValue is
        // visible until SetNHpValue runs. With ExecuteInEditMode this also happens in the editor.
        for (int i = 0; i < UI_Foregrounds.Length; i++)
        {
            UI_Foregrounds[i].enabled = false;
        }
        // Draws the serialized starting value so that the bar matches the inspector settings.
        updateValue();
    }

    /// <summary>
    /// TweenUI监听
    /// </summary>
    void tweenUpdate(float v)
    {
        // iTween calls this by name on each tween tick; lvalue is left alone, so a positive lvalue
        // stays in the label while the bar moves.
        value = v;
       
        //显示处理
        updateValue();
    }

    /// <summary>
    /// 缓动次数结束回调
    /// </summary>
    void tweenCountComplete()
    {
        // mCount is a float, so a count of 1.5 runs a second lap (0.5 left) before reaching -0.5
        // and finishing; the number of full laps is therefore the count rounded up.
        mCount--;
        DispatchEvent(eFUIProgressEvent.TweenCountComplete);
        if (mCount <= 0)
        {
            // Resets to empty so that the final tween to the target starts from 0. SetValue is
            // called with its default lvalue of 0, which clears any stored lvalue.
            value = 0;
            SetValue(mCountToValue);
        }
        else
        {
            // Another full lap from 0 to maxValue, chaining back into this same callback.
            iTween.ValueTo(this.gameObject,
                iTween.Hash("from", 0, "to", maxValue,
                            "time", TweenTime,
                            "easetype", TweenType,
                            "onupdate", "tweenUpdate",
                            "f_oncomplete", new CallBack(tweenCountComplete),
                            "ignoretimescale", true)
            );
        }

    }

    /// <summary>
    /// 加减到值的缓动回调
    /// </summary>
    void toValueComplete()
    {
        DispatchEvent(eFUIProgressEvent.ToValueComplete);
        // Clears the stored end value so that a later SetValue call is compared against 0 rather
        // than the finished target.
        TweenBeginValue = 0f;
        TweenEndValue = 0f;
    }

    /// <summary>
    /// 修改填充值
    /// </summary>
    void updateValue()
    {
        // Maps value into the range, for example value 30 with bounds 0..120 gives 0.25. Lerp
        // clamps its parameter, so values outside the bounds pin the bar to empty or full.
        float v = (value - minValue) / (maxValue - minValue);
        v = Mathf.Lerp(0f, 1f, v);

        //显示处理
        if (null == UI_Foreground) { return; }

        // A filled sprite uses fillAmount; any other sprite type is cropped through drawRegion,
        // along x when Dir is HOR and along y when it is VER.
        if (UI_Foreground.type == UISprite.Type.Filled) { UI_Foreground.fillAmount = v; }
        else { UI_Foreground.drawRegion = Dir == eFUIProgressDir.HOR ? new Vector4(0, 0, v, 1) : new Vector4(0, 0, 1, v); }

        // Hides the foreground at zero so that an empty bar draws nothing, and shows it again as
        // soon as the fraction rises.
        if (v <= 0 && UI_Foreground.enabled)
        {
            UI_Foreground.enabled = false;
        }
        else if (v > 0 && !UI_Foreground.enabled)
        {
            UI_Foreground.enabled = true;
        }

        if (UI_Text != null)
        {
            string str = string.Empty;
            // The label uses lvalue when it is positive; otherwise it rounds value with
            // Convert.ToInt64, so 42.6 is shown as 43.
            if (lvalue > 0)
            {
                str = TextTemplate.Replace("{V}", lvalue.ToString());
            }
            else {
                str = TextTemplate.Replace("{V}", Convert.ToInt64(value).ToString());
            }
            // Placeholders are replaced in order {V}, {MaxV}, {MinV}; a template without one of
            // them just leaves that step without effect.
            str = str.Replace("{MaxV}", maxValue.ToString());
            str = str.Replace("{MinV}", minValue.ToString());
            UI_Text.text = str;
        }
    }

    /// <summary>
    /// 设置值（可带缓动效果）
    /// </summary>
    public void SetValue(float to,long lvalue = 0)
    {
        // Tweens only in play mode with a positive TweenTime; in every other case the value is
        // applied at once in the else branch.
        if (TweenTime > 0 && Application.isPlaying)
        {
            this.lvalue = lvalue;
            // Skips restarting when the same target is already in flight, so repeated calls with
            // an unchanged value do not reset the animation.
            if (to != TweenEndValue || GetComponent<iTween>() == null)
            {
                iTween tw = GetComponent<iTween>();
                // Removes the running tween first so that two ValueTo tweens cannot both feed
                // tweenUpdate.
                if (tw != null) { GameObject.Destroy(tw); }
           
                // Records the span of this tween; toValueComplete clears it back to 0.
                TweenBeginValue = value;
                TweenEndValue = to;
           
                iTween.ValueTo(this.gameObject,
                    iTween.Hash("from", value, "to", to,
                                "time", TweenTime,
                                "easetype", TweenType,
                                "onupdate", "tweenUpdate",
                                "f_oncomplete", new CallBack(toValueComplete),
                                "ignoretimescale", true)
                );
            }
        }
        else
        {
            value = to;
            this.lvalue = lvalue;
            updateValue();
        }
    }

    /// <summary>
    /// 设置值(用于战斗结算，次数为应转到的值除以100，其他值的立刻修改，前景填充始终为最大值，减少计算)
    /// </summary>
    public void SetValue(float to, float count)
    {
        // A count of zero or below skips the laps and goes straight to the final value.
        if (count <= 0)
        {
            SetValueForBattleResult(to);
        }
        else
        {
            // Stores the final target for the last step, rounded to a long with Convert.ToInt64.
            mCountToValue = Convert.ToInt64(to);
            mCount = count;

            // The first lap fills from the current value up to maxValue; later laps start from 0.
            // This path does not check TweenTime or play mode.
            iTween.ValueTo(this.gameObject,
                iTween.Hash("from", value, "to", maxValue,
                            "time", TweenTime,
                            "easetype", TweenType,
                            "onupdate", "tweenUpdate",
                            "f_oncomplete", new CallBack(TweenCountCompleteForBattleResult),
                            "ignoretimescale", true)
            );
        }
    }

    /// <summary>
    /// For example, with count 2, target 30 and max 100, the bar fills to 100, fills again from 0
    /// to 100, and is then reset to 0 and tweened to 30.
    /// </summary>
    void TweenCountCompleteForBattleResult()
    {
        mCount--;
        DispatchEvent(eFUIProgressEvent.TweenCountComplete);
        if (mCount <= 0)
        {
            value = 0;
            // Unlike tweenCountComplete, this leaves lvalue untouched.
            SetValueForBattleResult(mCountToValue);
        }
        else
        {
            iTween.ValueTo(this.gameObject,
                iTween.Hash("from", 0, "to", maxValue,
                            "time", TweenTime,
                            "easetype", TweenType,
                            "onupdate", "tweenUpdate",
                            "f_oncomplete", new CallBack(TweenCountCompleteForBattleResult),
                            "ignoretimescale", true)
            );
        }
    }
    /// <summary>
    /// 设置值（结算战斗属性状态）可带缓动效果
    /// </summary>
    public void SetValueForBattleResult(float to)
    {
        // Same tween logic as SetValue without the same-target check, so every call restarts the
        // tween and leaves lvalue as it is.
        if (TweenTime > 0 && Application.isPlaying)
        {
            iTween tw = GetComponent<iTween>();
            if (tw != null) { GameObject.Destroy(tw); }

            TweenBeginValue = value;
            TweenEndValue = to;

            iTween.ValueTo(this.gameObject,
                iTween.Hash("from", value, "to", to,
                            "time", TweenTime,
                            "easetype", TweenType,
                            "onupdate", "tweenUpdate",
                            "f_oncomplete", new CallBack(toValueComplete),
                            "ignoretimescale", true)
            );
        }
        else
        {
            value = to;
            updateValue();
        }
    }

    /// <summary>
    /// 设置最大值
    /// </summary>
    public void SetMaxValue(long value)
    {
        // Only stores the bound; the bar and label change on the next updateValue call.
        maxValue = value;

    }

    /// <summary>
    /// 设置最小值
    /// </summary>
    public void SetMinValue(long value)
    {
        minValue = value;
        
    }

    /// <summary>
    /// Segment i covers values above max*(i-1)/n and up to max*i/n. For example, max 300, n 3 and
    /// value 250 selects segment 3, draws segments 1 and 2 in full, and fills segment 3 with
    /// 250-200 over 100, which is half.
    /// </summary>
    public void SetNHpValue(long maxValue, long value, float n)
    {
        this.value = value;
        this.maxValue = maxValue;
        if (value > 0)
        {
            // This is the size of one segment, used as the denominator of the segment fill.
            var barValue = maxValue / n;
           
            for (var i = n; i >= 1; i--)
            {
                if (value <= maxValue * (i / n) && value > maxValue - (n - (i - 1)) * barValue)
                {
                    if (UI_Foreground != null)
                        if (UI_Foreground != UI_Foregrounds[(int)i - 1])
                            UI_Foreground.enabled = false;
                    UI_Foreground = UI_Foregrounds[(int)i - 1];
                    // Every segment below the active one is drawn fully and enabled.
                    for (int j = (int)(i - 2); j >= 0; j--)
                    {
                        UI_Foregrounds[j].drawRegion = new Vector4(0, 0, 1, 1);
                        if (!UI_Foregrounds[j].enabled)
                        {
                            UI_Foregrounds[j].enabled = true;
                        }
                    }
                    // Passes the value minus the segments below it; (i - 1) / n is float division
                    // because i is a float.
                    updateNHpValue(barValue, value - (i - 1) / n * maxValue);
                    return;
                }
            }
        }
        else
        {
            // At zero or below, all segments are hidden and the raw value is written into the
            // label.
            foreach (var item in UI_Foregrounds)
            {
                item.enabled = false;
            }
            if (UI_Text != null)
            {
                string str = TextTemplate.Replace("{V}", value.ToString());
                str = str.Replace("{MaxV}", maxValue.ToString());
                str = str.Replace("{MinV}", minValue.ToString());
                UI_Text.text = str;
            }
        }
    }



    void updateNHpValue(float _maxValue, float _value)
    {
        // Clamps the fraction to 0..1 like updateValue, but always crops horizontally regardless
        // of Dir.
        float v = _value / _maxValue;
        v = Mathf.Lerp(0f, 1f, v);

        //显示处理
        if (UI_Foreground.type == UIBasicSprite.Type.Filled) { UI_Foreground.fillAmount = v; }
        else { UI_Foreground.drawRegion = new Vector4(0, 0, v, 1); }

        if (v <= 0 && UI_Foreground.enabled)
        {
            UI_Foreground.enabled = false;
        }
        else if (v > 0 && !UI_Foreground.enabled)
        {
            UI_Foreground.enabled = true;
        }

        if (UI_Text != null)
        {
            // Uses the whole value field and maxValue, not the segment arguments, so the label
            // shows the total, for example 250/300.
            string str = TextTemplate.Replace("{V}", Convert.ToInt64(value).ToString());
            str = str.Replace("{MaxV}", maxValue.ToString());
            str = str.Replace("{MinV}", minValue.ToString());
            UI_Text.text = str;
        }
    }
}
