using System;
using System.Collections;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Ixberex
{
    public static class SpineHelper
    {
        /// <summary>Plays anim on track 0; onDone is called once, at the first completion.</summary>
        public static void PlayUIAnim(Spine.Unity.SkeletonGraphic graphic, string anim, bool loop, Action onDone)
        {
            if (graphic == null)
            {
                Log.e("SpineHelper: no SkeletonGraphic for " + anim);
                return;
            }
            var entry = graphic.AnimationState.SetAnimation(0, anim, loop);
            if (onDone == null || entry == null)
            {
                return;
            }
            bool done = false;
            entry.Complete += e =>
            {
                if (!done)
                {
                    done = true;
                    onDone();
                }
            };
        }
    }

    /// <summary>Highlight placed over a target for a while.</summary>
    public class UIClipImage : MonoBehaviour
    {
        public void ShowClip(RectTransform target, float time, Vector3 scaleDiff)
        {
            if (target != null)
            {
                transform.position = target.position;
            }
            transform.localScale = Vector3.one + scaleDiff;
            gameObject.SetActive(true);
            StopAllCoroutines();
            StartCoroutine(HideAfter(time));
        }

        private IEnumerator HideAfter(float time)
        {
            yield return new WaitForSeconds(time);
            gameObject.SetActive(false);
        }
    }

    /// <summary>Image shown from a url; here it only keeps the url (no download).</summary>
    public class NetImageView : MonoBehaviour
    {
        public string imageUrl { get; set; }
    }

    /// <summary>Base of UI items bound to a world position.</summary>
    public class WorldUIBindPos : MonoBehaviour
    {
    }

    /// <summary>Base of the items of a UI list.</summary>
    public abstract class IUListItemView : MonoBehaviour
    {
    }

    /// <summary>Loads a GameObject asset through Addressables; done gets it on a later frame.</summary>
    public class AssetAddressableLoader
    {
        public AsyncOperationHandle<GameObject> m_LoadHandler;
        private bool m_Loaded;

        public void LoadAssetAsync(string key, Action<GameObject> done)
        {
            Release();
            m_LoadHandler = Addressables.LoadAssetAsync<GameObject>(key);
            m_Loaded = true;
            m_LoadHandler.Completed += handle =>
            {
                if (handle.Status != AsyncOperationStatus.Succeeded || handle.Result == null)
                {
                    Log.e("AssetAddressableLoader: failed to load " + key);
                    return;
                }
                if (done != null)
                {
                    done(handle.Result);
                }
            };
        }

        public void Release()
        {
            if (m_Loaded)
            {
                m_Loaded = false;
                Addressables.Release(m_LoadHandler);
            }
        }
    }
}
