#region TimeDependentManager

using System;
using System.Threading;

namespace Landenor.Helpers
{
    /// <summary>
    /// TimeDependentManager :
    /// - Add time step internal global callback calls used with physic simulation update.
    /// - Add feature of thread updating in same time as its caller.
    /// 
    /// TimeDependentUpdate internal path :
    ///  - if realTime = true and threaded = true -> call model physic simulation update step onTimeDependentUpdate() in internal thread.
    ///  - if realTime = true and threaded = false -> call onTimeDependentUpdate() just in time with FixedUpdate caller, in main Unity Thread.
    ///  - if realTime = false -> call onTimeDependentUpdate() nbStepsByFrame times in Update, in main Unity Thread.
    /// </summary>
    public class TimeDependentManager : UnityEngine.MonoBehaviour
    {
        #region Delegates

        public delegate void OnTimeDependentUpdate();

        #endregion

        #region Variables

        /// <summary>
        ///  Time Step used between current call and last done.
        /// </summary>
        public float timeStep = 0.1f;

        /// <summary>
        ///  if true, FixedUpdate (or the dedicated thread if threaded = true) is used to get a strict time step period between each call.
        ///  if false, Unity Update is used, with nbStepsByFrame calls per frame.
        /// </summary>
        public bool realTime = true;

        /// <summary>
        ///  If threaded = true, create internal thread with threadPriority to execute internal thread function call Threaded-TimeDependentUpdate(), 
        ///  and skip the call of Unity FixedUpdate()
        /// </summary>
        public bool threaded = false;
        public ThreadPriority threadPriority = ThreadPriority.Normal;

        /// <summary>
        ///  Number of calls to onTimeDependentUpdate() per frame.
        ///  if realTime = true, this parameter is no matter.
        /// </summary>
        public int nbStepsByFrame = 1;

        /// <summary>
        ///  This attribute is used when realTime = true and threaded = false, to limit the FixedUpdate callback duration.
        /// </summary>
        public float fixedUpdateTimeQuota = 0.1f;

        /// <summary>
        ///   Limit the maximum framerate. Set to negative to disable.
        /// </summary>
        public float maxFrameRate = -1.0f;

        /// <summary>
        ///   Period, in seconds, of the profiling traces. Set to 0 to disable.
        /// </summary>
        public double updateTracePeriod;

        public Landenor.Helpers.DesignPatterns.ObserverSubject<bool> paused = new Landenor.Helpers.DesignPatterns.ObserverSubject<bool>(false);

        #endregion

        #region Delegates

        public OnTimeDependentUpdate onTimeDependentUpdate;

        #endregion

        #region Implementation

        protected Thread thread;
        protected volatile bool threadStopRequested = false;
        protected double lastUpdateTime;
        protected float lastUnityFrameTime;
        protected ManualResetEvent pauseManualResetEvent = new ManualResetEvent(true);

        // Profiling
        protected double lastUpdateTraceTime;
        protected int updateCallsCount;
        protected int stepsCount;
        protected double idleDuration;

        #region Interface

        public static TimeDependentManager Instance { get { return DesignPatterns.SingletonSceneGameObjectWithComponent<TimeDependentManager>.Instance; } }

        protected double time { get { return UnityEngine.Time.highPerfTime; } }

        #endregion

        #region Monobehaviour

        public void OnEnable()
        {
            // Threaded forces realTime, so the thread path is never combined with the per-frame
            // Update path.
            realTime |= threaded;
            Trace.Log(string.Format("TimeDependentManager.OnEnable() realTime:{0}, threaded:{1}, timeStep:{2:f5}, nbStepsByFrame:{3} => update performed into {4}",
                        realTime, threaded, timeStep, nbStepsByFrame, realTime ? (threaded ? "TimeDependentUpdate() thread function" : "FixedUpdate() Unity callback") : "Update() Unity callback"));

            lastUpdateTime = time;
            lastUpdateTraceTime = time;

            lastUnityFrameTime = UnityEngine.Time.realtimeSinceStartup;

            // The thread == null guard stops a re-enable from starting a second thread. The pause
            // subscription is made only together with thread creation, which keeps it paired with
            // the unsubscribe in OnDisable.
            if (realTime && threaded)
                if (thread == null)
                {
                    paused.OnAppliedChange += paused_OnAppliedChange;
                    CreateInternalThread();
                }
        }

