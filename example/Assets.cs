// Blank placeholder art and small building helpers for the example's scene. The scene and the
// prefabs of the real app are engine assets; here they are built in code, and all art is blank.
using UnityEngine;

public static class Assets
{
    /// <summary>A new GameObject under parent (null for a root), at a local position.</summary>
    public static GameObject Go(string name, Transform parent, Vector3 localPos = default(Vector3))
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        go.transform.localPosition = localPos;
        return go;
    }

    public static Texture2D Tex(string name)
    {
        Texture2D tex = new Texture2D(4, 4);
        tex.name = name;
        return tex;
    }

    public static AudioClip Clip(string name, float length)
    {
        return new AudioClip(name, length);
    }

    public static Material Mat(string name)
    {
        Material mat = new Material();
        mat.name = name;
        return mat;
    }

    /// <summary>An AudioSource on go holding a blank clip of that length.</summary>
    public static AudioSource Audio(GameObject go, string clipName, float length)
    {
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = Clip(clipName, length);
        source.playOnAwake = false;
        return source;
    }

    /// <summary>A visible box: a renderer with its own blank material and a box collider.</summary>
    public static GameObject Box(string name, Transform parent, Vector3 localPos, Vector3 size)
    {
        GameObject go = Go(name, parent, localPos);
        go.AddComponent<MeshRenderer>().sharedMaterial = Mat(name);
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        return go;
    }

    public static AnimationClip AnimClip(string name, float length)
    {
        return new AnimationClip(name, length);
    }
}
