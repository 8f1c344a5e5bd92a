using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace VRPlayerSDK {
    /// <summary>
    /// A callback scheduled to run on the main thread at or after a wall-clock time in
    /// milliseconds.
    /// </summary>
    public class ThreadHandleAction
    {
        private double fireTime;
        private WaitCallback callback;

        public ThreadHandleAction(WaitCallback cb, double delayMillis)
        {
            // Uses local wall-clock time, so a change to the system clock shifts when the action
            // fires.
            fireTime = DateTime.Now.Ticks / (double)TimeSpan.TicksPerMillisecond + delayMillis;
            callback = cb;
        }

        public bool IsValid()
        {
            if (callback != null)
            {
                return true;
            }

            return false;
        }

        public bool IsFire()
        {
            // Fires up to 20 ms early, so an action due before the next frame is not held back a
            // whole frame.
            if (DateTime.Now.Ticks / (double)TimeSpan.TicksPerMillisecond - fireTime > -20.0)
            {
                return true;
            }

            return false;
        }

        public void Fire()
        {
            if(callback != null)
            {
                callback(new object());
            }
        }
    }

    /// <summary>
    /// Collects callbacks from any thread and runs them in Update on Unity's main thread.
    /// </summary>
    public class ThreadHandle : MonoBehaviour
    {
        private static ThreadHandle current = null;
        private static List<WaitCallback> actionList = new List<WaitCallback>();
        private static List<ThreadHandleAction> threadActionList = new List<ThreadHandleAction>();

        void Awake()
        {
            // The last component to wake becomes current; an earlier instance is not removed.
            current = this;
            Initialize();
        }

        /// <summary>
        /// init local param for use
        /// </summary>
        public static void Initialize()
        {
            if (!current)
            {
                // Outside play mode no helper object is created, so queued work never runs there.
                if (!Application.isPlaying)
                {
                    return;
                }
                current = new GameObject("ThreadHandler").AddComponent<ThreadHandle>();
                // SetMaxThreads 设置可同时处在活动状态的线程池中的线程的最大数。
                // 所有大于这些数目的线程将保持排队状态
                // 直到线程池线程变得可用为止
                ThreadPool.SetMaxThreads(2, 2);
            }
        }

        public static void RunOnMainThreadWithDelay(ThreadHandleAction action)
        {
            Initialize();
            // Locks the list because callers may be on worker threads while Update walks it on the
            // main thread.
            lock (threadActionList)
            {
                threadActionList.Add(action);
            }
        }

        /// <summary>
        /// 会把action 加入主线程任务队列，等下一次心跳前执行
        /// </summary>
        /// <param name="action"></param>
        public static void RunOnMainThread(WaitCallback action)
        {
            if (action != null)
            {
                lock (actionList)
                {
                    actionList.Add(action);
                }
            }
        }

        /// <summary>
        /// Runs a new task asynchronously
        /// </summary>
        /// <param name="action">The action to be invoked in a separate thread</param>
        public static Thread RunAsync(WaitCallback action)
        {
            Initialize();
            ThreadPool.QueueUserWorkItem(action);
            // Always returns null; the queued work cannot be tracked through the return value.
            return null;
        }

        void OnDisable()
        {
            // Clearing current lets Initialize create a new helper after this one is disabled.
            current = null;
        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            lock (actionList)
            {
                // Callbacks run while the lock is held, so a callback that queues more work from
                // another thread blocks that thread until all of these finish. They run from a copy,
                // so work that a callback queues on this thread waits for the next frame.
                var actions = actionList.ToArray();
                actionList.Clear();
                foreach (var action in actions)
                {
                    action(null);
                }
            }


            //执行计划列表里的对象
            lock (threadActionList)
            {
                // Walks backward so RemoveAt does not skip entries; an action added while a
                // callback runs waits for the next frame.
                for (int i = threadActionList.Count - 1; i >= 0; i--)
                {
                    if (threadActionList[i].IsFire())
                    {
                        threadActionList[i].Fire(); //执行行为
                        threadActionList.RemoveAt(i);
                    }
                }
            }
        }
    }
}
