using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace ClientProject.Tests
{
    // The tests play the Unity host: they create the objects, send the messages and step the frames.
    public class ClientTests
    {
        [Fact]
        public void ProgressBarShowsValueThenTweensToNewValue()
        {
            GameObject go = new GameObject("bar");
            FUIProgressLong bar = go.AddComponent<FUIProgressLong>();
            bar.UI_Foreground = new UISprite { type = UIBasicSprite.Type.Filled };
            bar.UI_Text = new UILabel();
            bar.UI_Foregrounds = new UISprite[0];
            List<float> completedAt = new List<float>();
            bar.AddEvent(eFUIProgressEvent.ToValueComplete, args => completedAt.Add(bar.Value));
            go.SendMessage("Start");

            bar.SetValue(30);
            Assert.Equal("30/100", bar.UI_Text.text);
            Assert.Equal(0.3f, bar.UI_Foreground.fillAmount);

            Application.isPlaying = true;
            Time.deltaTime = 0.5f;
            bar.TweenTime = 1;
            bar.SetValue(80);
            go.SendMessage("Update");
            Assert.Equal("55/100", bar.UI_Text.text);
            Assert.Empty(completedAt);
            go.SendMessage("Update");
            Assert.Equal(0.8f, bar.UI_Foreground.fillAmount);
            Assert.Equal(80f, Assert.Single(completedAt));
        }

        [Fact]
        public void ButtonClickSoundIsTheDefault()
        {
            Assert.Equal(SOUND.BUTTON_CLICK, new GameObject("button").AddComponent<FUISound>().BtnClickSound);
        }

        [Fact]
        public void AddScriptArgsAddsTheNamedScriptOnAwake()
        {
            GameObject go = new GameObject("obj");
            go.AddComponent<InspectorAddScriptArgs>().ScriptName = "FUISound";
            go.SendMessage("Awake");
            Assert.NotNull(go.GetComponent<FUISound>());
        }

        [Fact]
        public void SceneEditorDataLooksValuesUpByName()
        {
            SceneEditorData data = new GameObject("scene").AddComponent<SceneEditorData>();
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
