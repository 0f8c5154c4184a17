using System;
using Ixberex;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    /// <summary>
    /// Loads the two grid prefabs through Addressables and fires one callback once both have
    /// arrived.
    /// </summary>
    public class CubeGameAssetLoaderMgr : TMonoSingleton<CubeGameAssetLoaderMgr>
    {
        //资源回调加载个数
        private int m_LoadCount = 0;

        //资源回调加载完成个数
        private int m_LoadedCount = 0;

        private Action m_LoadCallback = null;

        public AssetAddressableLoader grideItemLoader  = null;

        public AssetAddressableLoader cubeItemLoader = null;


        public void SetLoadDoneCallback(Action callback)
        {
            m_LoadCallback = callback;
        }

        public void StartLoad()
        {
            grideItemLoader = new AssetAddressableLoader();
            // Both requests are counted before either is made, so that a load completing
            // immediately cannot see loaded equal to requested early.
            m_LoadCount++;
            m_LoadCount++;
            grideItemLoader.LoadAssetAsync("CubeGridItem", OnLoadDone);

            cubeItemLoader = new AssetAddressableLoader();
            cubeItemLoader.LoadAssetAsync("SelectedGridItem", OnLoadDone);
        }

        public void UnLoad()
        {
            grideItemLoader.Release();
            cubeItemLoader.Release();
        }

         void OnLoadDone(GameObject result)
        {
            m_LoadedCount++;
            // The callback fires once the loaded count reaches the requested count; the counts are
            // never reset, and a second StartLoad adds its two requests before its loads.
            if (m_LoadedCount >= m_LoadCount)
            {
                Log.i("asset load finish !!!");
                if (m_LoadCallback != null)
                {
                    m_LoadCallback();
                }
            }
        }
    }
}
