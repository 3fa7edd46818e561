// Stand-in for UnityEngine.SceneManagement's Scene: a handle to a loaded scene.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Wraps a SceneData record; GetRootGameObjects returns an empty array without one and never
    /// checks isLoaded, while Unity throws for a scene that is not loaded.
    /// </summary>
    public struct Scene
    {
        private readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public string name
        {
            get { return data?.name; }
        }

        public int buildIndex
        {
            get { return data == null ? -1 : data.buildIndex; }
        }

        public bool isLoaded
        {
            get { return data != null && data.isLoaded; }
        }

        /// <summary>The top-level objects of the scene, in the order they were made.</summary>
        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            if (data != null)
            {
                foreach (GameObject gameObject in Lifecycle.LiveGameObjects())
                {
                    if (gameObject.transform.parent == null && gameObject.sceneData == data)
                    {
                        roots.Add(gameObject);
                    }
                }
            }
            return roots.ToArray();
        }
    }
}
