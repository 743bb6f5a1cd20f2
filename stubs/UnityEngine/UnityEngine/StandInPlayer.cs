// The engine stand-in's own small API for a host program, doing the player's part: run the
// [RuntimeInitializeOnLoadMethod] methods, step frames (Start, FixedUpdate, Update, coroutines,
// LateUpdate, end of frame, pending destroys) against a fixed frame time, and run until
// Application.Quit or a frame limit.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class StandInPlayer
    {
        // Called when a scene is loaded, after the old scene's objects are destroyed and before
        // sceneLoaded is raised: the host adds the objects that the named scene holds.
        public static Action<Scene> PopulateScene;

        public static bool QuitRequested { get; internal set; }

        internal const string FirstSceneName = "Boot";

        static readonly List<AsyncOperation> s_operations = new List<AsyncOperation>();
        static readonly List<(Object target, float at)> s_destroys = new List<(Object, float)>();
        static readonly List<Action> s_posted = new List<Action>();
        static float s_fixedAccumulator;
        static bool s_quitSent;

        public static void RunStartupMethods(Assembly asm, params RuntimeInitializeLoadType[] types)
        {
            List<MethodInfo> methods = new List<MethodInfo>();
            Type[] all;
            try
            {
                all = asm.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                all = Array.FindAll(e.Types, t => t != null);
            }
            foreach (RuntimeInitializeLoadType type in types)
                foreach (Type t in all)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        RuntimeInitializeOnLoadMethodAttribute attr = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (attr != null && attr.loadType == type && m.GetParameters().Length == 0)
                            methods.Add(m);
                    }
            foreach (MethodInfo m in methods)
            {
                try
                {
                    m.Invoke(null, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
        }

        // Work handed over from another thread, run on the loop's thread at the start of a frame.
        internal static void Post(Action action)
        {
            lock (s_posted)
                s_posted.Add(action);
        }

        // An operation does its work at the start of the next frame.
        internal static void Enqueue(AsyncOperation op)
        {
            s_operations.Add(op);
        }

        internal static void ScheduleDestroy(Object target, float delay)
        {
            s_destroys.Add((target, Time.time + Math.Max(0f, delay)));
        }

        public static bool Step()
        {
            RunOperations();
            foreach (MonoBehaviour mb in Lifecycle.s_behaviours.ToArray())
                if (!mb.m_started && Lifecycle.Runs(mb))
                {
                    mb.m_started = true;
                    Lifecycle.Call(mb, "Start");
                }

            s_fixedAccumulator += Time.deltaTime;
            // Unlike the engine, no maximum delta time caps this catch-up. Each full
            // fixedDeltaTime in the accumulator runs one FixedUpdate, so a deltaTime of 0.05 with
            // a fixedDeltaTime of 0.02 runs two and carries 0.01 into the next frame.
            while (s_fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                s_fixedAccumulator -= Time.fixedDeltaTime;
                Time.fixedTime += Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                CoroutineRunner.Step(CoroutinePhase.Fixed);
            }

            Broadcast("Update");
            CoroutineRunner.Step(CoroutinePhase.Update);
            Broadcast("LateUpdate");
            CoroutineRunner.Step(CoroutinePhase.EndOfFrame);
            RunDestroys();

            Time.frameCount++;
            // Time moves by the fixed frame time scaled by timeScale, not by measured wall time as
            // in the engine's player. For example, a frame time of 0.02 at timeScale 0.5 adds 0.01
            // to time and 0.02 to unscaledTime.
            Time.deltaTime = Time.s_frameTime * Time.timeScale;
            Time.unscaledTime += Time.s_frameTime;
            Time.time += Time.deltaTime;
            return !QuitRequested;
        }

        public static int Run(int maxFrames)
        {
            int frames = 0;
            while (!QuitRequested && frames < maxFrames)
            {
                Step();
                frames++;
            }
            SendQuit();
            return frames;
        }

        static void SendQuit()
        {
            if (s_quitSent)
                return;
            s_quitSent = true;
            foreach (MonoBehaviour mb in Lifecycle.s_behaviours.ToArray())
                if (!mb.m_destroyed && mb.m_awoken)
                    Lifecycle.Call(mb, "OnApplicationQuit");
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in Lifecycle.s_behaviours.ToArray())
                if (mb.m_started && Lifecycle.Runs(mb))
                    Lifecycle.Call(mb, message);
        }

        static void RunOperations()
        {
            Action[] posted;
            lock (s_posted)
            {
                posted = s_posted.ToArray();
                s_posted.Clear();
            }
            foreach (Action action in posted)
                action();
            foreach (AsyncOperation op in s_operations.ToArray())
            {
                s_operations.Remove(op);
                try
                {
                    op.m_work?.Invoke();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                op.Finish();
            }
        }

        static void RunDestroys()
        {
            if (s_destroys.Count == 0)
                return;
            List<(Object target, float at)> due = s_destroys.FindAll(d => d.at <= Time.time);
            s_destroys.RemoveAll(d => d.at <= Time.time);
            foreach ((Object target, float at) in due)
                if (target)
                    target.DestroyNow();
        }
    }
}