        public void OnDisable()
        {
            if (thread != null)
            {
                paused.OnAppliedChange -= paused_OnAppliedChange;
                DestroyInternalThread();
            }
        }

        void paused_OnAppliedChange(object sender, DesignPatterns.ObserverSubject<bool>.ChangeEventArgs e)
        {
            // Reset makes the thread block at WaitOne, and Set releases it. The event starts
            // signalled, so an unpaused thread runs straight away.
            if (e.newValue)
                pauseManualResetEvent.Reset();
            else
                pauseManualResetEvent.Set();
        }

        /// <summary>
        /// FixedUpdate Monobehavior access is disabled if threaded = true
        /// </summary>
        public void FixedUpdate()
        {
            if (!realTime || threaded) return;

            if (paused.val) return;

            if (onTimeDependentUpdate != null)
            {
                // possible undesired behaviour : could miss step if here time is normally >= lastUpdateTime + timeStep * nbNumberStepsByFrame, but run many slow frames calls in a row.
                double break_threshold = time + fixedUpdateTimeQuota;
                // Catch-up loop. The current time is re-read on each pass, and break_threshold
                // caps the wall time spent here. Example: timeStep 0.1, lastUpdateTime 10.0, time
                // 10.25 gives steps at 10.0, 10.1 and 10.2, leaving lastUpdateTime at 10.3.
                while (lastUpdateTime < time && time < break_threshold)
                {
                    onTimeDependentUpdate();
                    lastUpdateTime += timeStep;
                    stepsCount++;
                }
            }

            updateCallsCount++;
            if ((updateTracePeriod > 0) && ((time - lastUpdateTraceTime) > updateTracePeriod))
            {
                // If the trace is late by less than one period, it advances by exactly one period
                // to keep its cadence; otherwise it resyncs to now. Example: period 1, last 10,
                // now 11.3 gives 11. Now 12.5 instead gives 12.5.
                lastUpdateTraceTime = ((time - lastUpdateTraceTime - updateTracePeriod) < updateTracePeriod) ? (lastUpdateTraceTime += updateTracePeriod) : time;
                // Percent of real time is steps per second over the steps per second expected.
                // Example: 50 steps in 10 s at timeStep 0.1 gives 5 / 10 = 50%.
                Trace.Log(
                        string.Format("TimeDependentManager.FixedUpdate() During {0} sec : {1} calls, {2} steps => {3}% real time",
                        updateTracePeriod, updateCallsCount, stepsCount, (int)Math.Floor(stepsCount / updateTracePeriod * 100.0 / (1.0 / timeStep))));
                updateCallsCount = 0;
                stepsCount = 0;
            }
        }

        public void Update()
        {
            if (realTime) return;

            if (paused.val) return;

            if (onTimeDependentUpdate != null)
            {
                // Runs a fixed nbStepsByFrame calls per frame, however long the frame took, so
                // simulated time follows the frame rate rather than the clock.
                for (int i = 0; i < nbStepsByFrame; i++)
                    onTimeDependentUpdate();
                stepsCount += nbStepsByFrame;
            }

            updateCallsCount++;
            if ((updateTracePeriod > 0) && ((time - lastUpdateTraceTime) > updateTracePeriod))
            {
                lastUpdateTraceTime = ((time - lastUpdateTraceTime - updateTracePeriod) < updateTracePeriod) ? (lastUpdateTraceTime += updateTracePeriod) : time;
                Trace.Log(
                        string.Format("TimeDependentManager.Update() During {0} sec : {1} calls, {2} steps => {3}% real time",
                        updateTracePeriod, updateCallsCount, stepsCount, (int)Math.Floor(stepsCount / updateTracePeriod * 100.0 / (1.0 / timeStep))));
                updateCallsCount = 0;
                stepsCount = 0;
            }
        }

