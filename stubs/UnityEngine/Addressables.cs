// Stand-in for Unity Addressables: loads from Resources by key and completes on a later EngineLoop step.
using System;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    public struct AsyncOperationHandle<TObject>
    {
        internal sealed class Op
        {
            public object Key;
            public TObject Result;
            public AsyncOperationStatus Status;
            public bool IsDone, Released;
            public int RequestFrame;
            public Action<AsyncOperationHandle<TObject>> Completed;
        }

        internal readonly Op m_Op;

        internal AsyncOperationHandle(Op op)
        {
            m_Op = op;
        }

        public TObject Result { get { return m_Op == null ? default(TObject) : m_Op.Result; } }
        public AsyncOperationStatus Status { get { return m_Op == null ? AsyncOperationStatus.None : m_Op.Status; } }

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                if (m_Op.IsDone)
                {
                    value?.Invoke(this);
                }
                else
                {
                    m_Op.Completed += value;
                }
            }
            remove
            {
                m_Op.Completed -= value;
            }
        }

        // Done on a later step than the request's; false while it waits.
        internal bool TryComplete()
        {
            if (m_Op.Released)
            {
                return true;
            }
            if (Time.frameCount == m_Op.RequestFrame)
            {
                return false;
            }
            // The key is used as a Resources path, so only assets under a Resources folder
            // resolve, while Addressables looks keys up in its catalog and needs no Resources
            // folder.
            Object asset = Resources.Load(m_Op.Key.ToString(), typeof(TObject));
            m_Op.Result = asset is TObject r ? r : default(TObject);
            m_Op.Status = asset is TObject ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            if (m_Op.Status == AsyncOperationStatus.Failed)
            {
                Debug.LogError("InvalidKeyException: No Location found for Key=" + m_Op.Key);
            }
            m_Op.IsDone = true;
            Action<AsyncOperationHandle<TObject>> cb = m_Op.Completed;
            m_Op.Completed = null;
            try
            {
                cb?.Invoke(this);
            }
            catch (Exception e)
            {
                EngineLoop.Report(e);
            }
            return true;
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        static readonly List<Func<bool>> s_Pending = new List<Func<bool>>();
        static bool s_Hooked;

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            var handle = new AsyncOperationHandle<TObject>(new AsyncOperationHandle<TObject>.Op { Key = key, RequestFrame = Time.frameCount });
            if (!s_Hooked)
            {
                s_Hooked = true;
                EngineLoop.Ticked += Tick;
            }
            s_Pending.Add(handle.TryComplete);
            return handle;
        }

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle)
        {
            if (handle.m_Op != null)
            {
                // This only flags the handle, so nothing is unloaded, unlike Addressables, which
                // drops a reference count and unloads the asset when it reaches zero.
                handle.m_Op.Released = true;
            }
        }

        static void Tick(float dt)
        {
            foreach (Func<bool> f in s_Pending.ToArray())
            {
                if (f())
                {
                    s_Pending.Remove(f);
                }
            }
        }
    }
}
