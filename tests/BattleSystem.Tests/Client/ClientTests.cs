/*
 * Checks FUIProgressLong, InspectorAddScriptArgs and SceneEditorData with the test acting as host.
 * The test adds components, sends Start, Awake and Update by hand, and sets Time.deltaTime, so
 * each Update moves any running tween forward by that much. Application.isPlaying and
 * Time.deltaTime are static, so every test that runs shares them.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

namespace ClientProject.Tests
{
    // 测试代替 Unity 宿主: 创建物体, 发送消息, 逐帧推进
    public class ClientTests
    {
        // 一个 Filled 前景图片和一个标签的进度条
        static FUIProgressLong Bar(GameObject go)
        {
            FUIProgressLong bar = go.AddComponent<FUIProgressLong>();
            bar.UI_Foreground = new UISprite { type = UIBasicSprite.Type.Filled };
            bar.UI_Text = new UILabel();
            bar.UI_Foregrounds = new UISprite[0];
            return bar;
        }

        [Fact]
        public void ProgressBarShowsValueThenTweensToNewValue()
        {
            GameObject go = new GameObject("bar");
            FUIProgressLong bar = Bar(go);
            List<float> completedAt = new List<float>();
            bar.AddEvent(eFUIProgressEvent.ToValueComplete, args => completedAt.Add(bar.Value));
            go.SendMessage("Start");

            bar.SetValue(30);
            Assert.Equal("30/100", bar.UI_Text.text);
            // No Update has been sent yet, but the value shows at once: 30 of 100 gives a fill of
            // 0.3.
            Assert.Equal(0.3f, bar.UI_Foreground.fillAmount);

            Application.isPlaying = true;
            Time.deltaTime = 0.5f;
            bar.TweenTime = 1;
            bar.SetValue(80);
            go.SendMessage("Update");
            // This is halfway through the 1 s tween: Lerp(30, 80, 0.5) = 55. The complete event
            // waits because elapsed 0.5 is still under 1.
            Assert.Equal("55/100", bar.UI_Text.text);
            Assert.Empty(completedAt);
            // Elapsed reaches 1, so the tween sends 80, removes itself and fires ToValueComplete
            // once, when Value is already 80.
            go.SendMessage("Update");
            Assert.Equal(0.8f, bar.UI_Foreground.fillAmount);
            Assert.Equal(80f, Assert.Single(completedAt));

            // 缓动结束后 (结束值复位为 0) 清空进度条
            bar.SetValue(0);
            // Two 0.5 s frames finish the 1 s tween to 0.
            go.SendMessage("Update");
            go.SendMessage("Update");
            Assert.Equal("0/100", bar.UI_Text.text);
        }

        [Fact]
        public void CountedTweenFillsTheBarCountTimesThenStopsAtTheValue()
        {
            GameObject go = new GameObject("exp");
            FUIProgressLong bar = Bar(go);
            List<string> events = new List<string>();
            bar.AddEvent(eFUIProgressEvent.TweenCountComplete, args => events.Add("turn " + bar.UI_Text.text));
            bar.AddEvent(eFUIProgressEvent.ToValueComplete, args => events.Add("end " + bar.UI_Text.text));
            go.SendMessage("Start");

            Application.isPlaying = true;
            Time.deltaTime = 0.5f;
            bar.TweenTime = 1;
            bar.SetValue(40f, 2f);
            // Runs while a tween component remains, with a cap of 20 frames so a tween that never
            // ends cannot hang the test.
            for (int frame = 0; frame < 20 && go.GetComponent<FFramework.iTween>() != null; frame++)
            {
                go.SendMessage("Update");
            }
            // Each of the two counts fills the bar to 100/100 before the last pass stops at 40.
            Assert.Equal(new[] { "turn 100/100", "turn 100/100", "end 40/100" }, events);
        }

        [Fact]
        public void StackedHpBarsFillFromTheBottomAndTurnOffAboveTheValue()
        {
            GameObject go = new GameObject("hp");
            FUIProgressLong hp = go.AddComponent<FUIProgressLong>();
            hp.UI_Text = new UILabel();
            hp.UI_Foregrounds = new[] { new UISprite { type = UIBasicSprite.Type.Filled }, new UISprite { type = UIBasicSprite.Type.Filled }, new UISprite { type = UIBasicSprite.Type.Filled } };
            go.SendMessage("Start");
            // Shows each bar's fill, or off when the bar is disabled, bottom bar first.
            string[] Bars() => hp.UI_Foregrounds.Select(b => b.enabled ? b.fillAmount.ToString(CultureInfo.InvariantCulture) : "off").ToArray();

            // 300 over 3 bars is 100 each, so 250 fills two bars and half of the third.
            hp.SetNHpValue(300, 250, 3);
            Assert.Equal(new[] { "1", "1", "0.5" }, Bars());
            hp.SetNHpValue(300, 150, 3);
            // 150 leaves the top bar off rather than at a fill of 0.
            Assert.Equal(new[] { "1", "0.5", "off" }, Bars());
            Assert.Equal("150/300", hp.UI_Text.text);
            hp.SetNHpValue(300, 0, 3);
            Assert.Equal(new[] { "off", "off", "off" }, Bars());
            Assert.Equal("0/300", hp.UI_Text.text);
        }

        [Fact]
        public void AddScriptArgsAddsTheNamedScriptOnAwake()
        {
            GameObject go = new GameObject("obj");
            go.AddComponent<InspectorAddScriptArgs>().ScriptName = "FUISound";
            // AddComponent runs no lifecycle method, so Awake is sent by hand; the named script is
            // added at that point.
            go.SendMessage("Awake");
            Assert.NotNull(go.GetComponent<FUISound>());
        }

        [Fact]
        public void SceneEditorDataLooksValuesUpByName()
        {
            SceneEditorData data = new GameObject("scene").AddComponent<SceneEditorData>();
            // Name is left at its default, None, which is the name every lookup below asks for;
            // GetNumber returns the first of the values.
            data.ArgsNumber = new[] { new SceneDataFloat { Values = new[] { 1.5f, 3f } } };
            data.ArgsVector = new[] { new SceneDataVector() };
            data.ArgsString = new[] { new SceneDataString { Values = new[] { "boss" } } };
            data.ArgsGameObj = new[] { new SceneDataGameObj() };
            Assert.Equal(1.5f, data.GetNumber(eSceneDataFloatName.None));
            Assert.Equal(new[] { 1.5f, 3f }, data.GetNumbers(eSceneDataFloatName.None));
            Assert.Equal("boss", data.GetString(eSceneDataStringName.None));
        }
    }
}
