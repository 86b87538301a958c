/*
 * Runs callbacks on a background worker, either once or on a repeating millisecond interval.
 * AddTask starts two background threads on its first call. The scheduler thread (process_proc)
 * scans the timed task list and moves each due task into the ready queue. The worker thread
 * (ready_proc) drains that queue in first-in order and calls each task's Handle. Handle then
 * either reschedules the task, which puts it back to Waiting, or removes it. Stop signals both
 * threads, waits for the worker to finish its queue, and from then on AddTask and RemoveTask
 * refuse all requests.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using RalleNix.util.logging;

namespace RalleNix.Miscellaneous
{
    public class TaskManager
    {
        private TaskManager()
        {
        }

        #region Member Fields
        /// <summary>
        /// Task writes its state-change trace to this same logger name, so scheduler and task
        /// messages share one log.
        /// </summary>
        static Logger logger = LogManager.getLogManager().getLogger("TaskManager");
        /// <summary>
        /// Only tasks with a nonzero interval are kept here, guarded by csTasks; interval-0 tasks
        /// go straight to the ready queue and are never listed.
        /// </summary>
        static List<Task> tasks = new List<Task>();
        /// <summary>
        /// FIFO queue guarded by csReady; a task in it has state Ready, which keeps process_proc
        /// from queuing it twice.
        /// </summary>
        static List<Task> ready = new List<Task>();
        /// <summary>
        /// Stays null while running; Stop assigns it, and every loop and both public mutators treat
        /// non-null as "shutting down".
        /// </summary>
        static AutoResetEvent shutdownEvent = null;
        static AutoResetEvent processEvent = null;
        static AutoResetEvent executeEvent = null;
        static Thread processThread = null;
        static Thread executeThread = null;
        /// <summary>
        /// Lock order is csTasks then csReady, because push_ready_task takes csReady while its
        /// callers hold csTasks.
        /// </summary>
        static object csTasks = new object();
        static object csReady = new object();
        /// <summary>
        /// True while ready_proc is draining the queue, so push_ready_task can skip signalling a
        /// worker that will reach the new item anyway.
        /// </summary>
        static bool Busy = false;
        /// <summary>
        /// Last issued task ID; zero means no task was ever added, which AddTask uses as the
        /// trigger to Start.
        /// </summary>
        static int ID = 0;
        #endregion

        public delegate void TaskCallback();

        /// <summary>
        /// Every object is created only if still null, so a second call cannot start a second pair
        /// of threads.
        /// </summary>
        static private void Start()
        {
            logger.entering("TaskManager", "Start");
            if (executeEvent == null)
            {
                executeEvent = new AutoResetEvent(false);
            }
            if (processEvent == null)
            {
                processEvent = new AutoResetEvent(false);
            }
            if (processThread == null)
            {
                processThread = new Thread(process_proc);
                processThread.IsBackground = true;
                processThread.Start();
            }
            if (executeThread == null)
            {
                executeThread = new Thread(ready_proc);
                executeThread.IsBackground = true;
                executeThread.Priority = ThreadPriority.BelowNormal;
                executeThread.Start();
            }

            logger.exiting("TaskManager", "Start");
        }

        /// <summary>
        /// Blocks until ready_proc has run every queued task and set shutdownEvent in its finally
        /// block. Both events are set so that neither thread stays parked in WaitOne.
        /// </summary>
        public static void Stop()
        {
            logger.entering("TaskManager", "Stop");
            if (executeThread != null)
            {
                shutdownEvent = new AutoResetEvent(false);
                processEvent.Set();
                executeEvent.Set();
                shutdownEvent.WaitOne();
            }
            else
            {
                logger.log(Level.INFO, "executeThread == null");
            }

            if (processThread != null)
            {
                logger.log(Level.INFO, "processThread.Abort()");
                processThread.Abort();
                processThread = null;
            }
            else
            {
                logger.log(Level.INFO, "processThread == null");
            }
            tasks.Clear();
            ready.Clear();
            logger.exiting("TaskManager", "Stop");
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="callbackFn"></param>
        /// <param name="interval">-1 = immediate, 0 = once, > 0 (milliseconds)</param>
        public static int AddTask(TaskCallback callbackFn, /*-1,0,>0*/ double interval, string desc)
        {
            return AddTask(callbackFn, interval, false, desc);
        }
        /// <summary>
        /// Returns the new ID for interval tasks. It returns -1 for interval 0, because those are
        /// queued directly and cannot be removed. It also returns -1 after Stop.
        /// </summary>
        public static int AddTask(TaskCallback callbackFn, /*-1,0,>0*/ double interval, bool bOnetime, string desc)
        {
            logger.log(Level.FINE, "AddTask(interval={0}, bOneTime={1}, desc={2})", interval, bOnetime, desc);
            int retID = -1;

            if (shutdownEvent != null)
            {
                logger.info("ShutDown=true, task not added");
            }
            else
            {
                if (ID == 0)
                {
                    Start();
                }
                // Task's constructor sets nxtRun. With interval 500 it is now plus 500 ms; a
                // negative interval leaves it at DateTime.MinValue, so the first scan queues it at
                // once.
                Task task = new Task(callbackFn, interval, bOnetime, desc, ++ID);

                lock (csTasks)
                {
                    if (interval == 0)
                    {
                        push_ready_task(task);
                    }
                    else
                    {
                        retID = task.ID;
                        tasks.Add(task);
                        // Wakes process_proc so its wait deadline is recomputed to include the new
                        // task.
                        processEvent.Set();
                    }
                }
            }
            return retID;
        }

        /// <summary>
        /// Linear search by ID. It returns false if the ID is absent or Stop has run, and both
        /// cases log a warning.
        /// </summary>
        public static bool RemoveTask(int ID)
        {
            logger.log(Level.FINE, "RemoveTask({0})", ID);
            bool ret = false;

            if (shutdownEvent != null)
            {
                logger.info("ShutDown=true, task not removed");
            }
            else
            {
                lock (csTasks)
                {
                    try
                    {
                        for (int i = 0; i < tasks.Count; i++)
                        {
                            Task task = tasks[i];
                            if (task.ID == ID)
                            {
                                tasks.Remove(task);
                                ret = true;
                                break;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        logger.severe(e.Message);
                    }
                }
            }
            if (ret != true)
            {
                logger.log(Level.WARNING, "failed to remove task ID={0}", ID);
            }
            return ret;
        }

        static private void push_ready_task(Task req)
        {
            lock (csReady)
            {
                req.State = Task.StateEnum.Ready;
                ready.Add(req);
                // When Busy is false the worker is waiting on executeEvent, or is about to be
                // after pop_ready_task cleared Busy under this same lock, so the signal is not
                // lost.
                if (Busy == false)
                {
                    executeEvent.Set();
                }
            }
        }

        static private Task pop_ready_task()
        {
            Task task = null;

            lock (csReady)
            {
                if (ready.Count > 0)
                {
                    task = ready[0];
                    task.State = Task.StateEnum.Executing;
                    ready.RemoveAt(0);
                }
                else
                {
                    // Cleared under csReady so that a push arriving right after the queue empties
                    // will set executeEvent.
                    Busy = false;
                }
            }
            return task;
        }

        static void ready_proc()
        {
            logger.entering("TaskManager", "ready_proc");
            try
            {
                Task task = null;
                while (true)
                {
                    executeEvent.WaitOne();
                    Busy = true;
                    // Drains the whole queue per wake-up; an AutoResetEvent set several times
                    // before WaitOne wakes the loop only once.
                    while ((task = pop_ready_task()) != null)
                    {
                        task.Handle();
                        // Handle may have moved nxtRun forward, so process_proc must rescan to
                        // wait for the new time.
                        processEvent.Set();
                    }
                    if (shutdownEvent != null)
                    {
                        logger.log(Level.INFO, "ready_proc shutting down");
                        break;
                    }
                    Busy = false;
                }
            }
            catch (ThreadAbortException ext)
            {
                logger.log(Level.SEVERE, "ready_proc ThreadAbortException {0}", ext.Message);
            }
            catch (Exception e)
            {
                logger.log(Level.SEVERE, "ready_proc exception {0}", e.Message);
            }
            finally
            {
                logger.exiting("TaskManager", "ready_proc");
                // Releases Stop's WaitOne whether the loop ended normally or through an exception.
                shutdownEvent.Set();
            }
        }

        static void process_proc()
        {
            logger.entering("TaskManager", "process_proc");
            try
            {
                // Each pass takes no lock to read shutdownEvent; Stop's processEvent.Set ends the
                // current wait so this check runs again.
                while (shutdownEvent == null)
                {
                    DateTime next = DateTime.MaxValue;
                    lock (csTasks)
                    {
                        for (int i = 0; i < tasks.Count; i++)
                        {
                            Task task = tasks[i];
                            if (task.State == Task.StateEnum.Waiting)
                            {
                                // Keeps the earliest future run time. Past-due Waiting tasks are
                                // queued instead, and their state becomes Ready so later passes
                                // skip them until Handle resets them.
                                if (task.nxtRun >= DateTime.Now && task.nxtRun < next)
                                {
                                    next = task.nxtRun;
                                }
                                if (task.nxtRun < DateTime.Now)
                                {
                                    push_ready_task(task);
                                }
                            }
                        }
                    }
                    // With nothing timed pending, it sleeps until AddTask, a finished task or Stop
                    // sets processEvent.
                    if (next == DateTime.MaxValue)
                    {
                        processEvent.WaitOne();
                    }
                    else
                    {
                        // Fallback used when next has already passed between the scan and this
                        // check. For example, next 1500 ms ahead gives WaitOne(1500).
                        int msParm = 10000;
                        if (next > DateTime.Now)
                        {
                            TimeSpan timeSpan = (next - DateTime.Now);
                            msParm = (int)timeSpan.TotalMilliseconds;
                        }
                        processEvent.WaitOne(msParm, false);
                    }
                }
            }
            catch (ThreadAbortException)
            {
                logger.log(Level.INFO, "process_proc ThreadAbortException");
            }
            catch (Exception e)
            {
                logger.log(Level.SEVERE, "exception {0}", e.Message);
            }
            finally
            {
                logger.exiting("TaskManager", "process_proc");
            }
        }
    }

    /// <summary>
    /// Holds one scheduled callback together with its interval, its next run time and its lifecycle
    /// state.
    /// </summary>
    public class Task
    {
        static Logger logger = LogManager.getLogManager().getLogger("TaskManager");
        public enum StateEnum
        {
            Undefined = 0,
            Waiting = 1,
            Ready = 2,
            Scheduled = 3,
            Executing = 4,
            Completed = 5
        }

        private TaskManager.TaskCallback callback;
        private double interval;
        private bool bOnetime;
        public int ID;
        private string Desc = string.Empty;
        public DateTime nxtRun = DateTime.MinValue;
        private StateEnum _State;
        public Task(TaskManager.TaskCallback callbackFn, double interval, bool bOnetime, string desc, int ID)
        {
            this.callback = callbackFn;
            this.interval = interval;
            this.bOnetime = bOnetime;
            this.Desc = desc;
            this.ID = ID;
            ScheduleNext();
        }
        /// <summary>
        /// Each assignment logs ID, state and description at fine level.
        /// </summary>
        public StateEnum State
        {
            get
            {
                return _State;
            }
            set
            {
                _State = value;
                logger.fine(ToString());
            }
        }

        public override string ToString()
        {
            return String.Format("{0} {1} - {2}", ID, _State, Desc);
        }
        /// <summary>
        /// Interval 0 sets nxtRun to now and interval &gt; 0 to now plus interval. A negative
        /// interval leaves nxtRun unchanged, so it stays in the past and the task is queued again
        /// on each scan once it is back to Waiting.
        /// </summary>
        private void ScheduleNext()
        {
            if (interval == 0)
            {
                nxtRun = DateTime.Now;
            }
            else if (interval > 0)
            {
                nxtRun = DateTime.Now.Add(TimeSpan.FromMilliseconds(interval));
            }
            State = StateEnum.Waiting;
        }
        /// <summary>
        /// Runs on the worker thread. A callback exception is logged and the state stays Executing
        /// instead of Completed.
        /// </summary>
        public void Handle()
        {
            if (callback != null)
            {
                try
                {
                    callback();
                    State = StateEnum.Completed;
                }
                catch (Exception e)
                {
                    logger.log(Level.WARNING, "callback({0}) exception, {1}", Desc, e.Message);
                }
            }
            // A one-time task with a nonzero interval is removed from the timed list after its
            // first run. An interval-0 task was never listed, so there is nothing to remove.
            if (bOnetime == true)
            {
                if (interval != 0)
                {
                    TaskManager.RemoveTask(ID);
                }
            }
            else
            {
                // Resets the state to Waiting, which makes a listed task eligible for process_proc
                // again. An interval-0 task is not in the list, so it runs only once.
                ScheduleNext();
            }
        }
    }
}
