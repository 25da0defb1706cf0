/*
 * Builds scene objects in code: Obj creates a GameObject with the given component types and, when
 * a parent is given, hangs it under that parent, and every other helper goes through it. Model
 * puts the shared quad mesh and the plain material on a new object. Ui puts a RectTransform first
 * in the type list. Label and Field build on Ui and return the new component. Prefab hands an
 * object to EngineHost.MakePrefab and returns that same object, so calls can be nested inside
 * other Build calls.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small helpers the prefab and scene builders share: objects with components under a parent.
/// </summary>
public static class Build
{
    /// <summary>
    /// The quad spans x 0 to 1 and y -0.5 to 0.5, so a model starts at its left edge and is centred
    /// vertically. Model assigns it through sharedMesh, so every model points at this one mesh.
    /// </summary>
    public static Mesh quad = new Mesh
    {
        name = "quad",
        vertices = new Vector3[] { new Vector3(0, -0.5f, 0), new Vector3(1, -0.5f, 0), new Vector3(1, 0.5f, 0), new Vector3(0, 0.5f, 0) },
        uv = new Vector2[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) },
        triangles = new int[] { 0, 1, 2, 0, 2, 3 },
    };
    public static Material plain = new Material("plain");
    public static Material transparent = new Material("transparent");

    public static GameObject Obj(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        // Passing false to SetParent keeps the new object's local position, rotation and scale at
        // their defaults instead of keeping its world pose.
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    public static T Add<T>(string name, Transform parent) where T : Component
    {
        return Obj(name, parent, typeof(T)).GetComponent<T>();
    }

    /// <summary>A visible part: a mesh with a renderer.</summary>
    public static GameObject Model(string name, Transform parent)
    {
        GameObject go = Obj(name, parent, typeof(MeshFilter), typeof(MeshRenderer));
        go.GetComponent<MeshFilter>().sharedMesh = quad;
        go.GetComponent<MeshRenderer>().sharedMaterial = plain;
        return go;
    }

    public static GameObject Inactive(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    public static GameObject Prefab(GameObject go)
    {
        EngineHost.MakePrefab(go);
        return go;
    }

    public static GameObject Ui(string name, Transform parent, params Type[] components)
    {
        // RectTransform goes ahead of the caller's types. For example, Ui("x", p, typeof(Text))
        // creates the object with { RectTransform, Text }, and no types gives { RectTransform }.
        Type[] all = new Type[components.Length + 1];
        all[0] = typeof(RectTransform);
        components.CopyTo(all, 1);
        return Obj(name, parent, all);
    }

    public static Text Label(string name, Transform parent)
    {
        return Ui(name, parent, typeof(Text)).GetComponent<Text>();
    }

    public static InputField Field(string name, Transform parent, string text)
    {
        InputField f = Ui(name, parent, typeof(InputField)).GetComponent<InputField>();
        f.text = text;
        return f;
    }

    public static AudioClip Clip(string name, float seconds)
    {
        // Creates a mono clip at 44100 samples per second, and the sample count is truncated to an
        // int. For example, 0.3 s gives 13230 samples and 1.5 s gives 66150.
        return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }
}
