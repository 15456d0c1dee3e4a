// Stand-in for the Gamelogic Extensions plug-in (namespace Gamelogic.Extensions): the
// Transform.GetChildren() extension that Shop and Airplane index into. Written from the scripts' use.
using System.Collections.Generic;
using UnityEngine;

namespace Gamelogic.Extensions
{
    public static class TransformExtensions
    {
        /// <summary>The transform's direct children, in sibling order.</summary>
        public static List<Transform> GetChildren(this Transform transform)
        {
            var children = new List<Transform>(transform.childCount);
            for (int i = 0; i < transform.childCount; i++)
                children.Add(transform.GetChild(i));
            return children;
        }
    }
}
