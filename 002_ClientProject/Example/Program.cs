// 代替 Unity 宿主运行客户端组件: 创建物体, 添加组件, 发送消息, 逐帧推进, 打印玩家看到的内容
using System;
using System.Globalization;
using FFramework;
using UnityEngine;

// Set before any component is created or started.
Application.isPlaying = true;

// 进度条: 一个 Filled 前景图片和一个标签, 最大值 100, 文本模板 {V}/{MaxV}
GameObject barObj = new GameObject("bar");
FUIProgressLong bar = barObj.AddComponent<FUIProgressLong>();
bar.UI_Foreground = new UISprite { type = UIBasicSprite.Type.Filled };
bar.UI_Text = new UILabel();
bar.UI_Foregrounds = new UISprite[0];
// Event handlers append here; Show prints and then clears it, so each printed line lists only the
// events since the previous line.
string events = "";
bar.AddEvent(eFUIProgressEvent.ToValueComplete, args => events += ", event ToValueComplete");
bar.AddEvent(eFUIProgressEvent.TweenCountComplete, args => events += ", event TweenCountComplete");
// AddComponent runs no lifecycle method, so Start has to be sent by hand before the bar is used.
barObj.SendMessage("Start");
Show("Start");
bar.SetValue(30);
Show("SetValue(30)");

// With a 1 s tween and 0.25 s frames the tween takes four Update frames: elapsed 0.25, 0.5, 0.75,
// then 1.0, where it sends 80 and removes itself.
bar.TweenTime = 1;
Time.deltaTime = 0.25f;
bar.SetValue(80);
Console.WriteLine("SetValue(80) with TweenTime 1 s, frames of 0.25 s:");
RunTween();

Time.deltaTime = 0.5f;
// The second argument is a fill count: the bar fills to 100 twice, firing TweenCountComplete each
// time, then stops at 40 with ToValueComplete.
bar.SetValue(40f, 2f);
Console.WriteLine("SetValue(40, count 2) (battle result), frames of 0.5 s:");
RunTween();

// 多管血条: 三层叠放的 Filled 血条, 最大值 300
GameObject hpObj = new GameObject("hp");
FUIProgressLong hp = hpObj.AddComponent<FUIProgressLong>();
hp.UI_Text = new UILabel();
hp.UI_Foregrounds = new[] { new UISprite { type = UIBasicSprite.Type.Filled }, new UISprite { type = UIBasicSprite.Type.Filled }, new UISprite { type = UIBasicSprite.Type.Filled } };
hpObj.SendMessage("Start");
foreach (long v in new long[] { 250, 150, 0 })
{
    // 300 over 3 bars gives 100 per bar, so 250 fills the bottom two and half of the top one, and
    // 0 turns all three off.
    hp.SetNHpValue(300, v, 3);
    string bars = "";
    foreach (UISprite s in hp.UI_Foregrounds)
        bars += s.enabled ? " [" + Format(s.fillAmount) + "]" : " [off]";
    Console.WriteLine($"SetNHpValue(300, {v}, 3): text \"{hp.UI_Text.text}\", bars (bottom to top):{bars}");
}

// 按钮音效
Console.WriteLine("button click sound: " + new GameObject("button").AddComponent<FUISound>().BtnClickSound);

// 动态添加脚本
GameObject scriptObj = new GameObject("obj");
scriptObj.AddComponent<InspectorAddScriptArgs>().ScriptName = "FUISound";
// Awake is sent by hand for the same reason as Start above; the named script is added at that
// point.
scriptObj.SendMessage("Awake");
Console.WriteLine("InspectorAddScriptArgs \"FUISound\" on Awake: FUISound added = " + (scriptObj.GetComponent<FUISound>() != null));

// 场景编辑数据
SceneEditorData data = new GameObject("scene").AddComponent<SceneEditorData>();
// Each enum has only None, so every entry uses that name and each lookup below finds it.
data.ArgsNumber = new[] { new SceneDataFloat { Name = eSceneDataFloatName.None, Values = new[] { 1.5f, 3f } } };
data.ArgsVector = new[] { new SceneDataVector { Name = eSceneDataVectorName.None, Values = new[] { new Vector3(1, 0, 2) } } };
data.ArgsString = new[] { new SceneDataString { Name = eSceneDataStringName.None, Values = new[] { "boss", "wave2" } } };
data.ArgsGameObj = new[] { new SceneDataGameObj { Name = eSceneDataGameObjName.None, Values = new[] { new GameObject("spawn point") } } };
Vector3 pos = data.GetVector(eSceneDataVectorName.None);
Console.WriteLine($"SceneEditorData (Type {data.Type}, BattleMode {data.BattleMode}) by name None: number {Format(data.GetNumber(eSceneDataFloatName.None))}, "
    + $"numbers {data.GetNumbers(eSceneDataFloatName.None).Length}, vector ({Format(pos.x)}, {Format(pos.y)}, {Format(pos.z)}), "
    + $"strings \"{string.Join("\", \"", data.GetStrings(eSceneDataStringName.None))}\", game object \"{data.GetGameObj(eSceneDataGameObjName.None).name}\"");

void Show(string call)
{
    Console.WriteLine($"{call}: text \"{bar.UI_Text.text}\", fill {Format(bar.UI_Foreground.fillAmount)}{(bar.UI_Foreground.enabled ? "" : " (hidden)")}{events}");
    events = "";
}

// 宿主逐帧推进, 直到缓动结束
void RunTween()
{
    // Loops as long as a tween component is on the bar; the loop ends because iTween destroys
    // itself once its elapsed time reaches its length.
    for (int frame = 1; barObj.GetComponent<iTween>() != null; frame++)
    {
        barObj.SendMessage("Update");
        Show("  frame " + frame);
    }
}

string Format(float f)
{
    // Invariant culture keeps a dot as the decimal separator whatever the machine's locale.
    return f.ToString(CultureInfo.InvariantCulture);
}
