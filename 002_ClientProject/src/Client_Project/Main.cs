/*
 * Adds a component to a game object by its type name.
 */
using System;
using UnityEngine;

public static class Main {

    /// <summary>
    /// 按脚本名(类的全限定名)给物体添加脚本
    /// </summary>
    public static void addScript(GameObject go, string name) {
        go.AddComponent(Type.GetType(name));
    }
}
