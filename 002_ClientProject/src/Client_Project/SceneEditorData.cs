/*
 * Holds named scene arguments entered in the inspector in four kinds (floats, vectors, strings and
 * game objects), each stored as an enum name with an array of values. The first call to any getter
 * runs init, which copies these arrays into one dictionary per kind keyed by name. Later calls
 * reuse those dictionaries. Single-value getters return element zero of the array, and plural
 * getters return the whole array.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lets the component also run in the editor, so OnDestroy fires there as well.
/// </summary>
[ExecuteInEditMode]
public class SceneEditorData : MonoBehaviour {

    public bool TriggerOnce = false;
    public eSceneEditorDataType Type = eSceneEditorDataType.None;
    public eSceneEditorData_BattleMode BattleMode = eSceneEditorData_BattleMode.None;
    /// <summary>
    /// Each of the four arrays starts with twelve slots, and init reads every slot. A name used in
    /// two slots keeps the later slot's values.
    /// </summary>
    public SceneDataFloat[] ArgsNumber = new SceneDataFloat[12];
    public SceneDataVector[] ArgsVector = new SceneDataVector[12];
    public SceneDataString[] ArgsString = new SceneDataString[12];
    public SceneDataGameObj[] ArgsGameObj = new SceneDataGameObj[12];

    Dictionary<eSceneDataFloatName, float[]> mNumberDic;
    Dictionary<eSceneDataVectorName, Vector3[]> mVectorDic;
    Dictionary<eSceneDataStringName, string[]> mStringDic;
    Dictionary<eSceneDataGameObjName, GameObject[]> mGameObjDic;

    /// <summary>
    /// Builds all four lookups together on first use, so a non-null number dictionary marks the
    /// other three as built too.
    /// </summary>
    void init() {

        if(mNumberDic != null)
            return;

        mNumberDic = new Dictionary<eSceneDataFloatName, float[]>();
        mVectorDic = new Dictionary<eSceneDataVectorName, Vector3[]>();
        mStringDic = new Dictionary<eSceneDataStringName, string[]>();
        mGameObjDic = new Dictionary<eSceneDataGameObjName, GameObject[]>();

        for(int i = 0; i < ArgsNumber.Length; i++) {

            mNumberDic[ArgsNumber[i].Name] = ArgsNumber[i].Values;    
        }

        for(int i = 0; i < ArgsVector.Length; i++) {

            mVectorDic[ArgsVector[i].Name] = ArgsVector[i].Values;
        }

        for(int i = 0; i < ArgsString.Length; i++) {

            mStringDic[ArgsString[i].Name] = ArgsString[i].Values;
        }

        for(int i = 0; i < ArgsGameObj.Length; i++) {

            mGameObjDic[ArgsGameObj[i].Name] = ArgsGameObj[i].Values;
        }
    }

    /// <summary>
    /// Clears the dictionaries but keeps them, so init will not rebuild them afterwards.
    /// </summary>
    void OnDestroy() {
        if(mNumberDic == null) {
            return;
        }
        mNumberDic.Clear();
        mVectorDic.Clear();
        mStringDic.Clear();
        mGameObjDic.Clear();
    }


    /// <summary>
    /// Returns the first value for the name, and throws if the name is absent or its array is
    /// empty.
    /// </summary>
    public float GetNumber(eSceneDataFloatName name) {

        init();

        return mNumberDic[name][0];
    }

    /// <summary>
    /// Returns the stored array itself, not a copy, so edits to it change this component's data.
    /// </summary>
    public float[] GetNumbers(eSceneDataFloatName name) {

        init();

        return mNumberDic[name];
    }

    public Vector3 GetVector(eSceneDataVectorName name) {

        init();

        return mVectorDic[name][0];
    }

    public Vector3[] GetVectors(eSceneDataVectorName name) {

        init();

        return mVectorDic[name];
    }

    public string GetString(eSceneDataStringName name) {

        init();

        return mStringDic[name][0];
    }

    public string[] GetStrings(eSceneDataStringName name) {

        init();

        return mStringDic[name];
    }

    public GameObject GetGameObj(eSceneDataGameObjName name) {

        init();

        return mGameObjDic[name][0];
    }

    public GameObject[] GetGameObjs(eSceneDataGameObjName name) {

        init();

        return mGameObjDic[name];
    }
}

[System.Serializable]
public class SceneDataVector {

    /// <summary>
    /// Kept serialized for the inspector, though SceneEditorData never reads it.
    /// </summary>
    [SerializeField]
    internal string InspectorShowName = "";
    public eSceneDataVectorName Name = eSceneDataVectorName.None;
    public Vector3[] Values = new Vector3[0];
}

[System.Serializable]
public class SceneDataFloat {

    [SerializeField]
    internal string InspectorShowName = "";
    public eSceneDataFloatName Name = eSceneDataFloatName.None;
    public float[] Values = new float[0];
}

[System.Serializable]
public class SceneDataGameObj {

    [SerializeField]
    internal string InspectorShowName = "";
    public eSceneDataGameObjName Name = eSceneDataGameObjName.None;
    public GameObject[] Values = new GameObject[0];
}

[System.Serializable]
public class SceneDataString {

    [SerializeField]
    internal string InspectorShowName = "";
    public eSceneDataStringName Name = eSceneDataStringName.None;
    public string[] Values = new string[0];
}
