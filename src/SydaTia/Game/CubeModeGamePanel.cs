/*
 * Runs the cube-mode in-game display: score, best score, money, tool counts, a tool-tip overlay
 * and floating score pop-ups. OnUIInit caches the panel rect and UI camera, creates a pool for
 * score items and wires the buttons. OnPanelOpen refreshes every text and subscribes HandleEvent
 * to score, tool-tip, tool-count and credit events. A score event that carries a world position
 * and a score spawns a pooled ScoreItem there, which flies to the score text and recycles itself.
 * Each refresh reads current values from the data and progress managers.
 */
using UnityEngine;
using Ixberex;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections;

namespace SydaTia.Game
{
    public class CubeModeGamePanel : AbstractPanel
    {
        [SerializeField]
        private Button m_PauseBtn;
        [SerializeField]
        private Button m_ClaimBtn;

        [SerializeField]
        private Text m_HistoryScoreText;
        [SerializeField]
        private Text m_ScoreText;
        [SerializeField]
        private Text m_MoneyText;

        [SerializeField]
        private Button m_ChangeBtn;

        [SerializeField]
        private Text m_HammerCountText;
        [SerializeField]
        private Text m_ChangeText;

        [SerializeField]
        private CanvasGroup m_ToolTipsGroup;

        private RectTransform m_Rect;
        private Vector3 m_ScoreTextPos;

        [SerializeField]
        private GameObject m_ScoreItemPrefab;

        private Camera m_UICamera;

        protected override void OnUIInit()
        {
            base.OnUIInit();

            m_Rect = GetComponent<RectTransform>();
            m_ScoreTextPos = m_ScoreText.GetComponent<RectTransform>().position;

            // Needed in SpawnScoreItem to turn screen points into this panel's local space.
            m_UICamera = GameObject.FindObjectOfType<UIRoot>().uiCamera;

            // The pool is keyed by the prefab name; SpawnScoreItem allocates and ScoreItem
            // recycles under that same key.
            TMonoSingleton<GameObjectPoolMgr>.S.AddPool(m_ScoreItemPrefab.name, m_ScoreItemPrefab, 30, 20);

            m_PauseBtn.onClick.AddListener(() =>
            {
                TMonoSingleton<AudioMgr>.S.PlaySound("default_Btn");
                TMonoSingleton<UIMgr>.S.OpenPanel(UIID.PausePanel);
            });

            m_ClaimBtn.onClick.AddListener(() =>
            {
                TMonoSingleton<AudioMgr>.S.PlaySound("default_Btn");
                TMonoSingleton<UIMgr>.S.OpenPanel(UIID.MoneyDetailPanel);
            });

            m_ChangeBtn.onClick.AddListener(() =>
            {
                TMonoSingleton<AudioMgr>.S.PlaySound("default_Btn");
                // A change is spent only while at least one remains; otherwise the lack-of-tools
                // panel opens with argument 1.
                if (TSingleton<GameDataMgr>.S.GetCubeModeData().changeCount > 0)
                {
                    TSingleton<GameDataMgr>.S.GetCubeModeData().OnChangeCountRefresh(-1);
                    TMonoSingleton<CubeGameProgressMgr>.S.RefreshCubeItem();
                }
                else
                {
                    TMonoSingleton<UIMgr>.S.OpenPanel(UIID.ToolCountLackPanel, 1);
                }
            });
        }

        protected override void OnPanelOpen(params object[] args)
        {
            base.OnPanelOpen(args);

            m_ScoreText.text = "0";

            RefreshScoreText();
            RefreshToolsText();
            RefreshMoneyText();


            RegisterEvent(EventID.OnAddCubeModeScore, HandleEvent);
            RegisterEvent(EventID.OnShowToolTips, HandleEvent);
            RegisterEvent(EventID.OnHammerToolCountChange, HandleEvent);
            RegisterEvent(EventID.OnChangeToolCountChange, HandleEvent);
            RegisterEvent(CreditEventID.OnCreditPtUpdate, HandleEvent);




            //  历史最高记录
            m_HistoryScoreText.text = "历史最高：" + TSingleton<GameDataMgr>.S.GetCubeModeData().historyScore.ToString();
        }

        protected override void OnClose()
        {
            base.OnClose();
        }

        private void HandleEvent(int id, params object[] param)
        {
            // Credit updates come through this same handler under a separate ID enum, so they are
            // handled and returned from before the ID is cast to EventID.
            if((CreditEventID)id == CreditEventID.OnCreditPtUpdate)
            {
                RefreshMoneyText();
                return;
            }

            EventID eventId = (EventID)id;
            switch (eventId)
            {
                case EventID.OnAddCubeModeScore:
                    {
                        RefreshScoreText();
                        // A sender that passes arguments must pass both a world position and an
                        // int score. A call with no arguments, like the continue panel's resume,
                        // only refreshes the text.
                        if(param.Length > 0)
                        {
                            Vector3 anchoredPos = (Vector3)param[0];
                            int score = (int)param[1];

                            StartCoroutine(SpawnScoreItem(anchoredPos, score));
                        }
                        break;
                    }
                case EventID.OnShowToolTips:
                    {
                        // The first argument is a bool; alpha 1 shows the tips and 0 hides them,
                        // without changing interactivity.
                        bool isShow = (bool)param[0];
                        if (isShow)
                        {
                            m_ToolTipsGroup.alpha = 1f;
                        }
                        else
                        {
                            m_ToolTipsGroup.alpha = 0;
                        }

                        break;
                    }
                case EventID.OnHammerToolCountChange:
                    {
                        RefreshToolsText();
                        break;
                    }
                case EventID.OnChangeToolCountChange:
                    {
                        RefreshToolsText();
                        break;
                    }
                default:
                    break;
            }
        }

        private IEnumerator SpawnScoreItem(Vector3 pos, int score)
        {
            yield return null;

            // Two conversions happen here: world to screen with the main camera, then screen to
            // this panel's local space with the UI camera. If the second fails, the item keeps its
            // existing anchored position.
            Vector3 scorePos = Camera.main.WorldToScreenPoint(pos);



            RectTransform trans = TMonoSingleton<GameObjectPoolMgr>.S.Allocate(m_ScoreItemPrefab.name).GetComponent<RectTransform>();
            trans.SetParent(m_Rect);
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(m_Rect, scorePos, m_UICamera, out Vector2 anchoredPos))
            {
                trans.anchoredPosition = anchoredPos;
            }

            ScoreItem si = trans.GetComponent<ScoreItem>();
            si.SetScoreValue(score);

            // The pop-up stays in place for 0.2 s, then flies to the score text's world position.
            yield return new WaitForSeconds(0.2f);
            si.Move(m_ScoreText.transform.position);
        }

        public void RefreshScoreText()
        {
            m_ScoreText.text = TMonoSingleton<CubeGameProgressMgr>.S.Score.ToString();

            m_HistoryScoreText.text = "历史最高：" + TSingleton<GameDataMgr>.S.GetCubeModeData().historyScore.ToString();
        }

        public void RefreshToolsText()
        {
            m_ChangeText.text = "x" + TSingleton<GameDataMgr>.S.GetCubeModeData().changeCount.ToString();
            m_HammerCountText.text = "x" + TSingleton<GameDataMgr>.S.GetCubeModeData().hammerCount.ToString();
        }

        private void RefreshMoneyText()
        {
            // strPt is parsed as a float and divided by 100, so "1234" shows as "12.34元"; a
            // non-numeric string makes float.Parse throw.
            m_MoneyText.text = (float.Parse(DataClassHandler<CreditLocalData>.data.strPt) / 100).ToString() + "元";
        }
    }
}
