/*
 * Maps each UIType to its screen prefab, loading one prefab per enum value from Resources; the
 * dictionary stays null until Initialize runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DCCore.Logic
{
    /// <summary>One screen prefab a UIType, from Resources/Prefabs/UI/Screens/&lt;UIType&gt;.</summary>
    public class SceneScreenUIPrefabPack : MonoBehaviour
    {
        public Dictionary<UIType, GameObject> SceneUIPrefabDict { get; private set; }

        public void Initialize()
        {
            SceneUIPrefabDict = new Dictionary<UIType, GameObject>();
            foreach (UIType type in Enum.GetValues(typeof(UIType)))
            {
                GameObject prefab = Resources.Load<GameObject>(string.Format("Prefabs/UI/Screens/{0}", type));
                // A type with no prefab at that path gets no entry, so lookups must allow missing
                // keys.
                if (prefab != null)
                    SceneUIPrefabDict.Add(type, prefab);
            }
        }
    }
}
