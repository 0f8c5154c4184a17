/*
 * Lets the player drag a hammer over the cube grid and smash where it is released. Pressing with
 * at least one hammer in stock shows the hammer image above the finger; with none in stock it
 * opens the tool panel, which offers a hammer for an ad. Dragging moves the image. Releasing over
 * a filled grid cell plays the animation, spends one hammer and, after a short delay, asks the
 * progress manager to smash that cell; releasing anywhere else just hides the hammer.
 * m_CanUseHammer is set on press and gates both drag and release.
 */
using System.Collections;
using Ixberex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class HammerTool : MonoBehaviour, IPointerDownHandler,IPointerUpHandler,IDragHandler
    {
        [SerializeField] private RectTransform m_HammerRect;
        [SerializeField] private Image m_HammerImg;
        [SerializeField] private Animation m_Anim;
        [SerializeField] private Canvas m_Canvas;

        private bool m_CanUseHammer;

        public void OnDrag(PointerEventData eventData)
        {
            if (!m_CanUseHammer)
            {
                return;
            }
            Vector2 localPositon = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                GetComponent<RectTransform>(), 
                eventData.position,
                m_Canvas.worldCamera, 
                out localPositon
                );
            // The 200-unit upward offset keeps the hammer above the finger rather than under it.
            // The position is local to this object's rect.
            m_HammerRect.anchoredPosition = localPositon + Vector2.up * 200;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            TMonoSingleton<AudioMgr>.S.PlaySound("default_Btn");
            if (TSingleton<GameDataMgr>.S.GetCubeModeData().hammerCount > 0)
            {
                m_CanUseHammer = true;
                m_HammerImg.enabled = true;
                //初始化锤子位置
                Vector2 localPositon = Vector2.zero;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    GetComponent<RectTransform>(),
                    eventData.position,
                    m_Canvas.worldCamera,
                    out localPositon
                    );
                m_HammerRect.anchoredPosition = localPositon + Vector2.up * 200;
            }
            else
            {
                //打开弹窗 观看广告 获得一个锤子
                m_CanUseHammer = false;
                // Argument 0 selects the hammer offer in the tool panel.
                TMonoSingleton<UIMgr>.S.OpenPanel(UIID.CubeModeToolPanel, 0);
            }

        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!m_CanUseHammer)
            {
                return;
            }
            // The hammer's UI position is taken to screen space through the canvas camera, then
            // into world space through the main camera, giving the grid check a world point.
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(m_Canvas.worldCamera.WorldToScreenPoint(m_HammerRect.transform.position));
            int row;
            int col;
            if (TMonoSingleton<CubeGameProgressMgr>.S.CheckGridFilledByPosition(worldPos, out row, out col))
            {
                m_Anim.Play();
                // One hammer is taken on release, so a press before the smash lands sees the
                // lowered count.
                TSingleton<GameDataMgr>.S.GetCubeModeData().OnHammerCountRefresh(-1);
                StartCoroutine(UseHammer(row, col));
            }
            else
            {
                m_HammerRect.localPosition = Vector3.zero;
                m_HammerImg.enabled = false;
            }
        }

        IEnumerator UseHammer(int row, int col)
        {
            // The 0.4-second wait lets the animation play before the cell is smashed and the
            // hammer is reset.
            yield return new WaitForSeconds(0.4f);
            TMonoSingleton<CubeGameProgressMgr>.S.OnUsingHammer(row, col);
            m_HammerRect.localPosition = Vector3.zero;
            m_HammerImg.enabled = false;
            m_Anim.Stop();
            m_HammerImg.transform.localRotation = Quaternion.identity;
        }
    }
}
