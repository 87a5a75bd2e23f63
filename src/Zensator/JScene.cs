/*
 * Scene objects and their manager. Each JScene is a GameObject that can own named group
 * containers, and enabling a JScene makes it JScene.Current. In Awake, JSceneManager collects the
 * JScene components under it by GameObject name and deactivates all but StartScene. ChangeScene
 * deactivates the current scene and activates the target, which also updates Current through
 * OnEnable. The string and generic overloads resolve to the JScene overload, and the generic one
 * looks up the type's name, so it finds a scene only when its GameObject carries that name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UtinyRipload;
using System;
using UnityEngine;

namespace Zensator
{
    public class JScene : MonoBehaviour
    {
        public static JScene Current;
        /// <summary>
        /// Maps each group name to a container child of this scene, which ClearGroups destroys.
        /// </summary>
        protected Dictionary<string, GameObject> _groupGameObjects = new Dictionary<string, GameObject>();

        public string Name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        /// <summary>
        /// Reusing a name replaces the dictionary entry. The earlier object stays a child of the
        /// scene but is no longer reached by ClearGroups.
        /// </summary>
        public void AddGroupGameObject(string groupName)
        {
            GameObject go = new GameObject(groupName);
            go.transform.parent = this.transform;
            this._groupGameObjects[groupName] = go;
        }

        public GameObject GetGroupGameObject(string groupName)
        {
            if (this._groupGameObjects.ContainsKey(groupName))
                return this._groupGameObjects[groupName];

            return null;
        }

        public void AttachToGroup(string groupName, GameObject go)
        {
            // The group must have been added first, because an unknown name gives null here.
            GameObject targetGo = this.GetGroupGameObject(groupName);
            go.transform.parent = targetGo.transform;
        }

        public void ClearGroups()
        {
            // Destroy removes the objects at the end of the frame, but the dictionary is emptied
            // at once.
            foreach (GameObject go in this._groupGameObjects.Values)
                Destroy(go);

            this._groupGameObjects.Clear();
        }

        public virtual void OnEnable()
        {
            Current = this;
        }

        public virtual void OnDisable()
        {
        }
    }

    public class JSceneManager : MonoBehaviour
    {
        public static JSceneManager Instance;
        protected JScene _startScene;

        public IDictionary<string, JScene> Scenes { get { return this._scenes; } }
        /// <summary>
        /// A view of JScene.Current, so the most recently enabled scene counts as active even when
        /// it was enabled outside ChangeScene.
        /// </summary>
        public JScene ActiveScene { get { return JScene.Current; } set { JScene.Current = value; } }
        public JScene StartScene { get { return this._startScene; } }

        public IDictionary<string, JScene> _scenes = new Dictionary<string, JScene>();

        public void Awake()
        {
            Instance = this;
            this.collect_scenes();
        }

        public virtual void Start()
        {
            if (null != this.StartScene)
            {
                ChangeScene(this.StartScene, null, null, false).WrapErrors();
            }
        }

        public void AddScene(JScene scene)
        {
            // Keys are GameObject names, so two scenes with the same name leave only the later one
            // registered.
            this._scenes[scene.Name] = scene;
        }

        public void RemoveScene(JScene scene)
        {
            if (null == scene)
                return;

            this._scenes.TryRemove(scene.Name);
            Destroy(scene.gameObject);
        }

        public JScene FindScene(string key)
        {
            JScene scene = null;
            this._scenes.TryGetValue(key, out scene);
            return scene;
        }

        public JScene GetFirstScene()
        {
            return _scenes.Values.FirstOrDefault();
        }

        protected void collect_scenes()
        {
            // Inactive children are included, so scenes start registered even while hidden.
            foreach (JScene scene in this.GetComponentsInChildren<JScene>(true))
                this.AddScene(scene);

            foreach (JScene scene in this._scenes.Values)
            {
                // Every scene other than StartScene is hidden. When StartScene is null, all of
                // them are hidden.
                if (this.StartScene != scene)
                    scene.gameObject.SetActive(false);
            }
        }

        public async Task<bool> ChangeScene(string scene_name
            , Action fun_changed = null
            , Action<float> fun_progress = null
            , bool use_fade = false)
        {
            return await ChangeScene(FindScene(scene_name), fun_changed, fun_progress, use_fade);
        }

        public async Task<bool> ChangeScene<T>(Action fun_changed = null
            , Action<float> fun_progress = null
            , bool use_fade = false)
            where T : JScene
        {
            return await ChangeScene(typeof(T).Name, fun_changed, fun_progress, use_fade);
        }

        public async Task<bool> ChangeScene(JScene scene
            , Action fun_changed = null
            , Action<float> fun_progress = null
            , bool use_fade = false)
        {
            if (null == scene)
            {
                JLogger.WriteError("NULL scene");
                return false;
            }

            // Asking for the scene that is already current only makes sure it is active. It
            // returns false without calling fun_changed, so false means either a null target or no
            // switch.
            if (this.ActiveScene == scene)
            {
                this.ActiveScene.gameObject.SetActive(true);
                return false;
            }

            if (null != this.ActiveScene)
                this.ActiveScene.gameObject.SetActive(false);

            // Current is set before activation. The target's OnEnable then sets the same value.
            this.ActiveScene = scene;

            if (null != scene)
                scene.gameObject.SetActive(true);

            if (null != fun_changed)
                fun_changed();

            return true;
        }
    }
}
