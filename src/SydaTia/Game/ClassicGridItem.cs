/*
 * A pooled grid piece that resets its flags in Init each time it is taken from the pool. Moves
 * happen in two steps: PrepareMoveTarget stores a target and computes a duration, and
 * StartMoveToTarget later runs the tween. This lets every cleared piece get its target first and
 * then move together. Kill marks the piece dead and returns it to the pool. Dead pieces ignore
 * both move calls until Init runs again.
 */
using DG.Tweening;
using Ixberex;
using UnityEngine;

namespace SydaTia.Game
{
    public class ClassicGridItem : GridItem
    {
        public bool isChecked;
        public bool isMatched;

        SpriteRenderer m_SpriteRenderer;

        /// <summary>
        /// m_IsMoving is true from StartMoveToTarget until its tween completes.
        /// </summary>
        private bool m_IsMoving = false;
        private bool m_MoveTargetPrepared = false;
        private Vector2 m_MoveTarget = Vector2.zero;
        private float m_MoveDuration = 0f;
        public float MoveDuration
        {
            get
            {
                return m_MoveDuration;
            }

            set
            {
                m_MoveDuration = value;
            }
        }

        private float m_MoveSpeed = 0f;

        private bool m_IsDead = false;

        public ClassicGridItem(int x, int y, GridItemType itemType) : base(x, y, itemType)
        {
        }

        public void Init()
        {
            m_IsDead = false;
            m_IsMoving = false;
            m_MoveTargetPrepared = false;
            isChecked = false;
            isMatched = false;

            // Init must run before ChangeType, because ChangeType writes the sprite through this
            // cached renderer.
            m_SpriteRenderer =  GetComponent<SpriteRenderer>();
        }

        public void Kill(bool playSound = true)
        {
            if (playSound)
            {
                TMonoSingleton<AudioMgr>.S.PlaySoundShoot("clear_normal");
            }

            // Marked dead before recycling so later move calls on this object do nothing, and its
            // move tween is stopped so it cannot drive the object once reused.
            m_IsDead = true;
            transform.DOKill();
            TMonoSingleton<GameObjectPoolMgr>.S.Recycle(gameObject);
        }

        /// <summary>
        /// 设置准备好的移动目标
        /// 使用时机：消除之后，为之后变形准备坐标，确保视觉上瞬移
        /// </summary>
        /// <param name="moveTarget"></param>
        /// <param name="moveSpeed"></param>
        public void PrepareMoveTarget(Vector2 moveTarget, float moveSpeed)
        {
            if (m_IsDead)
            {
                return;
            }

            m_MoveTarget = moveTarget;
            m_MoveSpeed = moveSpeed;

            m_MoveTargetPrepared = true;
            
            CalculateMoveDuration();
        }

        /// <summary>
        /// 按照 PrepareMoveTarget 设置的目标和速度，开始移动过去
        /// </summary>
        public void StartMoveToTarget()
        {
            if (m_IsDead)
            {
                return;
            }
            // With no prepared target, the call does nothing. Clearing the flag means each prepare
            // drives at most one move.
            if (m_MoveTargetPrepared)
            {
                m_IsMoving = true;
                m_MoveTargetPrepared = false;

                transform.DOMove(m_MoveTarget, m_MoveDuration).OnComplete(() =>
                {
                    m_IsMoving = false;
                });
            }
        }

        /// <summary>
        /// The distance is measured from the position at prepare time, so moving the piece before
        /// StartMoveToTarget does not change the duration. For example, a distance of 3 at speed 6
        /// gives 0.5 seconds.
        /// </summary>
        private void CalculateMoveDuration()
        {
            // The target is a world position, as DOMove tweens the world position.
            float distance = Vector2.Distance(new Vector2(transform.position.x, transform.position.y), m_MoveTarget);
            m_MoveDuration = distance / m_MoveSpeed;
        }

        public void ShowTipEffect()
        {
            // Each loop scales to 1.1 and back in 0.2 seconds, so two loops pulse for 0.4 seconds.
            Sequence sc = DOTween.Sequence();
            sc.Append(transform.DOScale(1.1f, 0.1f));
            sc.Append(transform.DOScale(1f, 0.1f));
            sc.SetLoops(2);
        }

        public void ShowClearTipEffect()
        {
            Sequence sc = DOTween.Sequence();
            sc.Append(transform.DOScale(1.1f, 0.1f));
            sc.Append(transform.DOScale(1f, 0.1f));
            sc.SetLoops(2);
        }

        public void ChangeType(GridItemType itemType, Sprite sprite)
        {
            // If the type is unchanged, the method returns early and the sprite is left alone.
            if (this.itemType == itemType)
            {
                return;
            }

            this.itemType = itemType;
            m_SpriteRenderer.sprite = sprite;
        }
    }
}
