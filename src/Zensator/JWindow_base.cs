/*
 * Base class for UI windows. It opens and closes windows and toggles objects. It can lock all of a
 * window's buttons for a timeout through coroutines tracked by unique ids, or disable the group of
 * buttons sharing the clicked button's parent name. A pointer press raises a shared focus
 * callback. Static helpers create, list and remove list items under a parent transform. Close goes
 * through JWindowManager rather than deactivating the window itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Zensator
{
    public class JWindow_base : JObject, IPointerDownHandler
    {
        /// <summary>
        /// A single static callback shared by every window, raised on pointer down when
        /// UsingFocusWindow is set.
        /// </summary>
        public static Action<JWindow_base> OnFocusWindow;

        public static string GuiPath { get; set; }
        public bool BringToFront = true;
        public bool UsingFocusWindow = true;

        protected RectTransform _rectTransform;
        /// <summary>
        /// Looks the component up on each access. SetPosition uses the field cached in Awake
        /// instead, so SetPosition needs Awake to have run.
        /// </summary>
        public RectTransform RectTransform { get { return GetComponent<RectTransform>(); } }

        /// <summary>
        /// Pending locks by id. An entry is removed by ButtonUnlock, or by the coroutine when its
        /// timeout ends.
        /// </summary>
        private Dictionary<long /*button pointer id*/, Coroutine> _overlap_coroutine = new Dictionary<long, Coroutine>();
        private Dictionary<string /* 버튼 그룹이름 */, List<Button>> _button_groups = new Dictionary<string, List<Button>>();
        /// <summary>
        /// The group that DisableGroupButton last turned off, or null when none is off.
        /// </summary>
        private string _disable_group_name;

        #region UI Action
        ////////////////////////////////////////////////////////////////////////////////////////////
        // UI Action
        ////////////////////////////////////////////////////////////////////////////////////////////
        public virtual void Open()
        {
            gameObject.SetActive(true);
        }

        public virtual void Close()
        {
            // Does nothing when no window manager exists.
            if (null != JSingleton<JWindowManager>.Instance)
                JSingleton<JWindowManager>.Instance.CloseWindow(this, false);
        }

        public virtual bool ToggleOpenClose()
        {
            // Returns the new active state: true when the window was just opened.
            bool open = gameObject.activeSelf;
            gameObject.SetActive(!open);
            return !open;
        }

        public virtual bool ToggleOpenClose(GameObject go)
        {
            bool open = go.activeSelf;
            go.SetActive(!open);
            // Unlike the overload above, this returns the state before the toggle, which is true
            // when the object was open and is now closed.
            return open;
        }

        public override void Awake()
        {
            base.Awake();
            _rectTransform = GetComponent<RectTransform>();
        }

        public virtual void SetPosition(Vector3 pos)
        {
            _rectTransform.anchoredPosition = pos;
        }

        public virtual void RefreshData()
        {

        }

        // Window Close 할때 마지막에 호출됨.
        public virtual void FadeEnd()
        {

        }

        // Button overlap
        private class OverlapInfo
        {
            public float _wait_time;
            public Action _error_action;
            public long _coroutine_id;
        }

        public long ButtonLock(Action error_action = null)
        {
            // The default lock lasts 10 seconds.
            return ButtonLock(10.0f, error_action);
        }

        public virtual long ButtonLock(float wait_time, Action error_action = null)
        {
            long coroutine_id = JUtil.CreateUniqueId();

            OverlapInfo info = new OverlapInfo()
            {
                _wait_time = wait_time,
                _error_action = error_action,
                _coroutine_id = coroutine_id
            };


            // StartCoroutine runs the coroutine up to its first yield, so the buttons are already
            // disabled here. The wait always yields at least once, so the Add happens before the
            // coroutine's own Remove.
            _overlap_coroutine.Add(coroutine_id, StartCoroutine("OverlapButtonCoroutine", info));
            return coroutine_id;
        }


        /// <summary>
        /// A successful unlock stops the timer without calling error_action and returns false. An
        /// id that has already timed out has been removed by the coroutine, so it takes the true
        /// path.
        /// </summary>
        public virtual bool ButtonUnlock(long coroutine_id, bool enable_button = true)
        {
            if (_overlap_coroutine.ContainsKey(coroutine_id))
            {
                StopCoroutine(_overlap_coroutine[coroutine_id]);

                // EnableButton turns every child button back on, including ones that another
                // pending lock still expects to be off.
                if (enable_button)
                    EnableButton();

                _overlap_coroutine.Remove(coroutine_id);
            }
            else
            {
                // 버그로 인해 ButtonLock 또는 ButtonUnlock호출이 짝이 맞지않은 경우
                return true;            // Lock, Unlock 짝이 맞지 않는 경우 Unlock하지 않았다는 것을 알리기 위해 true
            }

            return false;
        }

        private IEnumerator OverlapButtonCoroutine(OverlapInfo overlap_info)
        {
            DisableButton();

            yield return new WaitForSeconds(overlap_info._wait_time);

            // On timeout the buttons come back first and error_action then reports the expiry,
            // before the entry is dropped.
            EnableButton();

            if (null != overlap_info._error_action)
            {
                overlap_info._error_action.Invoke();
            }

            _overlap_coroutine.Remove(overlap_info._coroutine_id);
        }

        public void DisableButton()
        {
            // GetComponentsInChildren skips inactive objects here, so buttons under hidden
            // children keep their state. EnableButton does the same.
            foreach (Button button in gameObject.GetComponentsInChildren<Button>())
                button.interactable = false;
        }

        public void EnableButton()
        {
            foreach (Button button in gameObject.GetComponentsInChildren<Button>())
                button.interactable = true;
        }

        // 버튼 그룹화 Disable
        public void DisableGroupButton()
        {
            // The selected object is the button just clicked, and its group is its parent's name.
            if (null == EventSystem.current.currentSelectedGameObject)
                return;


            Transform parent_tm = EventSystem.current.currentSelectedGameObject.transform.parent;
            // select GO가 그룹핑에 등록되어 있지 않으면 자동등록.
            if (false == _button_groups.ContainsKey(parent_tm.name))
                SetGroupButton();
            // The selected object is not a button of this window.
            if (false == _button_groups.ContainsKey(parent_tm.name))
                return;

            foreach (Button button_go in _button_groups[parent_tm.name])
                button_go.interactable = false;

            // Only one group name is remembered, so a second disable means EnableGroupButton
            // restores only the later group.
            _disable_group_name = parent_tm.name;
        }

        // 그룹핑된 버튼을 Enable 시킴.
        public void EnableGroupButton()
        {
            if (null != _disable_group_name)
                foreach (Button button in _button_groups[_disable_group_name])
                    button.interactable = true;

            _disable_group_name = null;
        }

        // 버튼 그룹화
        public void SetGroupButton()
        {
            // Rebuilds from scratch, so groups reflect only the buttons active now. Parents that
            // share a name merge into one group.
            _button_groups.Clear();

            foreach (Button button in gameObject.GetComponentsInChildren<Button>())
            {
                // 부모가 없으면 무시.
                if (null == button.transform.parent) continue;

                // 부모의 이름으로 그룹을 나눔.
                GameObject parent_go = button.transform.parent.gameObject;

                if (false == _button_groups.ContainsKey(parent_go.name))
                    _button_groups.Add(parent_go.name, new List<Button>());

                _button_groups[parent_go.name].Add(button);
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            // BringToFront plays no part here, and only UsingFocusWindow gates the callback.
            if (UsingFocusWindow && null != OnFocusWindow)
                OnFocusWindow(this);
        }

        #endregion

        #region static functions

        public static void ClearListItem(Transform parentTM)
        {
            JUtil.DestroyAllChildren(parentTM, false);
        }

        public static T AddListItem<T>(GameObject prefab, Transform parentTM, bool resetTM = true) where T : JListItem_base
        {
            // Spawned without a parent, then attached. SetParent keeps the world pose, so resetTM
            // is what zeroes the local position and sets the scale to 1.
            GameObject item = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity, null);

            // Null when the prefab lacks a T, though the instance is still created and parented.
            T component = item.GetComponent<T>();

            item.transform.SetParent(parentTM);

            if (resetTM)
            {
                item.transform.localPosition = Vector3.zero;
                item.transform.localScale = new Vector3(1, 1, 1);
            }

            return component;
        }

        public static IEnumerable<T> GetListItems<T>(Transform parentTM) where T : JListItem_base
        {
            // Lazy: children are read when the sequence is enumerated, and children without a T
            // are skipped.
            for (int childIndex = 0; childIndex < parentTM.childCount; ++childIndex)
            {
                T component = parentTM.GetChild(childIndex).GetComponent<T>();
                if (null != component)
                    yield return component;
            }
        }

        public static void RemoveListItem<T>(Transform parentTM, Func<T, bool> pred) where T : JListItem_base
        {
            // Removes the whole child object wherever pred is true. Destroy waits until the end of
            // the frame, so those children still appear to GetListItems in the same frame.
            for (int childIndex = parentTM.childCount - 1; 0 <= childIndex; --childIndex)
            {
                T component = parentTM.GetChild(childIndex).GetComponent<T>();
                if (null != component)
                    if (pred(component))
                        Destroy(component.gameObject);
            }
        }

        #endregion
    }
}
