/*
 * Singleton that keeps one instantiated scene prefab at a time. ChangeScene destroys the current
 * one, loads "Scene/<name>" from Resources, and parents it at the local origin with unit scale.
 */
using UnityEngine;
using System;

public class SceneMngr
{
    public string sceneName { get; set; }
    public GameObject scene;

    private string scenePath = string.Empty;

    #region Single Instance
    static SceneMngr instance = new SceneMngr();
    public static SceneMngr GetInstance()
    {
        return instance;
    }
    #endregion

    public void ChangeScene(string _name, Transform _parent)
    {
        Clear();

        sceneName = _name;
        scenePath = "Scene/" + sceneName;
        scene = UnityEngine.Object.Instantiate(Resources.Load(scenePath)) as UnityEngine.GameObject;
        // A null parent places the scene at the root of the hierarchy.
        scene.transform.parent = _parent;
        scene.transform.localPosition = Vector3.zero;
        scene.transform.localScale = Vector3.one;
    }

    public void Clear()
    {
        if (scene != null)
        {
            // Unity defers Destroy to the end of the frame, so the old scene and the new one
            // coexist for the rest of that frame.
            UnityEngine.Object.Destroy(scene);
            scene = null;
        }
    }
}
