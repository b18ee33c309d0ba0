/*
 * Declares data holders for themes: ThemeSettings pairs a name with a material and bound objects,
 * and ObjectMaterialPair groups objects with one material. ThemeManager is a singleton with no
 * behaviour of its own.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ThemeSettings
{
    public string name;
    public Material material;
    public List<GameObject> boundGameObjects;

    Dictionary<Material, List<GameObject>> materialGameObjectPair;

    public ThemeSettings(string name)
    {
        this.name = name;
        materialGameObjectPair = new Dictionary<Material, List<GameObject>>();
    }
}

[System.Serializable]
public struct ObjectMaterialPair
{
    public GameObject[] gameObjects { get; private set; }
    public Material material { get; private set; }

    /// <summary>
    /// Both properties can be set only here, so a pair keeps the objects and material it was built
    /// with.
    /// </summary>
    public ObjectMaterialPair(GameObject[] gameObjects, Material material)
    {
        this.gameObjects = gameObjects;
        this.material = material;
    }
}

public class ThemeManager : Singleton<ThemeManager>
{
    // Use this for initialization
    void Start()
    {
    }
}
