// Stand-in for the iTween plug-in's iTweenPath: a named list of world-space nodes, known by name
// while the component is enabled. Written from the scripts' use; the host adds the components
// and sets pathName and nodes in code.
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
    static readonly Dictionary<string, iTweenPath> paths = new Dictionary<string, iTweenPath>();

    string _pathName = "";
    bool registered;

    /// <summary>The path's nodes, world positions, first to last.</summary>
    public List<Vector3> nodes = new List<Vector3>();

    /// <summary>The name GetPath knows it by. Renaming an enabled path re-registers it.</summary>
    public string pathName
    {
        get { return _pathName; }
        set
        {
            if (registered) Unregister();
            _pathName = value;
            if (registered) Register();
        }
    }

    void OnEnable()
    {
        registered = true;
        Register();
    }

    void OnDisable()
    {
        Unregister();
        registered = false;
    }

    void Register()
    {
        if (!string.IsNullOrEmpty(_pathName)) paths[_pathName] = this;
    }

    void Unregister()
    {
        iTweenPath current;
        if (!string.IsNullOrEmpty(_pathName) && paths.TryGetValue(_pathName, out current) && current == this)
            paths.Remove(_pathName);
    }

    /// <summary>The nodes of the enabled path with that name, or null (logged) if there is none.</summary>
    public static Vector3[] GetPath(string requestedName)
    {
        iTweenPath path;
        if (requestedName != null && paths.TryGetValue(requestedName, out path))
            return path.nodes.ToArray();
        Debug.LogError("iTweenPath: no enabled path named " + requestedName);
        return null;
    }

    /// <summary>The same nodes, last to first.</summary>
    public static Vector3[] GetPathReversed(string requestedName)
    {
        Vector3[] nodes = GetPath(requestedName);
        if (nodes != null) System.Array.Reverse(nodes);
        return nodes;
    }
}
