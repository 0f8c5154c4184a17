/*
 * Plays a clip effect on a UI element by passing its RectTransform, a duration and a scale
 * difference to the child UIClipImage found at init.
 */
using Ixberex;
using UnityEngine;

namespace SydaTia.Game
{
    public class UIClipPanel : AbstractPanel
    {
        private UIClipImage m_ClipImage;
        protected override  void OnUIInit()
        {
            base.OnUIInit();
            m_ClipImage = GetComponentInChildren<UIClipImage>();
        }

        protected override void OnPanelOpen(params object[] args)
        {
            // args must be a Transform, a float and a Vector3 in that order, and the target needs
            // a RectTransform.
            Transform target = (Transform)args[0];
            float time = (float)args[1];
            Vector3 scaleDiff = (Vector3)args[2];
            RectTransform rect = target.GetComponent<RectTransform>();
            m_ClipImage.ShowClip(rect,time,scaleDiff);
        }

    }
}
