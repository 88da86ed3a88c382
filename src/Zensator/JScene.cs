/*
 * Marks a scene root as the current scene whenever it is enabled. It also keeps named child
 * GameObjects as groups, so other objects can be parented by group name and every group destroyed
 * at once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zensator
{
    public class JScene : MonoBehaviour
    {
        public static JScene Current;

        public string Name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        protected Dictionary<string, GameObject> _groupGameObjects = new Dictionary<string, GameObject>();

        public virtual void OnEnable()
        {
            // Each enable overwrites the static, so the most recently enabled scene is current;
            // disabling does not reset it.
            Current = this;
        }

        public virtual void OnDisable()
        {
            
        }

        public void AddGroupGameObject(string groupName)
        {
            GameObject groupGO = new GameObject(groupName);
            groupGO.transform.parent = this.transform;
            // A duplicate name replaces the entry, leaving the earlier group object parented but
            // no longer tracked.
            _groupGameObjects[groupName] = groupGO;
        }

        public GameObject GetGroupGameObject(string groupName)
        {
            if (_groupGameObjects.ContainsKey(groupName) == true)
            {
                return _groupGameObjects[groupName];
            }

            return null;
        }

        /// <summary>
        /// The group must have been added first; an unknown name gives null from
        /// GetGroupGameObject.
        /// </summary>
        public void AttachToGroup(string groupName, GameObject go)
        {
            GameObject groupGO = GetGroupGameObject(groupName);
            go.transform.parent = groupGO.transform;
        }

        public void ClearGroups()
        {
            foreach (var go in _groupGameObjects.Values)
            {
                GameObject.Destroy(go);
            }
            _groupGameObjects.Clear();
        }
    }
}
