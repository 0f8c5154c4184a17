/*
 * Floating coin bubble bound to a world position. Show pops it in and then bobs it up and down. A
 * single click submits the shown amount under the daily_popcoin mission, hides the bubble and logs
 * an analytics event.
 */
using SydaTia.Game;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Ixberex
{
	public class CreditPopPrizeItemBase : WorldUIBindPos
	{
		[SerializeField]
		Button m_BtnCoin;
		[SerializeField]
		Text m_TxtGas;

		bool m_Clicked = false;

		int m_Reward;
		bool m_IsShowing = false;

        /// <summary>
        /// Starts at zero scale so the bubble stays invisible until Show animates it in.
        /// </summary>
        private void Awake()
        {
			transform.localScale = Vector3.zero;
        }

        /// <summary>
        /// The listener is added on enable and removed on disable, so toggling the object never
        /// stacks click handlers.
        /// </summary>
        private void OnEnable()
		{
			m_BtnCoin.onClick.AddListener(OnClickCoin);
		}

		private void OnDisable()
		{
			m_BtnCoin.onClick.RemoveAllListeners();
		}

		public void Show(int count)
		{
			m_IsShowing = true;
			m_Reward = count;
			m_Clicked = false;
			m_TxtGas.text = $"+{count}";
			transform.localScale = Vector3.zero;
			// Existing tweens are killed first so a re-show doesn't fight an endless bob loop
			// still running from the last show.
			m_TxtGas.DOKill();
			transform.DOKill();
			m_TxtGas.DOFade(1, 0.05f);
			transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
			{
				// Bobs 10 units above the position where the pop-in finished, looping forever
				// until Hide kills it.
				transform.DOLocalMove(transform.localPosition + Vector3.up * 10, 1).SetLoops(-1, LoopType.Yoyo);
			});
		}

		public void Hide()
		{
			if (m_IsShowing == false)
				return;
			m_IsShowing = false;
			transform.DOKill();
			transform.DOScale(Vector3.zero, 0.1f);
		}

		public void OnClickCoin()
		{
			// Guards against double submission until the next Show resets the flag.
			if (m_Clicked)
				return;
			m_Clicked = true;
			TSingleton<CreditServerMgr>.S.MissionSubmit("daily_popcoin", m_Reward, 0, 1);
			Hide();

			TMonoSingleton<DataAnalysisMgr>.S.CustomEvent($"PopPrizeClick", gameObject.name);
		}
	}

}