        private void LateUpdate()
        {
            if (maxFrameRate <= 0)
                return;
            // This local shadows the timeStep field and is the frame period. Example: maxFrameRate
            // 30 gives 0.0333 s. A frame that took 0.02 s then sleeps 13 ms, the remainder
            // truncated to whole milliseconds.
            float timeStep = 1.0f / maxFrameRate;
            if (UnityEngine.Time.realtimeSinceStartup - lastUnityFrameTime < timeStep)
            {
                float sleepTime = timeStep - (UnityEngine.Time.realtimeSinceStartup - lastUnityFrameTime);
                Thread.Sleep((int)(sleepTime * 1000.0f));
            }
            // Read after the sleep, so the sleep counts toward the next frame's measured duration.
            lastUnityFrameTime = UnityEngine.Time.realtimeSinceStartup;
        }

        #endregion

        protected void CreateInternalThread()
        {
            thread = new Thread(TimeDependentUpdate);
            thread.Name = "TimeDependentManagerInternalThread";
            // Priority must be set before Start.
            thread.Priority = threadPriority;
            threadStopRequested = false;
            // The current pause state is applied before Start, so a thread created while paused
            // blocks on its first WaitOne.
            if (paused.val)
                pauseManualResetEvent.Reset();
            if (enabled)
            {
                Trace.Log("TimeDependentManager.CreateInternalThread() Starting internal thread ...");
                thread.Start();
            }
        }

        protected void DestroyInternalThread()
        {
            Trace.Log("TimeDependentManager.DestroyInternalThread Stopping internal thread ...");
            // Order matters. The stop flag goes first, then Set wakes a paused thread so it can
            // see the flag. Without Set, Join would block forever while paused.
            threadStopRequested = true;
            pauseManualResetEvent.Set();
            // Blocks the calling thread until the current callback returns.
            thread.Join();
            Trace.Log("TimeDependentManager.DestroyInternalThread Internal thread Stopped.");
            thread = null;
            threadStopRequested = false;
        }

        /// <summary>
        /// Thread loop. startLoopTime is the earliest start of the next step. Example: a step that
        /// takes 0.03 s with timeStep 0.1 sleeps 0.07 s. A step longer than timeStep gets no sleep
        /// and the next step runs immediately.
        /// </summary>
        protected void TimeDependentUpdate()
        {
            double startLoopTime = 0;
            while (!threadStopRequested)
            {
                pauseManualResetEvent.WaitOne();

                // If the thread wakes before startLoopTime because the sleep was truncated, it
                // only sleeps the remainder and runs no step.
                double updateTime = time;
                double sleepDuration = 0;
                if (updateTime < startLoopTime)
                    sleepDuration = (startLoopTime - updateTime);
                else
                {
                    lastUpdateTime = time;
                    // Copied to a local so that another thread clearing the delegate between the
                    // null check and the call cannot make it null at the call.
                    OnTimeDependentUpdate callback = onTimeDependentUpdate;
                    if (callback != null)
                        callback();
                    double endUpdateTime = time;
                    sleepDuration = ((endUpdateTime - updateTime) < timeStep) ? (timeStep - (endUpdateTime - updateTime)) : 0;
                    startLoopTime = endUpdateTime + sleepDuration;

                    // Profiling
                    idleDuration += sleepDuration;
                    stepsCount++;
                    updateCallsCount++;
                    if ((updateTracePeriod > 0) && ((time - lastUpdateTraceTime) > updateTracePeriod))
                    {
                        lastUpdateTraceTime = ((time - lastUpdateTraceTime - updateTracePeriod) < updateTracePeriod) ? (lastUpdateTraceTime += updateTracePeriod) : time;
                        Trace.Log(
                            string.Format("TimeDependentManager.TimeDependentUpdate() During {0:f3} sec : {1} calls, {2} steps => {3}% real time, idle during {4:f3} sec",
                            updateTracePeriod, updateCallsCount, stepsCount, (int)Math.Floor(stepsCount / updateTracePeriod * 100.0 / (1.0 / timeStep)), idleDuration));
                        updateCallsCount = 0;
                        stepsCount = 0;
                        idleDuration = 0;
                    }
                }

                // Floored to whole milliseconds. A remainder under 1 ms becomes Sleep(0), and the
                // loop re-checks the time.
                Thread.Sleep((int)Math.Floor(sleepDuration * 1000.0));
            }
        }

        #endregion
    }
}

#endregion
