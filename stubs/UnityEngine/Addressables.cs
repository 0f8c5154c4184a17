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
            public float RequestTime;
            public int RequestTick;
            public Action<AsyncOperationHandle<TObject>> Completed;
        }

        internal readonly Op m_Op;

        internal AsyncOperationHandle(Op op)
        {
            m_Op = op;
        }

        public TObject Result { get { return m_Op == null ? default(TObject) : m_Op.Result; } }
        public AsyncOperationStatus Status { get { return m_Op == null ? AsyncOperationStatus.None : m_Op.Status; } }
        public bool IsDone { get { return m_Op != null && m_Op.IsDone; } }

        public bool IsValid()
        {
            return m_Op != null && !m_Op.Released;
        }

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                if (m_Op == null)
                {
                    throw new Exception("Attempting to use an invalid operation handle");
                }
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
                if (m_Op != null)
                {
                    m_Op.Completed -= value;
                }
            }
        }

        internal void Complete()
        {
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
                EngineLoop.Errors.Add(e);
                Debug.LogException(e);
            }
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        static readonly List<Func<bool>> s_Pending = new List<Func<bool>>();
        static bool s_Hooked;
        static int s_Ticks;

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            var op = new AsyncOperationHandle<TObject>.Op { Key = key, RequestTime = Time.time, RequestTick = s_Ticks };
            var handle = new AsyncOperationHandle<TObject>(op);
            if (!s_Hooked)
            {
                s_Hooked = true;
                EngineLoop.Ticked += Tick;
            }
            // done on the first tick of a later step: Time moved on since the request, or a whole tick went by
            s_Pending.Add(() =>
            {
                if (op.Released)
                {
                    return true;
                }
                if (op.RequestTime == Time.time && s_Ticks <= op.RequestTick)
                {
                    return false;
                }
                handle.Complete();
                return true;
            });
            return handle;
        }

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle)
        {
            if (handle.m_Op != null)
            {
                handle.m_Op.Released = true;
            }
        }

        public static void Release(object obj)
        {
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
            s_Ticks++;
        }
    }
}
