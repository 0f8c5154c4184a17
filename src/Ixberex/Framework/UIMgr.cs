/*
 * Panel registry and stack for the UI. Open loads UI/<name> under UIRoot's panelRoot, or reuses
 * the live panel of that name, then moves it to the front, adds the close callback and runs the
 * panel's open step. m_Panels keeps open order, so the Escape handler in Update asks the newest
 * panel first. ClosePanel removes the panel from the registry before AbstractPanel's close steps
 * and then destroys its GameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixberex
{
    public enum EngineUI
    {
        MaskPanel,
    }

    public enum BackKeyCodeResult
    {
        NOT_PROCESS,
        PROCESS_AND_BLOCK,
    }

    /// <summary>The UI root (from the prefab "UIRoot"): its camera and the canvas the panels live under.</summary>
    public class UIRoot : TMonoSingleton<UIRoot>
    {
        public Camera uiCamera;
        public Transform panelRoot;
    }

    /// <summary>Opens panels from the prefabs UI/&lt;id name&gt;, one open panel per id name; the front panel is the last sibling.</summary>
    public class UIMgr : TMonoSingleton<UIMgr>
    {
        private static readonly object[] s_NoArgs = new object[0];
        /// <summary>
        /// Ordered from oldest to most recently opened or reopened.
        /// </summary>
        private readonly List<AbstractPanel> m_Panels = new List<AbstractPanel>();

        public AbstractPanel OpenPanel<T>(T id, params object[] args)
        {
            return Open(id.ToString(), null, args, null);
        }

        /// <summary>Opens the panel in front; onClose is called once when it closes.</summary>
        public AbstractPanel OpenTopPanel<T>(T id, Action onClose = null, params object[] args)
        {
            return Open(id.ToString(), onClose, args, null);
        }

        public void ClosePanelAsUIID<T>(T id)
        {
            AbstractPanel panel = GetPanel(id);
            if (panel != null)
            {
                ClosePanel(panel);
            }
        }

        public AbstractPanel GetPanel<T>(T id)
        {
            string name = id.ToString();
            // Panels destroyed outside UIMgr compare equal to null in Unity and are purged here.
            m_Panels.RemoveAll(p => p == null);
            return m_Panels.Find(p => p.uiName == name);
        }

        internal AbstractPanel Open(string name, Action onClose, object[] args, AbstractPanel owner)
        {
            args = args ?? s_NoArgs;
            AbstractPanel panel = GetPanel(name);
            if (panel == null)
            {
                GameObject prefab = Resources.Load<GameObject>("UI/" + name);
                if (prefab == null)
                {
                    Log.e("UIMgr: no panel prefab UI/" + name);
                    return null;
                }
                GameObject go = Instantiate(prefab, TMonoSingleton<UIRoot>.S.panelRoot);
                go.name = name;
                panel = go.GetComponent<AbstractPanel>();
                if (panel == null)
                {
                    Log.e("UIMgr: prefab UI/" + name + " has no panel");
                    Destroy(go);
                    return null;
                }
                panel.Setup(name);
                m_Panels.Add(panel);
                go.transform.SetAsLastSibling();
                // The close callback is attached before InitPanel, so a panel that closes itself
                // during init still fires it.
                panel.AddCloseCallback(onClose);
                panel.InitPanel();
            }
            else
            {
                m_Panels.Remove(panel);
                m_Panels.Add(panel);
                panel.transform.SetAsLastSibling();
                // Each reopen with an onClose adds another callback; all of them run once when the
                // panel closes.
                panel.AddCloseCallback(onClose);
            }
            if (!panel.isClosed)
            {
                panel.OpenPanelWithArgs(args);
            }
            if (owner != null && !owner.isClosed)
            {
                owner.transform.SetAsLastSibling();
            }
            // A panel closed by its own init or open code is reported as null.
            return panel.isClosed ? null : panel;
        }

        internal void ClosePanel(AbstractPanel panel)
        {
            if (panel == null || panel.isClosed)
            {
                return;
            }
            // Removed first, so a close callback that reopens the same name gets a fresh panel
            // rather than this one.
            m_Panels.Remove(panel);
            panel.ClosePanelInternal();
            Destroy(panel.gameObject);
        }

        private void Update()
        {
            if (!Input.GetKeyDown(KeyCode.Escape))
            {
                return;
            }
            // Copied because OnBackKeyDown may open or close panels; the newest panel is asked
            // first, and PROCESS_AND_BLOCK stops the walk.
            AbstractPanel[] panels = m_Panels.ToArray();
            for (int i = panels.Length - 1; i >= 0; i--)
            {
                if (panels[i] != null && !panels[i].isClosed && panels[i].OnBackKeyDown() == BackKeyCodeResult.PROCESS_AND_BLOCK)
                {
                    break;
                }
            }
        }
    }
}
