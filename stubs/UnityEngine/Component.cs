// Stand-in for the engine's Component and Behaviour (UnityEngine): access to the owner and its siblings.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public Component() { go = Engine.constructing; }

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go != null ? go.tf : null; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set { Engine.SetEnabled(this, value); }
        }
        public bool isActiveAndEnabled { get { return enabledFlag && go != null && go.activeInHierarchy; } }
    }
}
