/*
 * Runs the classic-mode in-game HUD: it shows level, score, target score, a progress bar, the
 * three prop counts and the bonus value, and it reacts to gameplay events. OnUIInit runs the
 * one-time setup: it wires the buttons and creates the object pools. OnPanelOpen registers the
 * event handlers and OnClose removes them, so HandleEvent and UpdatePt only run while the panel is
 * open. A prop button spends one count from the classic-mode data, or opens
 * ClassicModeGetPropPanel with a tool index of 0, 1 or 2. The cheer and level-complete animations
 * share the single m_Spine object.
 */
using System.Collections;
using System.Collections.Generic;
using HedgehogTeam.EasyTouch;
using Ixberex;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class ClassicModeGamePanel : AbstractPanel, IInputObserver
    {
        [SerializeField] Text m_LevelText;
        [SerializeField] Text m_ScoreText;
        [SerializeField] Text m_TargetScoreText;
        [SerializeField] Text m_LevelCompleteText;
        [SerializeField] Image m_ScoreProgressBar;
        [SerializeField] Button m_PauseBtn;
        [SerializeField] Button m_ClaimBtn;
        [SerializeField] Text m_BonusValueText;
        [SerializeField] GameObject m_ScoreItemPrefab;
        /// <summary>
        /// Shared by ShowCheerSpine and ShowLevelCompleteSpine, and hidden again when each
        /// animation completes.
        /// </summary>
        [SerializeField] Spine.Unity.SkeletonGraphic m_Spine;
        [SerializeField] GameObject m_ClickSpinePrefab;
        [SerializeField] SelectGridItem m_SelectGridItem;

        [SerializeField] Button m_RefreshItemBtn;
        [SerializeField] Button m_ClickClearItemBtn;
        [SerializeField] Button m_ClickChangeColorBtn;

        [SerializeField] Text m_RefreshPropText;
        [SerializeField] Text m_ClickClearPropText;
        [SerializeField] Text m_ClickChangeText;

        /// <summary>
        /// The panel's own rect is the parent and the coordinate space for spawned score items and
        /// for the select-grid popup.
        /// </summary>
        RectTransform m_Rt;
        private Vector3 m_ScoreTextPos;
        /// <summary>
        /// Converts screen points into the panel's local space in ShowSelectGridItem and
        /// SpawnScoreItem.
        /// </summary>
        private Camera m_UICamera;

        /// <summary>
        /// Makes the level-complete animation one-shot per level. ShowLevelCompleteSpine sets it,
        /// and the restart and next-level events clear it.
        /// </summary>
        private bool m_IsLevelCompleteSpineShowed;

        #region Inherite from AbstractPanel

        protected override void OnUIInit()
        {
            base.OnUIInit();

            m_Rt = this.GetComponent<RectTransform>();
            m_ScoreTextPos = m_ScoreText.GetComponent<RectTransform>().position;

            // Requires a UIRoot in the scene when the panel first initialises.
            m_UICamera = GameObject.FindObjectOfType<UIRoot>().uiCamera;

            // Pools are keyed by prefab name, which is the same key SpawnScoreItem passes to
            // Allocate.
            GameObjectPoolMgr.S.AddPool(m_ScoreItemPrefab.name, m_ScoreItemPrefab, 30, 20);
            GameObjectPoolMgr.S.AddPool(m_ClickSpinePrefab.name, m_ClickSpinePrefab, 4, 4);
            
            m_Spine.gameObject.SetActive(false);

            m_PauseBtn.onClick.AddListener(() =>
            {
                UIMgr.S.OpenPanel(UIID.ClassicModePausePanel);
                AudioMgr.S.PlaySoundShoot("default_Btn");
            });
            
            m_ClaimBtn.onClick.AddListener(() =>
            {
                AudioMgr.S.PlaySoundShoot("default_Btn");
                UIMgr.S.OpenPanel(UIID.WithdrawPanel);
            });

            m_RefreshItemBtn.onClick.AddListener(() =>
            {
                AudioMgr.S.PlaySoundShoot("default_Btn");
                // The prop is applied before the stored count is decremented, and the texts are
                // refreshed afterwards. When the count is zero, nothing is spent and the get-prop
                // panel opens instead.
                if (GameDataMgr.S.GetClassicModeData().refreshPropCount > 0)
                {
                    ClassicModeMgr.S.RefreshItem();

                    GameDataMgr.S.GetClassicModeData().AddRefreshPropCount(-1);

                    SetPropCount();
                }
                else
                {
                    // Index 0 makes ClassicModeGetPropPanel offer the refresh prop, 1 the
                    // click-clear prop and 2 the colour-change prop.
                    UIMgr.S.OpenPanel(UIID.ClassicModeGetPropPanel, 0);
                }
            });

            m_ClickClearItemBtn.onClick.AddListener(() =>
            {
                AudioMgr.S.PlaySoundShoot("default_Btn");
                if (GameDataMgr.S.GetClassicModeData().clickClearPropCount > 0)
                {
                    ClassicModeMgr.S.ClickClear();

                    GameDataMgr.S.GetClassicModeData().AddClickClearPropCount(-1);

                    SetPropCount();
                }
                else
                {
                    UIMgr.S.OpenPanel(UIID.ClassicModeGetPropPanel, 1);
                }
            });

            m_ClickChangeColorBtn.onClick.AddListener(() =>
            {
                AudioMgr.S.PlaySoundShoot("default_Btn");
                if (GameDataMgr.S.GetClassicModeData().clickToChangePropCount > 0)
                {
                    ClassicModeMgr.S.ClickToChange();

                    GameDataMgr.S.GetClassicModeData().AddClickToChangePropCount(-1);

                    SetPropCount();
                }
                else
                {
                    UIMgr.S.OpenPanel(UIID.ClassicModeGetPropPanel, 2);
                }
            });
        }

        /// <summary>
        /// UnregisterEvent must remove exactly these pairs. The credit update goes to UpdatePt, and
        /// every other event goes to HandleEvent.
        /// </summary>
        void RegisterEvent()
        {
            EventSystem.S.Register(EventID.OnAddScore, HandleEvent);
            EventSystem.S.Register(EventID.OnSpawnScoreItem, HandleEvent);
            EventSystem.S.Register(EventID.OnShowCheerSpine, HandleEvent);
            EventSystem.S.Register(EventID.OnClassicModeGameRestart, HandleEvent);
            EventSystem.S.Register(EventID.OnClassicModeNextLevel, HandleEvent);
            EventSystem.S.Register<CreditEventID>(CreditEventID.OnCreditPtUpdate, UpdatePt);
            EventSystem.S.Register(EventID.OnChangePropItemTapped, HandleEvent);
            EventSystem.S.Register(EventID.OnClassicModeRefreshPropCount, HandleEvent);
        }

        void UnregisterEvent()
        {
            EventSystem.S.UnRegister(EventID.OnAddScore, HandleEvent);
            EventSystem.S.UnRegister(EventID.OnSpawnScoreItem, HandleEvent);
            EventSystem.S.UnRegister(EventID.OnShowCheerSpine, HandleEvent);
            EventSystem.S.UnRegister(EventID.OnClassicModeGameRestart, HandleEvent);
            EventSystem.S.UnRegister(EventID.OnClassicModeNextLevel, HandleEvent);
            EventSystem.S.UnRegister<CreditEventID>(CreditEventID.OnCreditPtUpdate, UpdatePt);
            EventSystem.S.UnRegister(EventID.OnChangePropItemTapped, HandleEvent);
            EventSystem.S.UnRegister(EventID.OnClassicModeRefreshPropCount, HandleEvent);
        }

        protected override void OnPanelOpen(params object[] args)
        {
            base.OnPanelOpen(args);
            // Handlers are registered before SetUI, so score changes from here on update the
            // freshly set texts.
            RegisterEvent();
            SetUI();

            SetBonusValueText();

            m_SelectGridItem.Hide();

            MusicMgr.S.PlayBgMusic("classic_mode_bgm");
        }

        private void SetUI()
        {
            SetPropCount();
            m_LevelCompleteText.gameObject.SetActive(false);

            m_ScoreText.text = GameDataMgr.S.GetClassicModeData().score.ToString();
            // The bar restarts empty even if the stored score is non-zero. It is only recomputed
            // on the next OnAddScore.
            m_ScoreProgressBar.fillAmount = 0;
            int levelNum = GameDataMgr.S.GetClassicModeData().level;
            m_LevelText.text = levelNum.ToString();
            // The target comes from the level table row for the current stored level.
            m_TargetScoreText.text = TDClassicModeLevelTable.GetData(levelNum).score.ToString();
        }

        private void SetPropCount()
        {
            m_RefreshPropText.text = GameDataMgr.S.GetClassicModeData().refreshPropCount.ToString();

            m_ClickClearPropText.text = GameDataMgr.S.GetClassicModeData().clickClearPropCount.ToString();

            m_ClickChangeText.text = GameDataMgr.S.GetClassicModeData().clickToChangePropCount.ToString();
        }

        protected override void OnClose()
        {
            base.OnClose();
            // Mirrors RegisterEvent so a closed panel no longer reacts to score or prop events.
            UnregisterEvent();
            InputMgr.S.RemoveTouchObserver(this);
        }

        #endregion
        
        /// <summary>
        /// The param layout depends on the event. The casts below assume the sender's types and
        /// throw InvalidCastException otherwise.
        /// </summary>
        private void HandleEvent(int id, params object[] param)
        {
            EventID eventId = (EventID)id;

            switch (eventId)
            {
                case EventID.OnAddScore:
                    m_ScoreText.text = GameDataMgr.S.GetClassicModeData().score.ToString();
                    int targetScore = TDClassicModeLevelTable.GetData(GameDataMgr.S.GetClassicModeData().level).score;
                    // Ratio of score to target, for example 750 / 1000 gives 0.75.
                    // Image.fillAmount clamps values above 1, so overshooting the target shows a
                    // full bar.
                    m_ScoreProgressBar.fillAmount = (float)GameDataMgr.S.GetClassicModeData().score / targetScore;
                    // Runs on every score event at or past the target. The flag inside
                    // ShowLevelCompleteSpine keeps the animation to a single play.
                    if (GameDataMgr.S.GetClassicModeData().score >= targetScore)
                    {
                        if (!m_LevelCompleteText.gameObject.activeSelf)
                        {
                            m_LevelCompleteText.gameObject.SetActive(true);
                        }

                        ShowLevelCompleteSpine();
                    }

                    break;
                case EventID.OnSpawnScoreItem:
                    // param[0] is the world position where the points were scored, and param[1] is
                    // the point value.
                    Vector3 pos = (Vector3)param[0];
                    int score = (int)param[1];
                    StartCoroutine(SpawnScoreItem(pos, score));
                    break;
                case EventID.OnShowCheerSpine:
                    int count = (int)param[0];
                    ShowCheerSpine(count);
                    break;
                case EventID.OnClassicModeGameRestart:
                // Both events fall through to the same reset: the animation flag is cleared and
                // all texts and the bar are reloaded for the current level.
                case EventID.OnClassicModeNextLevel:
                    m_IsLevelCompleteSpineShowed = false;
                    SetUI();
                    break;                
                case EventID.OnChangePropItemTapped:
                    // param[0] is the tapped item's world position, and param[1] is the item
                    // itself.
                    Vector3 worldPos = (Vector3) param[0];
                    ClassicGridItem item = (ClassicGridItem) param[1];
                    ShowSelectGridItem(worldPos, item);
                    break;
                case EventID.OnClassicModeRefreshPropCount:
                    SetPropCount();
                    break;
            }
        }

        /// <summary>
        /// Projects the world position through Camera.main to the screen, then into panel space
        /// through the UI camera. The x value is clamped to ±157 and y is raised by 100, so local
        /// (-200, 300) becomes (-157, 400). If the conversion fails, the popup keeps its previous
        /// position but is still shown.
        /// </summary>
        private void ShowSelectGridItem(Vector3 worldPos, ClassicGridItem item)
        {
            Vector3 pos = Camera.main.WorldToScreenPoint(worldPos);
            RectTransform rt = m_SelectGridItem.gameObject.GetComponent<RectTransform>();
            rt.SetParent(m_Rt);
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(m_Rt, pos, m_UICamera, out Vector2 v))
            {
                v.x = Mathf.Clamp(v.x, -157, 157);
                v.y += 100;
                rt.anchoredPosition = v;
            }

            m_SelectGridItem.Show(item);
        }
        
        /// <summary>
        /// After a 0.5 s delay, a pooled score item is placed at the projected position and given
        /// its value. After another 0.5 s it moves toward the score text's world position. The
        /// world position is projected only after the first delay, so camera movement during that
        /// wait affects placement.
        /// </summary>
        private IEnumerator SpawnScoreItem(Vector3 pos, int score)
        {
            yield return new WaitForSeconds(0.5f);

            Vector3 newPos = Camera.main.WorldToScreenPoint(pos);
            RectTransform rt = GameObjectPoolMgr.S.Allocate(m_ScoreItemPrefab.name).GetComponent<RectTransform>();
            rt.SetParent(m_Rt);
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(m_Rt, newPos, m_UICamera, out Vector2 v))
            {
                rt.anchoredPosition = v;
            }
            ScoreItem si = rt.GetComponent<ScoreItem>();
            si.SetScoreValue(score);

            
            yield return new WaitForSeconds(0.5f);
            si.Move(m_ScoreText.transform.position);
        }

        /// <summary>
        /// Maps the count to an animation after a 0.6 s delay. Below 5 nothing plays, 5 plays "1",
        /// 6 plays "2", 7 plays "3", and 8 or more plays "4".
        /// </summary>
        private void ShowCheerSpine(int count)
        {
            if (count < 5)
            {
                return;
            }

            this.CallWithDelay(() =>
            {
                m_Spine.gameObject.SetActive(true);
                string aniName = string.Empty;
                if (count == 5)
                {
                    aniName = "1";
                }
                else if (count == 6)
                {
                    aniName = "2";
                }
                else if (count == 7)
                {
                    aniName = "3";
                }
                else if (count >= 8)
                {
                    aniName = "4";
                }

                SpineHelper.PlayUIAnim(m_Spine, aniName, false, () => { m_Spine.gameObject.SetActive(false); });
            }, 0.6f);
        }
        
        private void ShowLevelCompleteSpine()
        {
            //只播放一次动画
            if (m_IsLevelCompleteSpineShowed)
            {
                return;
            }

            // Set before the delay starts, so score events arriving within the 0.6 s wait cannot
            // queue a second play.
            m_IsLevelCompleteSpineShowed = true;
            
            this.CallWithDelay(() =>
            {
                m_Spine.gameObject.SetActive(true);
                string aniName = "great"; 
                SpineHelper.PlayUIAnim(m_Spine, aniName, false, () => { m_Spine.gameObject.SetActive(false); });
            }, 0.6f);
        }

        private void UpdatePt(int key, params object[] args)
        {
            SetBonusValueText();
        }

        private void SetBonusValueText()
        {
            // strPt is parsed as a float and divided by 100, so "1234" displays 12.34 with the
            // unit suffix. float.Parse uses the current culture and throws on non-numeric text.
            string str = DataClassHandler<CreditLocalData>.data.strPt;

            m_BonusValueText.text = (float.Parse(str) / 100f).ToString() + "元";
        }

        /// <summary>
        /// True when the select-grid popup is inactive.
        /// </summary>
        public bool IsSelectGridClosed()
        {
            return !m_SelectGridItem.gameObject.activeSelf;
        }

        #region IInputObserver

        /// <summary>
        /// The touch callbacks are empty, so touches reach this panel without any effect.
        /// </summary>
        public void On_TouchStart(Gesture gesture)
        {
        }

        public void On_TouchDown(Gesture gesture)
        {
        }

        public void On_TouchUp(Gesture gesture)
        {
        }

        public void On_Swipe(Gesture gesture)
        {
        }

        public void On_Drag(Gesture gesture, bool isTouchStartFromUI)
        {
        }

        public void On_LongTap(Gesture gesture)
        {
        }

        #endregion
    }
}
