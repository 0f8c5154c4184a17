/*
 * A floating "+score" label that flies at a fixed speed to a target, then plays a score effect
 * there and returns itself to the object pool.
 */
using UnityEngine;
using Ixberex;
using DG.Tweening;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class ScoreItem : MonoBehaviour
    {
        private float m_MoveSpeed = 10f;

        [SerializeField]
        private Text m_ScoreValueText;
        
        private void Start()
        {
        }

        public void SetScoreValue(int score)
        {
            m_ScoreValueText.text = "+" + score.ToString();
        }

        public void Move(Vector3 pos)
        {
            // Because speed is constant, duration grows with distance: 5 units at speed 10 take
            // 0.5 s.
            float duration = Vector3.Distance(transform.position, pos) / m_MoveSpeed;

            transform.DOMove(pos, duration).OnComplete(
                () => 
                {
                    TSingleton<EffectMgr>.S.ShowUIEffect("score_effect", transform.position,3);
                    TMonoSingleton<GameObjectPoolMgr>.S.Recycle(this.gameObject);
                });
        }
    }
}
