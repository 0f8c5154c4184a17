/*
 * Panel lifecycle shared with UIMgr. UIMgr.Open names a new panel with Setup, runs InitPanel once,
 * then calls OpenPanelWithArgs on every open. Closing goes through UIMgr.ClosePanel, or straight
 * to ClosePanelInternal for an unnamed panel. ClosePanelInternal marks the panel closed, runs
 * OnClose, drops its EventSystem registrations, closes its dependent panels and fires the close
 * callbacks once. AbstractAnimPanel layers coroutines on this: a delayed show-complete after each
 * open, and a delayed hide that ends by closing the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ixberex
{
    /// <summary>Base of every panel UIMgr opens: OnUIInit once, OnPanelOpen on each open, OnClose on close.</summary>
    public class AbstractPanel : MonoBehaviour
    {
        /// <summary>
        /// Empty until UIMgr calls Setup; CloseSelfPanel uses an empty name to tell a panel that
        /// UIMgr does not track.
        /// </summary>
        private string m_UIName;
        /// <summary>
        /// Set at the start of ClosePanelInternal and never cleared, so every later close request
        /// returns early.
        /// </summary>
        private bool m_Closed;
        private Action m_OnClosed;
        /// <summary>
        /// Id and handler pairs this panel registered, kept so they can all be unregistered on
        /// close.
        /// </summary>
        private readonly List<KeyValuePair<int, OnEvent>> m_Events = new List<KeyValuePair<int, OnEvent>>();
        private readonly List<AbstractPanel> m_DependPanels = new List<AbstractPanel>();

        public string uiName
        {
            get { return m_UIName; }
        }

        public bool isClosed
        {
            get { return m_Closed; }
        }

        protected virtual void OnUIInit()
        {
        }

        protected virtual void OnPanelOpen(params object[] args)
        {
        }

        protected virtual void OnClose()
        {
        }

        public virtual BackKeyCodeResult OnBackKeyDown()
        {
            return BackKeyCodeResult.NOT_PROCESS;
        }

        /// <summary>Registers with the EventSystem until UnRegisterAllEvent or close.</summary>
        public void RegisterEvent<T>(T key, OnEvent handler)
        {
            // An enum key converts to its underlying number; a pair already registered is skipped,
            // so a handler is never registered twice for the same id.
            int id = Convert.ToInt32(key);
            foreach (var e in m_Events)
            {
                if (e.Key == id && e.Value == handler)
                {
                    return;
                }
            }
            m_Events.Add(new KeyValuePair<int, OnEvent>(id, handler));
            TSingleton<EventSystem>.S.Register(id, handler);
        }

        public void UnRegisterAllEvent()
        {
            foreach (var e in m_Events)
            {
                TSingleton<EventSystem>.S.UnRegister(e.Key, e.Value);
            }
            m_Events.Clear();
        }

        public void CloseSelfPanel()
        {
            if (m_Closed)
            {
                return;
            }
            // A panel without a name was never set up by UIMgr, so it closes and destroys itself.
            if (string.IsNullOrEmpty(m_UIName))
            {
                ClosePanelInternal();
                Destroy(gameObject);
                return;
            }
            TMonoSingleton<UIMgr>.S.ClosePanel(this);
        }

        public Sprite FindSprite(string spriteName)
        {
            return Sprite.Placeholder(spriteName);
        }

        /// <summary>Opens a panel that closes together with this one.</summary>
        public AbstractPanel OpenDependPanel<T>(T id, params object[] args)
        {
            // After showing the other panel, Open brings this owner back to the front, so the
            // dependent panel sits just behind it.
            AbstractPanel panel = TMonoSingleton<UIMgr>.S.Open(id.ToString(), null, args, this);
            // Asking for this panel's own id returns this panel, which is not listed as its own
            // dependant.
            if (panel != null && panel != this && !m_DependPanels.Contains(panel))
            {
                m_DependPanels.Add(panel);
            }
            return panel;
        }

        internal void Setup(string uiName)
        {
            m_UIName = uiName;
        }

        internal void AddCloseCallback(Action onClose)
        {
            if (onClose != null)
            {
                m_OnClosed += onClose;
            }
        }

        // UIMgr calls it once, when it creates the panel.
        internal void InitPanel()
        {
            OnUIInit();
        }

        internal virtual void OpenPanelWithArgs(object[] args)
        {
            OnPanelOpen(args);
        }

        internal void ClosePanelInternal()
        {
            // Marked before anything else, so dependants or callbacks that call CloseSelfPanel on
            // this panel return at once.
            m_Closed = true;
            OnClose();
            UnRegisterAllEvent();
            // The list is copied and cleared before the loop, since each dependant's close runs
            // panel code while the loop is going.
            AbstractPanel[] depends = m_DependPanels.ToArray();
            m_DependPanels.Clear();
            foreach (var panel in depends)
            {
                if (panel != null)
                {
                    panel.CloseSelfPanel();
                }
            }
            // The callbacks are taken and cleared before running, so they fire only once.
            Action onClosed = m_OnClosed;
            m_OnClosed = null;
            if (onClosed != null)
            {
                onClosed();
            }
        }
    }

    /// <summary>Panel with a short show and hide: OnPanelShowComplete after the show; HideSelfWithAnim hides, calls OnPanelHideComplete, then closes.</summary>
    public class AbstractAnimPanel : AbstractPanel
    {
        protected const float ANIM_TIME = 0.2f;

        private Coroutine m_ShowRoutine;
        private Coroutine m_HideRoutine;
        /// <summary>
        /// Blocks a second HideSelfWithAnim until the hide finishes; a reopen clears it.
        /// </summary>
        private bool m_IsHiding;

        public void HideSelfWithAnim()
        {
            if (isClosed || m_IsHiding)
            {
                return;
            }
            m_IsHiding = true;
            StopAnim();
            m_HideRoutine = StartCoroutine(HideRoutine());
        }

        protected virtual void OnPanelShowComplete()
        {
        }

        protected virtual void OnPanelHideComplete()
        {
        }

        internal override void OpenPanelWithArgs(object[] args)
        {
            m_IsHiding = false;
            StopAnim();
            base.OpenPanelWithArgs(args);
            // OnPanelOpen may have closed the panel or started a hide; in either case no show
            // runs.
            if (!isClosed && !m_IsHiding)
            {
                m_ShowRoutine = StartCoroutine(ShowRoutine());
            }
        }

        private void StopAnim()
        {
            if (m_ShowRoutine != null)
            {
                StopCoroutine(m_ShowRoutine);
                m_ShowRoutine = null;
            }
            if (m_HideRoutine != null)
            {
                StopCoroutine(m_HideRoutine);
                m_HideRoutine = null;
            }
        }

        private IEnumerator ShowRoutine()
        {
            yield return new WaitForSeconds(ANIM_TIME);
            m_ShowRoutine = null;
            if (!isClosed)
            {
                OnPanelShowComplete();
            }
        }

        private IEnumerator HideRoutine()
        {
            yield return new WaitForSeconds(ANIM_TIME);
            m_HideRoutine = null;
            m_IsHiding = false;
            if (isClosed)
            {
                yield break;
            }
            OnPanelHideComplete();
            CloseSelfPanel();
        }
    }
}
